using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Represents a list of different data blocks, of the content of a file
    /// </summary>
    internal class BlockList : CollectionBase
    {
        #region constructors
        public BlockList()
        {
        }
        /// <summary>
        /// Capacity only presizes the inner ArrayList and the list still starts empty. A negative
        /// value makes the setter throw ArgumentOutOfRangeException.
        /// </summary>
        public BlockList(int capacity)
        {
            this.InnerList.Capacity = capacity;
        }
        #endregion

        #region public functions
        /// <summary>
        /// Adds a block to the end of the BlockList.    ***  Use AddHeader and AddFooter for HeaderInfo und FooterInfo!
        /// </summary>
        /// <param name="block">The BlockInfo to be added at the end of the BlockList.</param>
        public void Add(BlockBase block)
        {
            // This is an exact type match, so derived blocks such as BlockFileInformation are not
            // rejected here. A null block throws NullReferenceException on GetType before anything
            // is added.
            if ((block.GetType() == typeof(BlockHeader)) || (block.GetType() == typeof(BlockFooter)))
            {
                throw new ArgumentException("Header and Footers are not allowed in the BlockList.Add function");
            }
            this.InnerList.Add(block);
        }
        public void AddHeader(BlockHeader header)
        {
            // The is test also matches BlockHeader subclasses, so a BlockFileInformation at index
            // 0 is replaced too. Only index 0 is checked: a header elsewhere stays and a second
            // one is inserted. On an empty list the header becomes the only element.
            if ((this.InnerList.Count > 0) && (this.InnerList[0] is BlockHeader)) this.InnerList.RemoveAt(0);
            this.InnerList.Insert(0, header);
        }
        public void AddFooter(BlockFooter footer)
        {
            // Removing first keeps repeated AddFooter calls from stacking exact BlockFooter
            // instances. The new footer goes after every block present at this moment.
            this.RemoveFooter();
            this.InnerList.Add(footer);
        }
        public void RemoveFooter()
        {
            BlockFooter footer = null;
            // The match is only recorded here and removed after the loop, because changing an
            // ArrayList while enumerating it throws InvalidOperationException. If several exact
            // footers exist, only the last one found is removed. BlockFooter subclasses are
            // ignored.
            foreach (BlockBase block in this.InnerList)
            {
                if (block.GetType() == typeof(BlockFooter)) footer = block as BlockFooter;
            }
            if (footer != null) this.InnerList.Remove(footer);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the CollectionBase.
        /// </summary>
        /// <param name="block">The BlockInfo to remove from the BlockList</param>
        /// <exception cref="ArgumentException" >
        /// <paramref name="block"/> is not found in the Collection.
        /// </exception>
        public void Remove(BlockBase block)
        {
            this.InnerList.Remove(block);
        }
        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name= "index"> The zero-based index of the element to get or set.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///<paramref name="index"/> is less than zero.\n-or-\n<paramref name="index"/> is equal to or greater than <see cref="System.Collections.ArrayList.Count"/>.
        /// </exception>
        public BlockBase this[int index]
        {
            // All public ways of storing take BlockBase, so the cast holds for anything added
            // through this class.
            get { return (BlockBase)InnerList[index]; }
            // The setter skips the header and footer check done by Add, so any block can be stored
            // at any index.
            set { InnerList[index] = value; }
        }
        /// <summary>Copies the entire <see cref="System.Collections.ArrayList"/> to a compatible one-dimensional <see cref="System.Array"/>, starting at the specified index of the target array. </summary>
        /// <param name= "holidays">The one-dimensional <see cref="System.Array"/> that is the destination of the elements copied from <see cref="System.Collections.ArrayList"/>. The <see cref="System.Array"/> must have zero-based indexing.</param>
        /// <param name= "startIndex">The zero-based index in array at which copying begins.</param> 
        /// <exception cref ="ArgumentNullException">
        /// <paramref name="holidays"/> is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///<paramref name="startIndex"/> is less than zero.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="holidays"/> is multidimensional.</para>
        /// <para>-or-</para>
        /// <para>The number of elements in the source <see cref="System.Collections.ArrayList"/> is greater than the available space from <paramref name="startIndex"/> to the end of the destination <paramref name="holidays"/>.</para>
        /// <para>-or-</para>
        /// <para>The type of the source <see cref="System.Collections.ArrayList"/> cannot be cast automatically to the type of the destination <paramref name="holidays"/>.</para>
        /// </exception>
        public void CopyTo(BlockBase[] holidays, int startIndex)
        {
            this.InnerList.CopyTo(holidays, startIndex);
        }
        /// <summary>Determines whether an element is in the <see cref= "System.Collections.ArrayList"/>. </summary>
        /// <returns><c>true</c> if item is found in the <see cref= "System.Collections.ArrayList"/>;
        /// otherwise, <c>false</c>.</returns>
        /// <param name= "block">The Object to locate in the <see cref="System.Collections.ArrayList"/>.
        /// The value can be null.</param>
        public bool Contains(BlockBase block)
        {
            return this.InnerList.Contains(block);
        }

        /// <summary>
        /// Sorts the elements in the entire <see cref="System.Collections.ArrayList"/> using the <see cref="System.IComparable"/> implementation of each element of the <see cref="System.Collections.ArrayList"/>.
        /// This method uses the <see cref="System.Array.Sort(System.Array)"/> method, which uses the QuickSort algorithm.
        /// </summary>
        /// <remarks>
        /// <para>QuickSort is implemented as an introspective sort; comparisons of the elements are performed by the <see cref="System.IComparable.CompareTo"/> method of the first non-null element. ??</para>
        /// <para>This method performs an unstable sort; that is, if two elements are equal, their order might not be preserved.
        /// In contrast, a stable sort preserves the order of elements that are equal.</para>
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// <para>One or more elements in the Collection do not implement the <see cref="System.IComparable"/> interface.</para>
        /// <para>-or-</para> 
        /// <para>
        /// None of the elements in the Collection implements <see cref="System.IComparable"/>.
        /// In this case, pass the <see cref="System.Collections.Comparer"/> to the <see cref="System.Collections.ArrayList.Sort(System.Collections.IComparer)"/> method instead.
        /// </para>
        /// </exception>
        public void Sort()
        {
            // Sorting the whole list can move the header away from index 0 and the footer away
            // from the end. Afterwards AddHeader no longer replaces that header, because it checks
            // only index 0.
            this.InnerList.Sort();
        }
        /// <summary>
        /// Sorts the elements in the entire <see cref="System.Collections.ArrayList"/> using the specified comparer.
        /// This method uses the <see cref="System.Array.Sort(System.Array, System.Collections.IComparer)"/> method, which uses the QuickSort algorithm.
        /// </summary>
        /// <param name="comparer">
        /// The <see cref="System.Collections.IComparer"/> to use when comparing elements. -or- null to use the <see cref="System.IComparable"/> implementation of each element. 
        /// </param>
        /// <remarks>
        /// <para>QuickSort is an unstable sort; that is, if two elements are equal, their order might not be preserved. 
        /// In contrast, a stable sort preserves the order of elements that are equal.</para>
        /// <para>The IComparer interface uses the CompareTo method to determine the order of list elements.
        /// The Collections class also provides several IComparer implementations, such as CaseInsensitiveComparer for string objects and PropertyComparer for objects. ??</para>
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// null is passed for <paramref name="comparer"/> and one or more elements in the Collection do not implement the <see cref="System.IComparable"/> interface.
        /// </exception>
        /// <exception cref="InvalidOperationException">The implementation of <paramref name="comparer"/> caused an error during the sort. For example, <paramref name="comparer"/> might not return 0 when comparing an element with itself. </exception>
        public void Sort(IComparer comparer)
        {
            // A null comparer falls back to each element's IComparable, so every stored block type
            // must implement it.
            this.InnerList.Sort(comparer);
        }
        /// <summary>
        /// Sorts the elements in the entire <see cref="System.Collections.ArrayList"/> using the specified comparer.
        /// This method uses the <see cref="Array.Sort(System.Array, System.Int32, System.Int32, System.Collections.IComparer)"/> method, which uses the QuickSort algorithm.
        /// </summary>
        /// <param name="comparer">
        /// <para>The <see cref="IComparer"/> to use when comparing elements.</para>
        /// <para>-or- </para>
        /// <para> Null to use the <see cref="IComparable"/> implementation of each element. </para>
        /// </param>
        /// <param name="index">The zero-based starting index of the range to sort.</param>
        /// <param name="count">The length of the range to sort.</param>
        /// <remarks>
        /// <para>QuickSort is an unstable sort; that is, if two elements are equal, their order might not be preserved.
        /// In contrast, a stable sort preserves the order of elements that are equal.</para>
        /// <para>The <see cref="IComparer"/> interface uses the CompareTo or the CompareToTo method to determine the order of list elements.
        /// The Collections.Comparer class also provides several <see cref="IComparer"/> implementations, such as CaseInsensitiveComparer for string objects and PropertyComparer for objects.
        /// If <paramref name="comparer"/> is provided, the elements of the <see cref="System.Collections.ArrayList"/> are sorted using the <see cref="IComparer.Compare"/> method
        /// of the <see cref="System.Collections.IComparer"/>  implementation.
        /// .</para>
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// <para>
        /// null is passed for <paramref name="comparer"/> and one or more elements in the Collection do not implement the IComparable interface.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// <paramref name="index"/> and <paramref name="count"/> do not specify a valid range in the <see cref="System.Collections.ArrayList"/>.
        /// </para>
        /// </exception>
        /// <exception cref="InvalidOperationException">The implementation of <paramref name="comparer"/> caused an error during the sort. For example, <paramref name="comparer"/> might not return 0 when comparing an element with itself. </exception>
        public void Sort(int index, int count, IComparer comparer)
        {
            // A range that excludes index 0 and the last element leaves a header added by
            // AddHeader and a footer added by AddFooter in place.
            this.InnerList.Sort(index, count, comparer);
        }

        #endregion
    }
}
