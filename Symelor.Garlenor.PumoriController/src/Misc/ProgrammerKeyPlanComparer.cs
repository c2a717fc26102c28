/*
 * Orders key plans with nulls first, then the default key plan, then the rest by name, and
 * reverses the whole order for descending sorts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Class to compare a list of <seealso cref="ProgrammerKeyPlan"/> for sorting in <seealso cref="ProgrammerKeyPlanListView"/>
    /// </summary>
    public class ProgrammerKeyPlanComparer : IComparer<ProgrammerKeyPlan>
    {
        private ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sortDirection">Sort direction.</param>
        public ProgrammerKeyPlanComparer(ListSortDirection sortDirection)
        {
            SortDirection = sortDirection;
        }

        /// <summary>
        /// Compares.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(ProgrammerKeyPlan x, ProgrammerKeyPlan y)
        {
            int result = 0;

            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                result = -1;
            }
            else if (y == null)
            {
                result = 1;
            }
            else if (x.IsDefaultKeyPlan || y.IsDefaultKeyPlan)
            {
                // If either plan is the default, only that flag decides. When x is the default and
                // y is not, false.CompareTo(true) gives -1, so the default plan sorts first; two
                // defaults compare equal.
                result = y.IsDefaultKeyPlan.CompareTo(x.IsDefaultKeyPlan);
            }
            else
            {
                // Two unnamed non-default plans return 0 directly; this skips the direction step,
                // which would leave 0 unchanged anyway.
                if (x.Name == null && y.Name == null)
                {
                    return 0;
                }

                if (x.Name == null)
                {
                    result = -1;
                }
                else if (y.Name == null)
                {
                    result = 1;
                }
                else
                {
                    // Uses the culture-sensitive String.CompareTo.
                    result = x.Name.CompareTo(y.Name);
                }
            }

            // Non-zero results flip to exactly 1 or -1, so a descending sort puts the default plan
            // and null entries last.
            if (SortDirection == ListSortDirection.Descending && result != 0)
            {
                return result < 0 ? 1 : -1;
            }

            return result;
        }
    }
}
