using System;
using Symelor.Garlenor.DTO.Timing;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// Blacklist entry of OSS/HCS
    /// </summary>
    [Serializable]
    public class BlacklistEntry
    {
        #region Members

        private Byte[] _CardID;
        private DateTime _ExpiryTime;
        private Boolean _NoExpiration;
		#endregion

        #region Properties

        /// <summary>
        /// GET: Blacklist entry expiry time - Should never get set to maximum value
        /// </summary>
		public CardLinkDateTime ExpiryTime
        {
			get { return _ExpiryTime; }
        }

        /// <summary>
        /// GET: BlacklistEntry card ID
        /// </summary>
        public Byte[] CardID
        {
            get { return _CardID; }
        }
        
        /// <summary>
        /// GET: Boolean value whether this BlacklistEntry has a time stamp which tells its blacklisted for ever.
        /// In other words: Time stamp is always valid.
        /// </summary>
        public Boolean NoExpiration
        {
            get { return _NoExpiration; }
        }
        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public BlacklistEntry(Byte[] CardID, CardLinkDateTime ExpirationTime, Boolean NoExpiration)
        {
            _CardID = CardID;
            _ExpiryTime = ExpirationTime;
            _NoExpiration = NoExpiration;
        }
        #region Shared methods

        /// <summary>
        /// Serializes a BlacklistEntry.
        /// </summary>
        /// <returns>Serialized BlacklistEntry in Byte[] structure</returns>
        public Byte[] Serialize()
        {
            Byte[] b = new Byte[16];
            // The card ID is right aligned in a 10 byte field, so an ID longer than 10 bytes
            // throws here.
            Array.Copy(this.CardID, 0, b, 10 - this.CardID.Length, this.CardID.Length);

            if (this._NoExpiration)
            {
                // All-zero time bytes mean no expiry; TryDeserialize reads them back the same way.
                for (int i = 0; i < 6; i++)
                {
                    b[10 + i] = 0x00;
                }
            }
            else
            {
                // Each part is written as BCD by reading its decimal digits as hex, e.g. year 2025
                // gives 0x20 0x25 and minute 45 gives 0x45.
                b[10] = Byte.Parse(Convert.ToString(this.ExpiryTime.Year / 100), System.Globalization.NumberStyles.HexNumber);
                b[11] = Byte.Parse(Convert.ToString(this.ExpiryTime.Year % 100), System.Globalization.NumberStyles.HexNumber);

                b[12] = Byte.Parse(Convert.ToString(this.ExpiryTime.Month), System.Globalization.NumberStyles.HexNumber);
                b[13] = Byte.Parse(Convert.ToString(this.ExpiryTime.Day), System.Globalization.NumberStyles.HexNumber);
                b[14] = Byte.Parse(Convert.ToString(this.ExpiryTime.Hour), System.Globalization.NumberStyles.HexNumber);
                b[15] = Byte.Parse(Convert.ToString(this.ExpiryTime.Minute), System.Globalization.NumberStyles.HexNumber);
            }

            return b;
        }

        public override String ToString()
        {
            String s = "";
            // Leading zero hex digits are dropped and the result padded back to an even length,
            // e.g. 00 00 0A 1B shows as 0A1B.
            s += System.BitConverter.ToString(this._CardID).Replace("-", "").TrimStart(new Char[] { '0' });
            if (s == "")
            {
                s = "0";
            }
            if (s.Length % 2 != 0) 
            {
                s = "0" + s;
            }

            s = s.PadRight(23);

            if (this.NoExpiration)
            {
                s += "No expiration";
            }
            else
            {
                s += this.ExpiryTime.ToString();
            }

            return s;
        }
        #endregion
    }
}
