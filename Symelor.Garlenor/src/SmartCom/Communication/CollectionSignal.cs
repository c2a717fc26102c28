/*
 * A typed collection of Signal objects over CollectionBase's InnerList; entries are cast back to
 * Signal when read through the indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Symelor.Garlenor.SmartCom.Communication
{
    internal class CollectionSignal : CollectionBase
    {
        public CollectionSignal() : base() { }

        /// <summary>
        /// The capacity is preset on the inner list so it does not grow until that many entries are
        /// added. A negative value throws ArgumentOutOfRangeException.
        /// </summary>
        public CollectionSignal(int capacity) : base() { InnerList.Capacity = capacity; }

        public void Add(Signal signal)
        {
            // Writing through InnerList bypasses CollectionBase's OnInsert and OnValidate hooks.
            InnerList.Add(signal);
        }

        public void Remove(Signal signal)
        {
            // Only the first entry equal to signal is removed. An absent signal leaves the list
            // unchanged without an error.
            InnerList.Remove(signal);
        }

        public Signal this[int index]
        {
            get { return (Signal)InnerList[index]; }
            set { InnerList[index] = value; }
        }

        public void CopyTo(Signal[] signals, int startIndex)
        {
            InnerList.CopyTo(signals, startIndex);
        }

        public bool Contains(Signal signal)
        {
            return InnerList.Contains(signal);
        }

        public void Insert(int pos, Signal signal)
        {
            InnerList.Insert(pos, signal);
        }

    } // class CollectionSignal

} // namespace Symelor.Garlenor.SmartCom.Communication
