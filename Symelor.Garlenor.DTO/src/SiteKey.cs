using System;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// A site key slot described by its index in the time window matrix, its validity time stamp
    /// and its state.
    /// </summary>
    [Serializable]
    public class SiteKey
    {
        /// <summary>
        /// Holds the minimal Index that can be used.
        /// </summary>
        public static readonly Int32 MinValueIndex = 0;

        /// <summary>
        /// Holds the maximal index that can be used.
        /// </summary>
        public static readonly Int32 MaxValueIndex = 7;

        /// <summary>
        /// Indicates the key's validity.
        /// </summary>
        public TimeStamp TimeStamp { get; private set; }

        /// <summary>
        /// Index within time window matrix (0 ... 7).
        /// Should not be different for one Site Key at every digit of TW subsystem.
        /// In this cases we can use -1.
        /// </summary>
        public Int32 Index { get; private set; }

        /// <summary>
        /// Indicates if this new SiteKey is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // A key whose time stamp is the minimum value counts as empty; there is no
                // separate empty flag.
                return (TimeStamp.RepresentedDateTime == TimeStamp.MinValue);
            }
        }

        public SiteKeyState SiteKeyState { get; private set; }

        public SiteKey(Int32 index, TimeStamp timeStamp, SiteKeyState siteKeyState)
        {
            // Index must be 0 to 7; the -1 mentioned for Index is refused by this constructor.
            if (index < MinValueIndex || index > MaxValueIndex)
            {
                throw new ArgumentOutOfRangeException("index", "The index must be between 0..7!");
            }

            TimeStamp = timeStamp;
            Index = index;
            SiteKeyState = siteKeyState;
        }

        public override string ToString()
        {
            return ("Index: " + Index.ToString() + ", Time stamp: " + TimeStamp.ToString());
        }
    }
}
