using System;
using System.Text;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions;
using Symelor.Garlenor.DTO.Utility;


namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// OSS Infos are used to analyze if the medium is compatible with an OSS enabled lock.
    /// RFU: Please do not use
    /// </summary>
    [Serializable]
    public class OSSInfo
    {
        #region Konstruktor

        /// <summary>
        /// CardID starts empty, so Serialize writes no UID bytes for a new instance.
        /// </summary>
        public OSSInfo()
        {
            CardID = new byte[0];
        }
        public OSSInfo(byte Version) : this()
        {
            this.VersionMajor = Version;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Version of OSS information structure<br/>
        /// For future releases major version may become 2 or 3<br/>
        /// 2 - OSS V1.0 and invalid times from 00:00:00 01.01.1970 until 00:00:00 01.01.1999 removed<br/>
        /// 3 - OSS V2.0 RFU - Not used!
        /// </summary>
        public int VersionMajor { get; set; }

        /// <summary>
        /// Version of data structure (user defined)<br/>
        /// 0 - no customer extension enabled,no additional User memory alloacation <br/>
        /// 1 - customer extension enabled, max 16 Bit user data allocation <br/>
        /// 2 - customer extension enabled, 16 Bit encoded additional rights for user data allocation
        /// </summary>
        public int VersionMinor { get; set; }

        /// <summary>
        /// kBA OSS Standard card
        /// </summary>
        public bool IsMediaOSO { get; set; }

        /// <summary>
        /// Manufacturer 0 - not existing yet (0 is valid for OSO too)
        /// 10 - HID Global (for version 1)
        /// >=11 - HID Global XZ-CC-YYYY-V (for proprietary)
        /// 11 - CustomerA XZ-CC-YYYY-V (for proprietary)
        /// 12 - CustomerB XZ-CC-YYYY-V (for proprietary)
        /// X = 0- HID, 1- SYMELOR, reserved for customer use 2 &amp; 3
        /// Z = OSS generation (0 - Proximity, 1...reserved for future use)
        /// CC = Country Code
        /// YYYY = production ID
        /// V = production version
        /// </summary>
        public int Manufacturer { get; set; }

        /// <summary>
        /// UID of chip.<br/>
        /// HID-HCP: 7 Bytes <br/>
        /// Mifare: 10 Bytes
        /// </summary>
        public byte[] CardID { get; set; } = null;

        /// <summary>
        /// kMaxEvents, Maximum Number of Event Entries
        /// </summary>
        public int MaxEventNumber { get; set; }

        /// <summary>
        /// kMaxBlackList, Maximum Number of Entries on black list
        /// </summary>
        public int MaxBlacklistNumber { get; set; }
        /// <summary>
        /// Byte array of data block <br/>Only used and retrieved for read and write operations, not set by user.
        /// </summary>
        public byte[] ReadByteArray { get; set; } = null;
        /// <summary>
        /// Intervention Medium, Manufacturer 0 and RFU MajorVersion 1 MinorVersion 1
        /// </summary>
        public bool IsInterventionMedium { get; set; } = false;
        #endregion

        #region Variables
        /// <summary>
        /// Fixed size of 15 bytes: 3 version and manufacturer bytes, a 10-byte UID and 2 limit
        /// bytes.
        /// </summary>
        private int _ByteArraySize = 15;
        #endregion

        #region Methoden
        public byte[] Serialize()
        {
            byte[] byteArray;
            byteArray = new byte[_ByteArraySize];

            byteArray[0] = (byte)VersionMajor;
            byteArray[1] = (byte)VersionMinor;
            // An intervention medium with version 1.1 or later stores manufacturer 1, and the OSO
            // flag is skipped.
            if (IsInterventionMedium && (VersionMajor == 1 && VersionMinor >= 1))
                byteArray[2] = 1;
            else
            {
                byteArray[2] = (byte)Manufacturer;
                // Bit 7 of the manufacturer byte marks a proprietary, non-OSO medium.
                if (!IsMediaOSO)
                    byteArray[2] |= 128;

            }
            //UID is transmitted Little Endian
            for (int i = 0; i < CardID.Length; i++)
                byteArray[12 - i] = CardID[(CardID.Length - i) - 1];

            byteArray[13] = (byte)MaxEventNumber;
            byteArray[14] = (byte)MaxBlacklistNumber;

            return byteArray;
        }
        public static OSSInfo Deserialize(byte[] byteArray)
        {
            OSS oSS = new OSS();
            DeserializeInfo result = TryDeserialize(byteArray, ref oSS);
            if (result == DeserializeInfo.OK)
                return oSS.oSSInfo;
            else
                throw new OSSDeserializeException(result);
        }
        /// <summary>
        /// Only major version 1 is parsed. Any other first byte yields an empty OSSInfo and
        /// InvalidDataStructureType.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, ref OSS oSS)
        {
            oSS.oSSInfo = null;
            if ((byteArray == null) || (byteArray.Length < 1))
                return DeserializeInfo.InvalidDataStructure;

            //if this is not an OSS, but a blocking ring
            if (byteArray[0] != 1)
            {
                oSS.oSSInfo = new OSSInfo();
                return DeserializeInfo.InvalidDataStructureType;
            }
            else
            {
                if (byteArray.Length < 15)
                    return DeserializeInfo.InvalidDataStructure;

                oSS.oSSInfo = new OSSInfo();
                oSS.oSSInfo.VersionMajor = byteArray[0];
                oSS.oSSInfo.VersionMinor = byteArray[1];
                oSS.oSSInfo.Manufacturer = byteArray[2] & 0x7F;
                oSS.oSSInfo.IsMediaOSO = !((byteArray[2] & 0x80) == 0x80);
                // The medium counts as an intervention medium only when bit 7 is clear and bit 0
                // is set, which also means an odd manufacturer number.
                oSS.oSSInfo.IsInterventionMedium = (byteArray[2] & 0x81) == 1;

                // Always 10 bytes, including the zero padding that lies before a shorter UID.
                oSS.oSSInfo.CardID = new byte[10];
                Array.Copy(byteArray, 3, oSS.oSSInfo.CardID, 0, 10);

                oSS.oSSInfo.MaxEventNumber = byteArray[13];
                oSS.oSSInfo.MaxBlacklistNumber = byteArray[14];

                return DeserializeInfo.OK;
            }
        }
        public void GetInfoText(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, $"*** Misc ***");
            InfoBuilder.AddInfoLine(text, $"------------");
            InfoBuilder.AddInfoLine(text, $"  Major Version          : " + VersionMajor);
            InfoBuilder.AddInfoLine(text, $"  Minor Version          : " + VersionMinor);
            InfoBuilder.AddInfoLine(text, $"  Card Type              : " + (IsMediaOSO ? "OSS Standard" : "Proprietary") + (Manufacturer == 0 ? "" : " prop"));
            InfoBuilder.AddInfoLine(text, $"  CardID                 : " + BitConverter.ToString(CardID).Replace("-", ""));
            InfoBuilder.AddInfoLine(text, $"  Max Event Entries      : " + MaxEventNumber);
            InfoBuilder.AddInfoLine(text, $"  Max Blacklist Entries  : " + MaxBlacklistNumber);
        }

        #endregion
    }
}
