using System;

using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes an entry in a blacklist.
    /// </summary>
    /// <remarks>
    /// Implements interface IComparable that can be used when sorting this
    /// entry relative to other blaclist entries.
    /// </remarks>
    public class BlacklistEntry : IComparable
    {
        /// <summary>
        /// TimeStamp.MaxValue serves as the "never expires" marker; any stored date at or beyond it
        /// reads back as null.
        /// </summary>
        private static readonly System.DateTime NeverExpires

            = Shared.Common.Timing.TimeStamp.MaxValue;

        // ---------------------------------------------------------------------
        // P R I V A T E   D A T A  
        // ---------------------------------------------------------------------

        /// <summary>
        /// The UID of the blacklist entry.
        /// </summary>
        private Uid _Uid;

        /// <summary>
        /// The expiration date of the uid the blacklist entry.
        /// </summary>
        private System.DateTime _ExpirationDate;

        // ---------------------------------------------------------------------
        // P U B L I C   P R O P E R T I E S
        // ---------------------------------------------------------------------

        /// <summary>
        /// Gets / sets the uid of a blacklist entry.
        /// </summary>
        public Uid Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }

        /// <summary>
        /// Reading drops the time of day and writing stores the date only, with null mapped to
        /// NeverExpires. An entry made by the default constructor holds DateTime.MinValue, which
        /// reads as that date, not as null.
        /// </summary>
        public DateTime? ExpirationDate
        {
            get { return _ExpirationDate < NeverExpires ? (DateTime?)_ExpirationDate.Date : null; }
            set { _ExpirationDate = value == null ? NeverExpires : value.Value.Date; }
        }

        public DateTime? ExpirationDateTime
        {
            // Keeps the time of day. A time other than midnight can only come from the
            // two-argument constructor.
            get { return _ExpirationDate < NeverExpires ? (DateTime?)_ExpirationDate : null; }
        }

        internal DateTime ExpirationDateInternal
        {
            // Raw stored value, including the NeverExpires marker.
            get { return _ExpirationDate; }

        }

        // --------------------------------------------------------------------------------
        // C O N S T R U C T O R S
        // --------------------------------------------------------------------------------

        /// <summary>
        /// Constructor, used by XmlSerializer. Do not use directly.
        /// </summary>
        public BlacklistEntry()
        {
        }


        /// <summary>
        /// Main constructor.
        /// </summary>
        /// <param name="uid">The Uid.</param>
        /// <param name="expirationDate">Expiration date of the Uid.</param>
        public BlacklistEntry(Uid uid, DateTime expirationDate)
        {
            _Uid = uid;
            // The full DateTime is stored, including time of day; a value at or after NeverExpires
            // reads back as "no expiry".
            _ExpirationDate = expirationDate;
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Gives the blacklist entry as string.
        /// </summary>
        /// <returns>The blacklist entry as string.</returns>
        public override string ToString()
        {
            // Returns a fixed text, not the Uid or the date.
            return "BlacklistEntry";
        }

        #region Sort methods ----------------------------------------

        /// <summary>
        /// Compares 2 uid's. Comparison always done by the element's uid.
        /// </summary>
        /// <param name="obj">The other object for comparison.</param>
        /// <returns>1,0 or -1 depending on comparison result.</returns>
        public int CompareTo(object obj)
        {
            BlacklistEntry blk = obj as BlacklistEntry;
            if (blk != null)
            {
                // Orders by Uid.PrimeValue only, so two entries with the same Uid and different
                // expiry dates compare as equal.
                return this.Uid.PrimeValue.CompareTo(blk.Uid.PrimeValue);
            }
            else
            {
                // A null or non-BlacklistEntry argument compares as equal (0) instead of throwing.
                return 0;
            }
        }

        #endregion

    } // --- End of class BlacklistEntry ---
} // --- End of namespace ---
