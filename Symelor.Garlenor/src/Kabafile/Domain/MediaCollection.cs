using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of MECs.
    /// </summary>
    /// <remarks>
    /// It is inherited from CollectionBase.
    /// </remarks>
    internal class MediaCollection : CollectionBase
    {
        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Constructor, creates a new MediaCollection instance.
        /// </summary>
        public MediaCollection()
        {
        }

        /// <summary>
        /// Constructor, creates a new MediaCollection
        /// instance with initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the
        /// collection (number of items).</param>
        public MediaCollection(int capacity)
        {
            // Capacity only reserves room; Count stays zero.
            InnerList.Capacity = capacity;
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Appends a media to the collection. Appends only
        /// if the MEC does not already exist 
        /// in the collection.
        /// </summary>
        /// <param name="media">The media to be appended.</param>
        public void AddUnique(Media media)
        {
            // A null media is ignored without any error, so the collection never receives null
            // through this method.
            if (media == null)
            {
                return;
            }

            // Uniqueness is decided by Media.CompareTo, not by reference, so an equal but separate
            // instance is not added a second time.
            if (!this.ContainsMedia(media))
            {
                this.InnerList.Add(media);
            }
        }

        /// <summary>
        /// Appends a media to the collection. The media is
        /// appended without checking it the media already
        /// exists in the collection.
        /// </summary>
        /// <param name="media">The media to be appended.</param>
        public void Add(Media media)
        {
            // Same null rule as AddUnique, but duplicates are allowed here.
            if (media == null)
            {
                return;
            }

            this.InnerList.Add(media);
        }

        /// <summary>
        /// Remove a media from the collection.
        /// </summary>
        /// <param name="media">The media to be removed.</param>
        public void Remove(Media media)
        {
            // Removes by Equals through ArrayList.Remove, not by CompareTo as ContainsMedia does,
            // so the two methods can disagree on which item is "the same".
            InnerList.Remove(media);
        }

        /// <summary>
        /// Access to the items in the MediaCollection via an index.
        /// </summary>
        /// <param name="index">The index of the media.</param>
        /// <returns>The media.</returns>
        public Media this[int index]
        {
            get
            {
                return (Media)InnerList[index];
            }
            set
            {
                // The setter skips both the null check and the uniqueness check of the Add
                // methods.
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Copies the entire collection to an 1-dimensional 
        /// <see cref="Array"></see> instance, starting at the specified 
        /// index of the target array.
        /// </summary>
        /// <param name="medias">The array to copy to.</param>
        /// <param name="startIndex">The start index where the collect is to be copied.</param>
        public void CopyTo(Media[] medias, int startIndex)
        {
            InnerList.CopyTo(medias, startIndex);
        }

        /// <summary>
        /// Searches the collection to determine if a media already exisits.
        /// </summary>
        /// <param name="media">The media to search for.</param>
        /// <returns>True if contained.</returns>
        public bool ContainsMedia(Media media)
        {
            // The null check is needed because media is the receiver of CompareTo below; without
            // it a null argument would throw instead of returning false.
            if (media == null)
            {
                return false;
            }

            foreach (Media testMedia in this.InnerList)
            {
                if (media.CompareTo(testMedia) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A simple contains method that uses the inner list.
        /// <seealso cref="CollectionBase"/>
        /// </summary>
        /// <param name="media">The media to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(Media media)
        {
            // Reference and Equals lookup only; ContainsMedia is the CompareTo-based variant that
            // AddUnique uses.
            return InnerList.Contains(media);
        }

        #region Handles the Search and Sort methods -----------------

        /// <summary>
        /// Sort the collection (do not use in this context).
        /// </summary>
        public void Sort()
        {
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

    } //--- End of class MediaCollection ---
} //--- End of namespace ---
