using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of time windows without handling the 
    /// name convention, sort and search methods.
    /// </summary>
    /// <remarks>
    /// It is inherited from CollectionBase.
    /// </remarks>
    public class TimeWindowCollection : CollectionBase
    {
        // ---------------------------------------------------------------------
        // P R O P E R T I E S 
        // ---------------------------------------------------------------------

        private int _Version;
        /// <summary>
        /// Gets / Sets The version of all contained Timewindows (0,1,3)
        /// </summary>
        public int Version
        {
            get
            {
                return _Version;
            }
            // Setting Version rewrites the Version of every contained window, so all items stay at
            // one version.
            set
            {
                _Version = value;
                // Note that all items are touched
                foreach (TimeWindow item in InnerList)
                {
                    item.Version = value;
                }
            }
        }

        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        public TimeWindowCollection()
        {
            // Version 0 means "not yet fixed"; the first Add adopts the version of the window it
            // receives.
            _Version = 0;
        }


        /// <summary>
        /// A constructor that also sizes the collection.
        /// </summary>
        /// <param name="version"> Version (0,1,3) </param>
        /// <param name="capacity">The number of Windows that will populate the collection.
        /// </param>
        public TimeWindowCollection(int version, int capacity)
        {
            // With a version given here, Add accepts only windows of exactly that version.
            InnerList.Capacity = capacity;
            _Version = version;
        }


        /// <summary>
        /// A constructor that also sizes the collection.
        /// </summary>
        /// <param name="capacity">The number of Windows that will populate the collection.
        /// </param>
        public TimeWindowCollection(int capacity)
        {
            InnerList.Capacity = capacity;
            // Same as the default constructor: the version is taken from the first window added.
            _Version = 0;
        }

        // ---------------------------------------------------------------------
        // T I M E   W I N D O W   T Y P E   C H E C K 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Check Parameter types
        /// </summary>
        /// <param name="value"></param>
        protected override void OnValidate(object value)
        {
            // CollectionBase calls OnValidate, OnInsert and OnSet only for changes made through
            // its IList interface. Add and Remove in this class work on InnerList and
            // bypass all three hooks.
            if (value != null)
            {
                if (!(value is TimeWindow))
                {
                    throw new System.ArgumentException("Value must be null or a TimeWindow.");
                }
            }
        }
        /// <summary>
        /// Check Paramter ranges
        /// </summary>
        /// <param name="index"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            TimeWindow tw = newValue as TimeWindow;
            if (tw != null)
            {
                // A window at version 0 is stamped with the collection's version. A window with
                // any other version must match it; while the collection is itself at 0, every
                // nonzero window throws here, unlike Add, which adopts the version.
                if (tw.Version == 0)
                {
                    tw.Version = _Version;
                }
                else if (tw.Version != _Version)
                {
                    throw new System.ApplicationException("Mixed (V1/V3) Time profiles are not allowed!");
                }
            }
            // The base call comes after the check, so a rejected window never replaces the old
            // item.
            base.OnSet(index, oldValue, newValue);
        }
        /// <summary>
        /// Check Paramter ranges
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnInsert(int index, object value)
        {
            TimeWindow tw = value as TimeWindow;
            if (tw != null)
            {
                // Same rule as OnSet, applied on insertion through the IList interface.
                if (tw.Version == 0)
                {
                    //If version = 0 we have a 'VIRGIN' Window : set Version
                    tw.Version = _Version;
                }
                else if (tw.Version != _Version)
                {
                    throw new System.ApplicationException("Mixed (V1/V3) Time profiles are not allowed!");
                }
            }
            base.OnInsert(index, value);
        }


        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Add a time window to the collection.
        /// </summary>
        /// <param name="window">The time window added.</param>
        public void Add(TimeWindow window)
        {
            //set version when not yet set
            if (_Version == 0)
            {
                // If the window is also at version 0, the collection stays at 0 and the next
                // window added can fix the version.
                _Version = window.Version;
            }
            // The check runs before the insert, so a mismatch leaves the collection unchanged.
            // Example: collection at 1, window at 3, so it throws. A version-0 window is accepted
            // only while the collection is also at 0.
            if (window.Version != _Version)
            {
                throw new System.ApplicationException("Mixed (V1/V3) Time profiles are not allowed!");
            }
            // InnerList.Add skips OnInsert, so the window is not stamped; it already matches
            // through the check above.
            InnerList.Add(window);
        }

        /// <summary>
        /// Remove a time window from the collection.
        /// </summary>
        /// <param name="window">The time window to be removed.</param>
        public void Remove(TimeWindow window)
        {
            InnerList.Remove(window);
        }

        /// <summary>
        /// Access to the items in the TimeWindowCollection via an index.
        /// </summary>
        /// <param name="index">The index of the time window.</param>
        /// <returns>The time window.</returns>
        public TimeWindow this[int index]
        {
            get
            {
                return (TimeWindow)InnerList[index];
            }
            set
            {
                // Writes through List, so OnValidate and the version check in
                // OnSet run for this setter.
                List[index] = value;
            }
        }

        /// <summary>
        /// Copies the entire collection to an 1-dimensional 
        ///<see cref="Array"></see> instance, starting at the specified 
        /// index of the target array.
        /// </summary>
        /// <param name="windows">The array to copy to.</param>
        /// <param name="startIndex">The start index where the collect is to be copied.</param>
        public void CopyTo(TimeWindow[] windows, int startIndex)
        {
            InnerList.CopyTo(windows, startIndex);
        }

        /// <summary>
        /// Searches the collection to determine if a time window already exisits.
        /// </summary>
        /// <param name="window">The time window to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(TimeWindow window)
        {
            // Matches by Equals of the windows.
            return InnerList.Contains(window);
        }

        // --------- Handles the Search and Sort methods ---------------------

        /// <summary>
        /// Sort the collection (do not use in this context).
        /// </summary>
        public void Sort()
        {
            // Sort() relies on the items' own IComparable implementation.
            InnerList.Sort();
        }

        /// <summary>
        /// Sort the collection using a specific comparer (do not use in this context).
        /// </summary>
        /// <param name="comparer">The comparer to use.</param>
        public void Sort(IComparer comparer)
        {
            InnerList.Sort(comparer);
        }

        /// <summary>
        /// Sort the collection using a specific comparer (do not use in this context).
        /// </summary>
        /// <param name="index">The start index.</param>
        /// <param name="count">The stop index.</param>
        /// <param name="comparer">The comparer used.</param>
        public void Sort(int index, int count, IComparer comparer)
        {
            InnerList.Sort(index, count, comparer);
        }

    } // --- End of class TimeWindowCollection ---
} // --- End of namespace ---
