/*
 * Represents a temporary master card link as a fixed six-byte block and converts it to and from
 * bytes: type byte, administration domain, validation type, then the validation stamp packed into
 * three bytes with the lowest bits first. TryDeserialize checks the type byte and rebuilds an
 * instance through the ValidationType and ValidationStamp setters. It reports failures as a
 * DeserializeInfo value, while Deserialize turns any non-OK status into a
 * CardLinkDeserializeException. GetInfoText and ToString format the same values for display.
 */
using System;
using System.Text;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.Exceptions;
using Symelor.Garlenor.DTO.Timing;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    [Serializable]
    public class CardLinkTemporaryMaster : CardLinkBaseAccessAndTemporaryMaster
    {
        #region Fields

        #endregion
        #region Constructors

        public CardLinkTemporaryMaster()
            : base()
        {
            // Setting the type here makes Serialize write the byte that TryDeserialize requires at
            // position 0; validation type and stamp come from the base constructor.
            this.DataStructure = DataStructureType.CardLinkTemporaryMaster;
            this.AdministrationDomain = 0;
        }

        #endregion

        #region Methods
        public override byte[] Serialize()
        {
            return this.Serialize(0);
        }


        public override byte[] Serialize(int length)
        {
            byte[] byteArray = new byte[6];
            byteArray[0] = Convert.ToByte(this.DataStructure);
            byteArray[1] = this.AdministrationDomain;
            byteArray[2] = Convert.ToByte(this.ValidationType);
            // The stamp is read through the ValidationStamp getter, so a UserDefinedValidTo stamp
            // dated today is written with hour 0. The 24 bits are 3 zero bits, year minus 2000,
            // month, day and hour; for example 2024-03-15 10:00 gives 0x06 0x0D 0xEA, stored in
            // bytes 3 to 5 as 0xEA, 0x0D, 0x06.
            String bits = this.GetValidationStampAsBitString();
            byteArray[3] = Convert.ToByte(bits.Substring(16, 8), 2);
            byteArray[4] = Convert.ToByte(bits.Substring(8, 8), 2);
            byteArray[5] = Convert.ToByte(bits.Substring(0, 8), 2);
            return byteArray;
        }

        public static CardLinkTemporaryMaster Deserialize(byte[] byteArray)
        {
            CardLinkTemporaryMaster cardLink;
            var state = TryDeserialize(byteArray, out cardLink);
            if (state != DeserializeInfo.OK)
            {
                throw new CardLinkDeserializeException(state);
            }
            return cardLink;
        }


        public static DeserializeInfo TryDeserialize(byte[] byteArray, out CardLinkTemporaryMaster result)
        {
            result = null;
            // Arrays longer than six bytes are accepted; only the first six are read.
            if (byteArray == null || byteArray.Length < 6)
            {
                return DeserializeInfo.InvalidDataStructure;
            }
            if (byteArray[0] != Convert.ToByte(DataStructureType.CardLinkTemporaryMaster))
            {
                return DeserializeInfo.InvalidDataStructureType;
            }
            CardLinkTemporaryMaster cardLink = new CardLinkTemporaryMaster();
            cardLink.AdministrationDomain = byteArray[1];
            // Only the low three bits carry the validation type; the property setter throws if the
            // masked value is not defined in the enum.
            cardLink.ValidationType = (ValidationType)((byte)(byteArray[2] & 0x7));
            CardLinkDateTime validationStamp;
            // Fails when CardLinkDateTime.TryParse rejects the decoded year, month, day and hour;
            // result then stays null.
            if (!GetDateTime(byteArray[3], byteArray[4], byteArray[5], out validationStamp))
            {
                return DeserializeInfo.DateTimeOutOfRange;
            }
            // The setter drops minutes and seconds, so the stored stamp holds whole hours only.
            cardLink.ValidationStamp = validationStamp;
            result = cardLink;
            return DeserializeInfo.OK;
        }


        /// <summary>
        /// Returns information about the object in a string representation. The format
        /// of the string is unspecified but good enough to be used for debugging purposes.
        /// </summary>
        /// <remarks>Returns information about the object in a string representation. The format
        /// of the string is specified and meant to be used for customer information purposes.</remarks>
        /// <returns>A string representation with a readable format of the object.</returns>
        public override string GetInfoText()
        {
            StringBuilder sB = new StringBuilder();
            InfoBuilder.AddInfoLine(sB, "*** Card Link Temporary Master info ***");
            InfoBuilder.AddInfoLine(sB, "------------");
            // The type is printed as its numeric value, not the enum name.
            InfoBuilder.AddInfoLine(sB, "  Type                 : " + Convert.ToInt32(this.DataStructure).ToString());
            InfoBuilder.AddInfoLine(sB, "  Administration Domain: " + this.AdministrationDomain.ToString());
            InfoBuilder.AddInfoLine(sB, "  Settings             : " + this.ValidationType.ToString());
            InfoBuilder.AddInfoLine(sB, "  Validation Date      : " + this.ValidationStamp.ToString());
            return sB.ToString();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format("Settings: {0}, ValidationTimeStamp: {1}", this.ValidationType.ToString(), this.ValidationStamp.ToString());
        }
        #endregion
    }
}
