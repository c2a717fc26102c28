using System;
using System.Text;

using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// A reservation right takes effect and is valid in a defined period only.
    /// To be usable, the identification medias clock must be set properly and the card reader must be synchronized.
    /// Additional amount of data: 10 bytes
    /// </summary>
    [Serializable]
    public class ReservationRight : BaseRight
    {
        #region DateTime properties

        private DateTime _FromDateTime;
        /// <summary>
        /// Date and time when reservation is valid from, up to minute resolution
        /// </summary>
        public CardLinkDateTime FromDateTime => _FromDateTime;

        private DateTime _ToDateTime;
        /// <summary>
        /// Date and time when reservation is valid to, up to minute resolution
        /// </summary>
        public CardLinkDateTime ToDateTime => _ToDateTime;

        #endregion

        /// <summary>
        /// Deprecated constructor. Dates are no longer accepted in the past. 
        /// Use the new constructor with the timeStampRange parameter and make sure, that the range is correct.
        /// </summary>
        /// <param name="groupOrDoorNumber">The group number (0 ... 511) or door number (32767...65534) for assigning the service</param>
        /// <param name="timeProfileNumber">The time profile number to assign the autorisation</param>
        /// <param name="isOfficeIndividualActive">Office Individual Flag</param>
        /// <param name="isPrivacyOverwriteActive">Privacy Overwrite Flag</param>
        /// <param name="fromDateTime">Date and time when reservation is valid from</param>
        /// <param name="toDateTime">Date and time when reservation is valid to</param>
        [Obsolete("Use the other Constructor, which takes one parameter for the range of the reservation.")]
        public ReservationRight(int groupOrDoorNumber, int timeProfileNumber, bool isOfficeIndividualActive, bool isPrivacyOverwriteActive,
            CardLinkDateTime fromDateTime, CardLinkDateTime toDateTime)
            : base(groupOrDoorNumber, timeProfileNumber, isOfficeIndividualActive, isPrivacyOverwriteActive)
        {
            // Seconds are dropped before the comparison, so two stamps within the same minute
            // count as equal and are rejected.
            CardLinkDateTime theFrom = new DateTime(fromDateTime.Year, fromDateTime.Month, fromDateTime.Day, fromDateTime.Hour, fromDateTime.Minute, 0);
            CardLinkDateTime theTo = new DateTime(toDateTime.Year, toDateTime.Month, toDateTime.Day, toDateTime.Hour, toDateTime.Minute, 0);

            // Equal stamps are rejected as well as reversed ones, matching the check in
            // TryDeserialize.
            if (theFrom >= theTo)
            {
                throw new ArgumentException("The 'toDateTime' must be bigger than the 'fromDateTime'!");
            }

            _FromDateTime = theFrom;
            _ToDateTime = theTo;
        }

        /// <summary>
        /// Constructor for reservation right. Make sure, that the range is correct.
        /// </summary>
        /// <param name="groupOrDoorNumber">The group number (0 ... 511) or door number (32767...65534) for assigning the service</param>
        /// <param name="timeProfileNumber">The time profile number to assign the autorisation</param>
        /// <param name="isOfficeIndividualActive">Office Individual Flag</param>
        /// <param name="isPrivacyOverwriteActive">Privacy Overwrite Flag</param>
        /// <param name="startEndRange">Date and time range when reservation is valid from...to</param>
        public ReservationRight(int groupOrDoorNumber, int timeProfileNumber, bool isOfficeIndividualActive, bool isPrivacyOverwriteActive,
            TimeStampRange startEndRange)
            : base(groupOrDoorNumber, timeProfileNumber, isOfficeIndividualActive, isPrivacyOverwriteActive)
        {
            // No ordering check is made here; the caller must supply a range whose start lies
            // before its end and whose years fit the 7-bit field.
            _FromDateTime = startEndRange.StartTimeStamp;
            _ToDateTime = startEndRange.EndTimeStamp;
        }

        #region Serialization

        internal static string GetBitString(int number, int length)
        {
            // Convert.ToString yields no leading zeros, so the loop below left-pads to the field
            // width. A value wider than length is returned unchanged and would shift every
            // following field.
            StringBuilder sb = new StringBuilder(Convert.ToString(number, 2), length);

            // Pad with 0's
            while (sb.Length < length)
            {
                sb.Insert(0, "0");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serialize data
        /// </summary>
        /// <returns>Serialized portion for reservation right</returns>
        public Byte[] Serialize()
        {
            StringBuilder bitString = new StringBuilder("00", 56);
            // The bit string is built most significant first: two zero pad bits, then the end
            // stamp, then the start stamp, 56 bits in all. Year is stored as an offset from 2000
            // in 7 bits, so only 2000 to 2127 fit.
            bitString.Append(GetBitString(this.ToDateTime.Year - 2000, 7));
            bitString.Append(GetBitString(this.ToDateTime.Month, 4));
            bitString.Append(GetBitString(this.ToDateTime.Day, 5));
            bitString.Append(GetBitString(this.ToDateTime.Hour, 5));
            bitString.Append(GetBitString(this.ToDateTime.Minute, 6));
            bitString.Append(GetBitString(this.FromDateTime.Year - 2000, 7));
            bitString.Append(GetBitString(this.FromDateTime.Month, 4));
            bitString.Append(GetBitString(this.FromDateTime.Day, 5));
            bitString.Append(GetBitString(this.FromDateTime.Hour, 5));
            bitString.Append(GetBitString(this.FromDateTime.Minute, 6));

            // Bytes 0 to 2 come from SerializeBase and bytes 3 to 9 hold the 56 date bits in
            // reverse order, so the least significant byte is written first.
            Byte[] returnValue = new Byte[10];
            this.SerializeBase().CopyTo(returnValue, 0);
            string bitStringValue = bitString.ToString();
            // Substring(48, 8) is the lowest eight bits of the string, holding the low part of the
            // start stamp, and goes to byte 3.
            returnValue[3] = Convert.ToByte(bitStringValue.Substring(48, 8), 2);
            returnValue[4] = Convert.ToByte(bitStringValue.Substring(40, 8), 2);
            returnValue[5] = Convert.ToByte(bitStringValue.Substring(32, 8), 2);
            returnValue[6] = Convert.ToByte(bitStringValue.Substring(24, 8), 2);
            returnValue[7] = Convert.ToByte(bitStringValue.Substring(16, 8), 2);
            returnValue[8] = Convert.ToByte(bitStringValue.Substring(8, 8), 2);
            returnValue[9] = Convert.ToByte(bitStringValue.Substring(0, 8), 2);

            return returnValue;
        }

        /// <summary>
        /// Try to deserialize the byte array to a reservation right object.
        /// </summary>
        /// <param name="byteArray">Byte array containing serialized data</param>
        /// <param name="result">Resulting Reservation Right</param>
        /// <returns>Result info</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out ReservationRight result)
        {
            // The length must be exactly 10, the three base bytes plus seven date bytes.
            if (byteArray == null || byteArray.Length != 10)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }

            // 16 Bit Group Number starting at bit position 0 of byte 0
            int groupNumber = byteArray[0] + byteArray[1] * 256;

            // mask out upper 4 Bits (Time Profile values)
            int timeProfileNumber = byteArray[2] & 15;

            // bit 2^15
            bool isOfficeIndividualActive = (byteArray[2] & 128) != 0;

            // bit 2^14
            bool isPrivacyOverwriteActive = (byteArray[2] & 64) != 0;

            StringBuilder sb = new StringBuilder(56);
            // Bytes are appended from 9 down to 3 to rebuild the same most-significant-first order
            // Serialize produced.
            sb.Append(GetBitString(byteArray[9], 8));
            sb.Append(GetBitString(byteArray[8], 8));
            sb.Append(GetBitString(byteArray[7], 8));
            sb.Append(GetBitString(byteArray[6], 8));
            sb.Append(GetBitString(byteArray[5], 8));
            sb.Append(GetBitString(byteArray[4], 8));
            sb.Append(GetBitString(byteArray[3], 8));

            string bitString = sb.ToString();

            CardLinkDateTime fromDateTime;
            CardLinkDateTime toDateTime;

            // Offsets 29 to 55 hold the start stamp and offsets 2 to 28 the end stamp; the two
            // leading pad bits are skipped. Example: a start year field of 0011000 gives 24 + 2000
            // = 2024.
            if (!CardLinkDateTime.TryParse(Convert.ToInt32(bitString.Substring(29, 7), 2) + 2000, Convert.ToInt32(bitString.Substring(36, 4), 2),
                Convert.ToInt32(bitString.Substring(40, 5), 2), Convert.ToInt32(bitString.Substring(45, 5), 2), Convert.ToInt32(bitString.Substring(50, 6), 2),
                0, out fromDateTime)
                ||
                !CardLinkDateTime.TryParse(Convert.ToInt32(bitString.Substring(2, 7), 2) + 2000, Convert.ToInt32(bitString.Substring(9, 4), 2),
                Convert.ToInt32(bitString.Substring(13, 5), 2), Convert.ToInt32(bitString.Substring(18, 5), 2), Convert.ToInt32(bitString.Substring(23, 6), 2),
                0, out toDateTime))
            {
                result = null;
                return DeserializeInfo.DateTimeOutOfRange;
            }

            // An equal or reversed range on the card is reported the same way as an unparsable
            // date.
            if (fromDateTime >= toDateTime)
            {
                result = null;
                return DeserializeInfo.DateTimeOutOfRange;
            }

            result = new ReservationRight(groupNumber, timeProfileNumber, isOfficeIndividualActive, isPrivacyOverwriteActive,
                new TimeStampRange(fromDateTime.Value, toDateTime.Value));

            return DeserializeInfo.OK;
        }

        #endregion

        /// <summary>
        /// Update the WebUI instance of this class when this members are changed.
        /// </summary>
        public override String ToString()
        {
            // 511 is the highest group number, so larger values are shown as door numbers.
            return String.Format((GroupOrDoorNumber <= CardLinkAccess.MaxGroupNumber ? "Group Number" : "Door Number ") + ": {0:d5}, Time Profile Number: {1:d2}, Valid: {2:ddd, dd.MM.yyyy HH:mm} - {3:ddd, dd.MM.yyyy HH:mm}, Office Individual: {4}, Privacy Overwrite: {5}",
                GroupOrDoorNumber, TimeProfileNumber, this.FromDateTime.Value, this.ToDateTime.Value, IsOfficeIndividualActive, IsPrivacyOverwriteActive);
        }
    }
}
