using System;
using System.Text;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    [Serializable]
    public abstract class CardLinkBaseAccessAndTemporaryMaster : CardLink
    {

        #region Fields
        private ValidationType _ValidationType;
        private CardLinkDateTime _ValidationStamp;

        #endregion

        #region Properties and Indexer

        /// <summary>
        /// Gets and sets the ValidationType
        /// </summary>
        public ValidationType ValidationType
        {
            get
            {
                return this._ValidationType;
            }
            set
            {
                if (!Enum.IsDefined(typeof(ValidationType), value))
                {
                    throw new ArgumentOutOfRangeException("value", "This value is not defined by this enum type!");
                }
                this._ValidationType = value;
            }
        }
        
        /// <summary>
        /// Gets and sets the Validation Stamp.
        /// </summary>
        /// <remarks>Only defined to the hour. Any minute or second information is useless and won't be serialized.</remarks>
        public CardLinkDateTime ValidationStamp
        {
            get
            {
                // The minimum date marks an invalidated card link. It is returned as it is and
                // never adjusted, so IsInvalidated can still detect it.
                if (CardLinkDateTime.MinDateTime.Equals((DateTime)this._ValidationStamp))
                {
                    // no conversion of the min date time -> min date time is reserved for the invalidation of the card link
                    return this._ValidationStamp;
                }
                var today = DateTime.Today;
                if (this.ValidationType == ValidationType.UserDefinedValidTo)
                {
                    // user defined expiry date -> but on this day the validation stamp is not stored as 00:00 o'clock. Thus we have to convert
                    // as temporary master is always valid till the end of the day.
                    if (this._ValidationStamp.Value.Date == today)
                    {
                        return new CardLinkDateTime(today.Year, today.Month, today.Day, 0, 0, 0);
                    }
                }
                return this._ValidationStamp;
            }
            set
            {
                // Minutes and seconds are dropped because the card format stores the stamp only to
                // the hour.
                this._ValidationStamp = new CardLinkDateTime(value.Year, value.Month, value.Day, value.Hour, 0, 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is invalidated.
        /// </summary>
        public bool IsInvalidated
        {
            get
            {
                return CardLinkDateTime.MinDateTime.Equals((DateTime)this.ValidationStamp);
            }
        }
        #endregion

        #region Constructors and Destructor

        protected CardLinkBaseAccessAndTemporaryMaster()
        {
            this._ValidationType = ValidationType.SystemDefinedAlways;
            this._ValidationStamp = CardLinkDateTime.Now;
        }
        #endregion

        #region Methods

        /// <summary>
        /// This packs 3 zero bits, 7 bits of year offset from 2000, 4 bits of month, 5 of day and 5
        /// of hour, which is 24 bits. They are returned low byte first. Years outside 2000-2127 do
        /// not fit in 7 bits.
        /// </summary>
        public static byte[] GetValidationStamp(CardLinkDateTime cardLinkDateTime)
        { 
            StringBuilder binaryString = new StringBuilder("000", 24);
            // Year - 2000 (7 bits)
            binaryString.Append(ReservationRight.GetBitString((cardLinkDateTime.Year - 2000), 7));
            // Month (4 bits)
            binaryString.Append(ReservationRight.GetBitString(cardLinkDateTime.Month, 4));
            // Day (5 bits)
            binaryString.Append(ReservationRight.GetBitString(cardLinkDateTime.Day, 5));
            // Hour (5 bits)
            binaryString.Append(ReservationRight.GetBitString(cardLinkDateTime.Hour, 5));
            var bits = binaryString.ToString();
            return new[] { Convert.ToByte(bits.Substring(16, 8), 2), Convert.ToByte(bits.Substring(8, 8), 2), Convert.ToByte(bits.Substring(0, 8), 2) };
        }

        protected string GetValidationStampAsBitString()
        {
            StringBuilder binaryString = new StringBuilder("000", 24);
            // Year - 2000 (7 bits)
            binaryString.Append(ReservationRight.GetBitString((ValidationStamp.Year - 2000), 7));
            // Month (4 bits)
            binaryString.Append(ReservationRight.GetBitString(ValidationStamp.Month, 4));
            // Day (5 bits)
            binaryString.Append(ReservationRight.GetBitString(ValidationStamp.Day, 5));
            // Hour (5 bits)
            binaryString.Append(ReservationRight.GetBitString(ValidationStamp.Hour, 5));
            return binaryString.ToString();
        }

        /// <summary>
        /// Takes the three bytes low byte first, the reverse of GetValidationStamp. The top 3 bits
        /// are ignored, and minutes and seconds come back as zero. Returns false if TryParse
        /// rejects the decoded date.
        /// </summary>
        protected static bool GetDateTime(byte byte0, byte byte1, byte byte2, out CardLinkDateTime dateTime)
        {
            StringBuilder binaryString = new StringBuilder(24);
            binaryString.Append(ReservationRight.GetBitString(byte2, 8));
            binaryString.Append(ReservationRight.GetBitString(byte1, 8));
            binaryString.Append(ReservationRight.GetBitString(byte0, 8));
            var bits = binaryString.ToString();
            if (!CardLinkDateTime.TryParse(Convert.ToInt32(bits.Substring(3, 7), 2) +2000, Convert.ToInt32(bits.Substring(10, 4), 2), Convert.ToInt32(bits.Substring(14, 5), 2), Convert.ToInt32(bits.Substring(19, 5), 2), 0, 0, out dateTime))
            {
                return false;
            }
            return true;
        }
        #endregion

    }
}
