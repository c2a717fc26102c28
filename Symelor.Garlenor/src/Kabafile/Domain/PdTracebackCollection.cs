using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of tracebacks without handling the
    /// name convention, sort and search methods.
    /// </summary>
    /// <remarks>
    /// It is inherited from CollectionBase.
    /// </remarks>
    public class PdTracebackCollection : CollectionBase
    {

        /// <summary>
        /// The flags are written from inside the assembly only; the public properties below are
        /// read-only views of them.
        /// </summary>
        internal bool _WrapAround;
        /// <summary>
        /// Both flags start false until set internally.
        /// </summary>
        internal bool _Enabled;
        /// <summary>
        /// Gets Wrap around Flag
        /// </summary>
        public bool WrapAround { get { return _WrapAround; } }


        /// <summary>
        /// Gets traceback enabled flag
        /// </summary>
        public bool Enabled { get { return _Enabled; } }

        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Constructor, creates a new PdTracebackCollection instance.
        /// </summary>
        public PdTracebackCollection()
        {
        }

        /// <summary>
        /// Constructor, creates a new PdTracebackCollection 
        /// instance with initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the traceback collection.</param>
        public PdTracebackCollection(int capacity)
        {
            // Capacity only reserves room; Count stays zero.
            InnerList.Capacity = capacity;
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Adds a traceback entry to the collection (even if it already exists).
        /// Note that no sorting is applied.
        /// </summary>
        /// <param name="trbEntry">The traceback entry to add.</param>
        public void Add(PdTracebackEntry trbEntry)
        {
            //add it
            InnerList.Add(trbEntry);
        }

        /// <summary>
        /// Removes a traceback entry from the colelction.
        /// </summary>
        /// <param name="trbEntry">The traceback entry to remove.</param>
        public void Remove(PdTracebackEntry trbEntry)
        {
            // Entries are kept in insertion order and Add allows duplicates; this removes only the
            // first entry that is Equal to the argument.
            InnerList.Remove(trbEntry);
        }

        /// <summary>
        /// Access is by list position; the setter stores the entry as given.
        /// </summary>
        public PdTracebackEntry this[int index]
        {
            get
            {
                return (PdTracebackEntry)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Copies the entire <see cref="PdTracebackCollection">PdTracebackCollection</see> 
        /// instance to an <see cref="Array"></see> instance, starting at the 
        /// specified index of the target array.
        /// </summary>
        /// <param name="windows">The target array.</param>
        /// <param name="startIndex">The start index.</param>
        public void CopyTo(PdTracebackEntry[] windows, int startIndex)
        {
            // Copies in list order, which is insertion order unless Sort was called.
            InnerList.CopyTo(windows, startIndex);
        }

        /// <summary>
        /// Searches the collection to determine if a <see cref="PdTracebackEntry">PdTracebackEntry</see>
        /// already exisits.
        /// </summary>
        /// <param name="trbEntry">The traceback entry to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(PdTracebackEntry trbEntry)
        {
            // Matches by Equals of the entries.
            return InnerList.Contains(trbEntry);
        }

        #region Handles the Search and Sort methods -----------------

        /// <summary>
        /// Sort the collection (do not use in this context).
        /// </summary>
        public void Sort()
        {
            // Sort() relies on the items' own IComparable implementation and replaces insertion
            // order.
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

        #endregion

    } // --- End of class PdTracebackCollection ---
} // --- End of namespace ---
