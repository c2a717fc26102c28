using System;
using System.Collections;
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Collection of Service Blocks
    /// </summary>
    [Serializable]
    public class ServiceBlockCollection : IEnumerable
    {
        private List<ServiceBlock> _ServiceBlocks;
        private List<ServiceBlock> ServiceBlocks => _ServiceBlocks;

        /// <summary>
        /// Number of items in the collection
        /// </summary>
        public int Count => ServiceBlocks.Count;

        /// <summary>
        /// Item access by index
        /// </summary>
        public ServiceBlock this[int index] => ServiceBlocks[index];

        /// <summary>
        /// Service Block constructor
        /// </summary>
        internal ServiceBlockCollection()
        {
            // The constructor and Add are internal, so only this assembly can fill the collection.
            _ServiceBlocks = new List<ServiceBlock>();
        }

        /// <summary>
        /// IEnumerable Implementation to fetch the items in foreach() loops
        /// </summary>
        /// <returns>Service block item enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)ServiceBlocks.GetEnumerator();
        }

        /// <summary>
        /// Add a service block item to the collection
        /// </summary>
        /// <param name="item">Service block to add</param>
        internal void Add(ServiceBlock item)
        {
            // No limit on the number of each block type is enforced here.
            ServiceBlocks.Add(item);
        }
    }
}
