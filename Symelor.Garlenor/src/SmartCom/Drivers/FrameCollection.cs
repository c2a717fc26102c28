/*
 * Keeps HighLevelFrame objects in the ArrayList owned by CollectionBase and offers typed add,
 * remove, lookup, copy and index access in place of the untyped IList members.
 */
using System.Collections;

namespace Symelor.Garlenor.SmartCom.Drivers
{

    internal class FrameCollection : CollectionBase
    {

        public FrameCollection()
        {
        }

        public FrameCollection(int capacity)
        {
            // Presizes the backing list so it does not regrow; a negative capacity throws
            // ArgumentOutOfRangeException.
            InnerList.Capacity = capacity;
        }

        public void Add(HighLevelFrame frame)
        {
            // Uses InnerList directly, so CollectionBase's OnValidate and OnInsert hooks are not
            // called.
            InnerList.Add(frame);
        }

        public void Remove(HighLevelFrame frame)
        {
            InnerList.Remove(frame);
        }

        public HighLevelFrame this[int index]
        {
            get { return ((HighLevelFrame) (InnerList[index])); }
            set { InnerList[index] = value; }
        }

        public void CopyTo(HighLevelFrame[] frames, int startIndex)
        {
            InnerList.CopyTo(frames, startIndex);
        }

        public bool Contains(HighLevelFrame frame)
        {
            return InnerList.Contains(frame);
        }
    }
}
