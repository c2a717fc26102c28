/*
 * Orders ProgrammerFile items by a chosen field and direction. Compare gets the ascending result
 * from CompareInternal and reverses it for descending order. CompareInternal places null items
 * first and hands the rest to the static field comparers, which also put null field values first.
 * Sorting by Name breaks ties by Path, and sorting by Path breaks ties by Name, while FullFileName
 * is compared alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Class to compare a list of <seealso cref="ProgrammerFile"/> for sorting in <seealso cref="ProgrammerFileListView"/>
    /// </summary>
    public class ProgrammerFileComparer : IComparer<ProgrammerFile>
    {
        public enum SortField
        {
            Name,
            FullFileName,
            Path
        }

        /// <summary>
        /// Both settings are fixed by the constructor; the comparer holds no other state.
        /// </summary>
        private SortField Field { get; set; }
        private ListSortDirection Direction { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sortField">The sort field.</param>
        /// <param name="sortDirection"></param>
        public ProgrammerFileComparer(SortField sortField, ListSortDirection sortDirection)
        {
            Field = sortField;
            Direction = sortDirection;
        }

        /// <summary>
        /// Compares.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(ProgrammerFile x, ProgrammerFile y)
        {
            int result = CompareInternal(x, y);

            // Only non-zero results are flipped, and always to exactly 1 or -1, so equal items
            // stay equal. In descending order, nulls therefore end up last.
            if (Direction == ListSortDirection.Descending && result != 0)
            {
                return result < 0 ? 1 : -1;
            }

            return result;
        }

        /// <summary>
        /// Compares.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private int CompareInternal(ProgrammerFile x, ProgrammerFile y)
        {
            // In the ascending result, a null item ranks below any non-null item.
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            int result = 0;
            switch (Field)
            {
                // Two files with equal names, such as "a" under paths "/x" and "/y", are ordered
                // by path, so "/x" comes first.
                case SortField.Name:
                    result = CompareName(x, y);
                    if (result == 0)
                    {
                        result = ComparePath(x, y);
                    }
                    return result;

                case SortField.Path:
                    result = ComparePath(x, y);
                    if (result == 0)
                    {
                        result = CompareName(x, y);
                    }
                    return result;

                // There is no tie-break here, so files with the same full name compare as equal.
                case SortField.FullFileName:
                    return CompareFullFileName(x, y);

                // A SortField value outside the three handled ones is logged as an assertion when
                // logging is on, and every such pair is treated as equal.
                default:
                    if (Logger.IsOn)
                    {
                        Logger.LogAssert(MethodInfo.GetCurrentMethod(), "This field is yet not implemented to sort!");
                    }
                    return 0;
            }
        }

        /// <summary>
        /// Compares the name.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int CompareName(ProgrammerFile x, ProgrammerFile y)
        {
            // A null name sorts before any name. When only y's name is null, string.CompareTo
            // returns a positive value, so the non-null name comes after.
            if (x.Name == null && y.Name == null)
            {
                return 0;
            }

            if (x.Name == null)
            {
                return -1;
            }

            // Uses the culture-sensitive comparison of String.CompareTo, not an ordinal one.
            return x.Name.CompareTo(y.Name);
        }

        /// <summary>
        /// Compares the path.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int ComparePath(ProgrammerFile x, ProgrammerFile y)
        {
            if (x.Path == null && y.Path == null)
            {
                return 0;
            }

            if (x.Path == null)
            {
                return -1;
            }

            // Applies the same null rules and string comparison as CompareName, this time to Path.
            return x.Path.CompareTo(y.Path);
        }

        /// <summary>
        /// Compares the full file name.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int CompareFullFileName(ProgrammerFile x, ProgrammerFile y)
        {
            if (x.FullFileName == null && y.FullFileName == null)
            {
                return 0;
            }

            if (x.FullFileName == null)
            {
                return -1;
            }

            return x.FullFileName.CompareTo(y.FullFileName);
        }
    }
}
