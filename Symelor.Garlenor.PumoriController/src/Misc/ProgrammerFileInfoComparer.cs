/*
 * Sorts ProgrammerFileInfo objects by one field chosen at construction, in ascending or descending
 * order. Compare hands both items to CompareInternal, which puts null items first and switches on
 * the field. For Modified, FileSize and FolderName it breaks ties by file name, and Compare then
 * reverses any nonzero result when Direction is Descending. The public static helpers dereference
 * both arguments without null checks, so callers must pass non-null items. Field and Direction are
 * set only by the constructor, so one instance always sorts the same way.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Shared.Diagnostics;

using System.Reflection;

namespace Symelor.Garlenor.PumoriController.Misc
{
    public class ProgrammerFileInfoComparer : IComparer<ProgrammerFileInfo>
    {
        public enum SortField
        {
            Modified = 0,
            FileSize,
            FileName,
            FolderName,
            PrepareForDownload
        }

        private SortField Field
        {
            get;
            set;
        }
        private ListSortDirection Direction
        {
            get;
            set;
        }

        public ProgrammerFileInfoComparer(SortField sortField, ListSortDirection sortDirection)
        {
            Field = sortField;
            Direction = sortDirection;
        }

        /// <summary>
        /// Descending turns any positive result into -1 and any negative one into 1. Results are
        /// then always -1, 0 or 1, and null items end up last.
        /// </summary>
        public int Compare(ProgrammerFileInfo x, ProgrammerFileInfo y)
        {
            int returnValue = CompareInternal(x, y);

            if (this.Direction == ListSortDirection.Descending &&
                returnValue != 0)
            {
                if (returnValue >= 0)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A null item sorts before any non-null one, and two nulls count as equal.
        /// </summary>
        private int CompareInternal(ProgrammerFileInfo x, ProgrammerFileInfo y)
        {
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

            int returnValue = 0;

            switch (this.Field)
            {
                case SortField.Modified:
                    returnValue = CompareModified(x, y);
                    if (returnValue == 0)
                    {
                        returnValue = CompareFileName(x, y);
                    }
                    return returnValue;

                case SortField.FileSize:
                    returnValue = CompareFileSize(x, y);
                    if (returnValue == 0)
                    {
                        returnValue = CompareFileName(x, y);
                    }
                    return returnValue;

                case SortField.FileName:
                    return CompareFileName(x, y);

                case SortField.FolderName:
                    returnValue = CompareFolderName(x, y);
                    if (returnValue == 0)
                    {
                        returnValue = CompareFileName(x, y);
                    }
                    return returnValue;

                case SortField.PrepareForDownload:
                    return ComparePrepareForDownload(x, y);

                // Reached only for a value outside the named members, such as (SortField)9. It
                // logs an assertion when logging is on and treats the pair as equal.
                default:
                    if (Logger.IsOn)
                    {
                        Logger.LogAssert(System.Reflection.MethodBase.GetCurrentMethod(), "This field is yet not implemented to sort!");
                    }
                    return 0;
            }
        }


        public static int CompareModified(ProgrammerFileInfo x, ProgrammerFileInfo y)
        {
            return x.Modified.CompareTo(y.Modified);
        }

        public static int CompareFileSize(ProgrammerFileInfo x, ProgrammerFileInfo y)
        {
            return x.FileSize.CompareTo(y.FileSize);
        }

        /// <summary>
        /// A null name sorts first, and when only y's name is null, string.CompareTo returns 1.
        /// Non-null names compare by current-culture rules.
        /// </summary>
        public static int CompareFileName(ProgrammerFileInfo x, ProgrammerFileInfo y)
        {
            if (x.FileName == null && y.FileName == null)
            {
                return 0;
            }

            if (x.FileName == null)
            {
                return -1;
            }

            return x.FileName.CompareTo(y.FileName);
        }

        /// <summary>
        /// Uses the same null ordering and culture-sensitive comparison as CompareFileName, applied
        /// to FolderName.
        /// </summary>
        public static int CompareFolderName(ProgrammerFileInfo x, ProgrammerFileInfo y)
        {
            if(x.FolderName == null && y.FolderName == null)
            {
                return 0;
            }

            if (x.FolderName == null)
            {
                return -1;
            }

            return x.FolderName.CompareTo(y.FolderName);
        }

        /// <summary>
        /// Take a (folder "B", order 0), b (folder "A", order 3) and c (folder "A", order 1). a
        /// goes before b because a zero order is compared numerically with the other. c goes before
        /// b because their folders match and 1 &lt; 3.
        /// </summary>
        public static int ComparePrepareForDownload(ProgrammerFileInfo x, ProgrammerFileInfo y)
        {
            int returnValue = 0;

            if (x.DownloadOrder == 0 || y.DownloadOrder == 0)
            {
                // When neither file has a position, they are ordered by folder and then by file
                // name.
                if (x.DownloadOrder == 0 && y.DownloadOrder == 0)
                {
                    returnValue = CompareFolderName(x, y);
                    if (returnValue == 0)
                    {
                        returnValue = CompareFileName(x, y);
                    }

                    return returnValue;
                }
                
                // When exactly one order is 0, the numeric comparison decides, so 0 goes before
                // any positive order.
                return x.DownloadOrder.CompareTo(y.DownloadOrder);
            }

            // When both files have positions, the folder decides first, then DownloadOrder, then
            // the file name if the orders are equal.
            returnValue = CompareFolderName(x, y);
            if (returnValue == 0)
            {
                if (x.DownloadOrder == y.DownloadOrder)
                {
                    returnValue = CompareFileName(x, y);
                }
                else
                {
                    returnValue = x.DownloadOrder.CompareTo(y.DownloadOrder);
                }
            }

            return returnValue;
        }
    }
}
