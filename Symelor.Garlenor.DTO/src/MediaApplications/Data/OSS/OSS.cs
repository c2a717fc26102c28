using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions;
using Symelor.Garlenor.DTO.Timing;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// OSS is a transport and storage layout of user rights (= Door rights), events and blacklist entries to interface Media
    /// and Lock.
    /// </summary>
    /// <remarks>
    /// OpenDoorRights is the primary purpose of this layout.
    /// However, it was useful to enrich this layout with additional (secondary) functionality / re-use some resources.
    /// </remarks>
    [Serializable]
    public class OSS
    {
        /// <summary>Maximum supported number :-)</summary>
        public const int MaxDoorNumber              = 65535;        // -> UInt16 (16 bits)
        public const int MaxNumberOfDoorRights      = 255;          // -> UInt8  ( 8 bits)
        public const int MaxNumberOfDTSchedules     = 15;           // -> UInt8  ( 8 bits)
        public const int MaxNumberofBlacklistEntries = 255;         // -> UInt8  ( 8 bits)


        /// <summary>
        /// Gets the OSS info element.
        /// </summary>
        /// <value>
        /// The OSS info.
        /// </value>
        public OSSInfo oSSInfo { get; set; }


        /// <summary>
        /// Gets the OSS data element.
        /// </summary>
        /// <value>
        /// The OSS data.
        /// </value>
        public OSSData oSSData { get; set; }

        /// <summary>
        /// Gets the OSS event element.
        /// </summary>
        /// <value>
        /// The OSS event.
        /// </value>
        public OSSEvent oSSEvent { get; set; }

        /// <summary>
        /// Gets the OSS blacklist element.
        /// </summary>
        /// <value>
        /// The OSS blacklist.
        /// </value>
        public OSSBlacklist oSSBlacklist { get; set; }
        /// <summary>
        /// Gets the OSS customer extension element.
        /// </summary>
        /// <value>
        /// The OSS customer extension.
        /// </value>
        public OSSCustExt oSSCustExt { get; set; }


        /// <summary>
        /// Gets the validation stamp for Lockfactor.
        /// </summary>
        /// <param name="cardLinkDateTime">The <see cref="CardLinkDateTime" /> to calculate the validation stamp from.</param>
        /// <returns>An array with 3 bytes.</returns>
        /// <remarks>
        /// 3 bytes array which represents the year (7Bit), month (4Bit), day (5Bit) and hour (5Bit).
        ///    32   24     16    8   0
        ///   |0...|yyyyyyy|mmmm|ddddd...hhhhh|
        /// </remarks>
        public static byte[] GetValidationStamp(CardLinkDateTime cardLinkDateTime)
        {
            StringBuilder temp = new StringBuilder("000", 24);

            temp.Append(GetBitString(cardLinkDateTime.Year - 2000, 7));
            temp.Append(GetBitString(cardLinkDateTime.Month, 4));
            temp.Append(GetBitString(cardLinkDateTime.Day, 5));
            temp.Append(GetBitString(cardLinkDateTime.Hour, 5));

            string bitString = temp.ToString();

            byte[] stamp = new byte[]{Convert.ToByte(bitString.Substring(16, 8), 2),
                                          Convert.ToByte(bitString.Substring(8, 8), 2),
                                          Convert.ToByte(bitString.Substring(0, 8), 2)};

            return stamp;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OSS"/> class.
        /// </summary>
        /// <remarks>
        /// Defaults to OSS version 1.
        /// </remarks>
        public OSS() : this(OSSVersion.Version1_1)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OSS"/> class.
        /// </summary>
        /// <param name="versionMajor">The version major.</param>
        public OSS(OSSVersion versionMajor) : this((byte)versionMajor)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OSS"/> class.
        /// </summary>
        /// <param name="versionMajor">The major version.</param>
        public OSS(byte versionMajor)
        {
            oSSInfo = new OSSInfo();
            oSSData = new OSSData();
            oSSBlacklist = new OSSBlacklist();
            oSSEvent = new OSSEvent();
            oSSCustExt = new OSSCustExt();

            oSSInfo.VersionMajor = versionMajor;
        }


        /// <summary>
        /// Adds the single right.
        /// </summary>
        /// <param name="singleRight">The single right ID or group ID.</param>
        /// <exception cref="System.ArgumentNullException">The argument is not allowed to be null!</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The biggest supported door number is 65'535!</exception>
        /// <exception cref="OSS.Exceptions.SizeExceededException">The maximum number of 255 single rights has exceeded!</exception>
        public void AddSingleRight(DoorRight singleRight)
        {
            if (singleRight == null)
                throw new ArgumentNullException("singleRight");

            if (!IsDoorNumberAccepted(singleRight))
                throw new ArgumentOutOfRangeException("singleRight", "The biggest supported door number is 65'535!");


            if (oSSData.DoorRights.Count >= MaxNumberOfDoorRights)
                throw new SizeExceededException("The maximum number of 255 single rights has exceeded!");

            oSSData.DoorRights.Add(singleRight);
        }

        /// <summary>
        /// Adds the event.
        /// </summary>
        /// <param name="eventSelection">An eventSelection.</param>
        public void AddGroupRight(EventSelection eventSelection)
        {
            if (eventSelection == null)
                throw new ArgumentNullException("Event");

            oSSEvent.EventSelection.Add(eventSelection);
        }


        /// <summary>
        /// Adds the reservation right.
        /// </summary>
        /// <param name="dTSchedule">The DTSchedule.</param>
        public void AddDTSchedule(DTSchedule dTSchedule)
        {
            if (dTSchedule == null)
                throw new ArgumentNullException("DTSchedule");

            if(oSSData.DTSchedules.Count >= MaxNumberOfDTSchedules)
                throw new SizeExceededException("The maximum number of 15 DTSchedules has exceeded!");

            oSSData.DTSchedules.Add(dTSchedule);
        }


        /// <summary>
        /// Adds the blacklist.
        /// </summary>
        /// <param name="blacklistEntry">The blacklist entry.</param>
        public void AddBlacklist(BlacklistEntry blacklistEntry)
        {
            if (blacklistEntry == null)
                throw new ArgumentNullException("BlacklistEntry");

            if(oSSBlacklist.Blacklist.Count >= MaxNumberofBlacklistEntries)
                throw new SizeExceededException("The maximum number of 255 blacklist entries has exceeded!");

            if (Duplicates(blacklistEntry))
                throw new DuplicateException("The blacklist collection already contains a blacklist entry with the same Card ID!");

            oSSBlacklist.Blacklist.Add(blacklistEntry);
        }

        public void AddCustExtension(CustomerExtensionEntry custExtensionEntry)
        {
            if (custExtensionEntry == null)
                throw new ArgumentNullException("CustomerExtensionEntry");

            oSSCustExt.CumstomerExtension.Add(custExtensionEntry);
        }


        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>The serialized DoorRightSpecification based on the current settings of the values
        /// contained in this instance Serializes this instance.</returns>
        public byte[] Serialize()
        {
            return Serialize(0);
        }


        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <returns>
        /// Byte array containing the serialized DoorRightSpecification.
        /// </returns>
        public virtual byte[] Serialize(int length)
        {
            // Calculate data length (and create the array).
            int lengthInfo = MaxNumberOfDTSchedules;
            int lengthData = 16 + (3 * oSSData.DoorRights.Count) +
                             (oSSData.DTSchedules.Count * oSSData.DTSchedules.NrOfDays * (oSSData.DTSchedules.NrOfTimePeriods * 4 + 1));
            int lengthEvent = 0;
            if (oSSInfo.MaxEventNumber > 0)
                lengthEvent = 5 + (oSSInfo.MaxEventNumber * 10);
            int lengthBlacklist = 0;
            if (oSSInfo.MaxBlacklistNumber > 0)
                lengthBlacklist = 1 + (oSSInfo.MaxBlacklistNumber * 16);

            int totalLength = lengthInfo + lengthData + lengthEvent + lengthBlacklist;

            if (length > totalLength)
                totalLength = length;

            // Data with total length 0 will be filled up with 0 values.
            byte[] resultBytes = new byte[totalLength];

            // Create the byte arrays.
            // Necessary to fill up the combined byte array correctly, BUT do not overwrite 0 
            // values when data length has not been provided.
            byte[] tempArray;
            List<byte> sizedArray = new List<byte>();

            // Keep trace of our position.
            int position = 0;

            // Install Specific Settings
            tempArray = oSSInfo.Serialize();
            sizedArray.AddRange(tempArray);
            Array.Copy(tempArray, resultBytes, tempArray.Length);
            position = tempArray.Length;

            // Data
            tempArray = oSSData.Serialize();
            sizedArray.AddRange(tempArray);
            Array.Copy(tempArray, 0, resultBytes, position, tempArray.Length);
            position += tempArray.Length;

            // Events
            tempArray = oSSEvent.Serialize(oSSInfo.MaxEventNumber);
            sizedArray.AddRange(tempArray);
            Array.Copy(tempArray, 0, resultBytes, position, tempArray.Length);
            position += tempArray.Length;

            // Blacklist
            tempArray = oSSBlacklist.Serialize(oSSInfo.MaxBlacklistNumber);
            sizedArray.AddRange(tempArray);
            position += tempArray.Length;

            if (oSSInfo.VersionMajor == 1 && oSSInfo.VersionMinor >= 1)
            {
                if (oSSData.IsCustomerExtensionEnabled)
                {
                    tempArray = oSSCustExt.Serialize();
                    sizedArray.AddRange(tempArray);
                }
            }

            return sizedArray.ToArray();
        }


        /// <summary>
        /// Deserializes the specified byteArray.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <returns>The deserialized byteArray.</returns>
        /// <exception cref="DeserializeException">DeserializeException</exception>
        public static OSS Deserialize(byte[] byteArray)
        {
            OSS result;
            DeserializeInfo deserialize = TryDeserialize(byteArray, out result);

            if (deserialize == DeserializeInfo.OK)
                return result;
            else
                throw new OSSDeserializeException(deserialize);
        }


        /// <summary>
        /// Tries to deserializes the specified byte array.<br/>
        /// No exception is thrown if an error occurred. 
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="oSS">The result.</param>
        /// <returns>See <see cref="DeserializeInfo"/> for result reason.</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out OSS oSS)
        {
            oSS = null;
            if (byteArray == null || byteArray.Length < 1)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            if (byteArray[0] != (byte)OSSVersion.Version1_1)
            {
                return DeserializeInfo.InvalidDataStructureType;
            }

            if (byteArray.Length < 31)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            int nrOfDT              = byteArray[13];
            int nrBlacklist         = byteArray[14];
            int nrDoorRights        = byteArray[25];
            int nrOfDays            = (byteArray[24] & 0xF0) >> 4;
            int nrOfTimePeriods     = ((byteArray[24] & 0x0C) >> 2) + 1;
            int nrOfGMP             = (byteArray[24] & 0x03) + 1;
            bool customerExtension  = (byteArray[26] & 1) == 1;

            // Consider variable DTSchedule length
            int lengthInfo          = MaxNumberOfDTSchedules; // constant length
            int lengthData          = 16 + (3 * nrDoorRights) +
                                      (nrOfDays * nrOfTimePeriods * ((nrOfGMP * 4) + 1));
            int lengthEvent         = (nrOfDT > 0) ? 5 + (10 * nrOfDT) : 0;
            int lengthBlacklist     = (nrBlacklist > 0) ? 1 + (16 * nrBlacklist) : 0;
            int lengthCustExtension = 0;
            if (byteArray[0] == (byte)OSSVersion.Version1_1 && byteArray[1] >= 1 && customerExtension)
            {
                int custExtensionOffset = lengthInfo + lengthData + lengthEvent + lengthBlacklist;
                if (byteArray.Length < custExtensionOffset + 2)
                {
                    return DeserializeInfo.InvalidDataStructure;
                }
                lengthCustExtension = (byteArray[custExtensionOffset] * 256) +
                                      (byteArray[custExtensionOffset + 1]);
            }
            int dataLength          = lengthInfo + lengthData + lengthEvent + lengthBlacklist + lengthCustExtension;

            if (byteArray.Length < dataLength)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            oSS = new OSS(byteArray[0]);

            // Install Specific Settings
            byte[] tempArray = new byte[lengthInfo];
            Array.Copy(byteArray, tempArray, lengthInfo);
            DeserializeInfo deserializeInfo = OSSInfo.TryDeserialize(tempArray, ref oSS);
            if (deserializeInfo != DeserializeInfo.OK)
            {
                return deserializeInfo;
            }

            // OSS data
            int startIndex = lengthInfo;
            tempArray = new byte[lengthData];
            Array.Copy(byteArray, startIndex, tempArray, 0, lengthData);
            deserializeInfo = OSSData.TryDeserialize(tempArray, ref oSS);
            if (deserializeInfo != DeserializeInfo.OK)
            {
                return deserializeInfo;
            }


            // OSS event
            tempArray = new byte[lengthEvent];
            Array.Copy(byteArray, lengthInfo + lengthData, tempArray, 0, lengthEvent);
            deserializeInfo = OSSEvent.TryDeserialize(tempArray, ref oSS);
            if (deserializeInfo != DeserializeInfo.OK && lengthEvent > 0)
            {
                return deserializeInfo;
            }


            // OSS blacklist
            startIndex = lengthInfo + lengthData + lengthEvent;
            tempArray = new byte[lengthBlacklist];
            Array.Copy(byteArray, startIndex, tempArray, 0, lengthBlacklist);
            deserializeInfo = OSSBlacklist.TryDeserialize(tempArray, ref oSS);
            if (deserializeInfo != DeserializeInfo.OK && lengthBlacklist > 0)
            {
                return deserializeInfo;
            }

            // OSS customer extensions 
            if (customerExtension)
            {
                startIndex = lengthInfo + lengthData + lengthEvent + lengthBlacklist;
                tempArray = new byte[lengthCustExtension];
                Array.Copy(byteArray,  startIndex,  tempArray,  0,  lengthCustExtension);
                deserializeInfo = OSSCustExt.TryDeserialize(tempArray, ref oSS);
                if (deserializeInfo != DeserializeInfo.OK && lengthCustExtension > 0)
                {
                    return deserializeInfo;
                }
            }

            return DeserializeInfo.OK;
        }


        /// <summary>
        /// Gets the info text.
        /// </summary>
        /// <returns>String with ExtendedOSS.</returns>
        public string GetInfoText()
        {
            StringBuilder results = new StringBuilder();

            this.oSSInfo.GetInfoText(results);
            this.oSSData.GetInfoText(results);
            this.oSSEvent.GetInfoText(results);
            this.oSSBlacklist.GetInfoText(results);
            if (oSSInfo.VersionMinor > 0 && oSSData.IsCustomerExtensionEnabled)
                this.oSSCustExt.GetInfoText(results);

            return results.ToString();
        }


        /// <summary>
        /// Tries to gets the date and time from an array.
        /// </summary>
        /// <param name="array">An byte array with 6 byte values.</param>
        /// <param name="datetime">OUT parameter: The date and time for array (if valid).</param>
        /// <returns>
        ///   <c>true</c> if array is a valid OSS formatted date time; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        /// The year is in BCD format.
        /// 
        /// <c>(00) (01) (02) (03) (04) (05)</c><br />
        ///  Year High  Year Low  Month  Day  Hours  Minutes
        /// 
        /// </remarks>
        public static bool GetDateTime(byte[] array, out CardLinkDateTime datetime)
        {
            if (array.Length != 6)
            {
                datetime = new CardLinkDateTime();
                return false;
            }

            try
            {
                // FindDate
                int year = int.Parse(array[0].ToString("X")) * 100 + int.Parse(array[1].ToString("X"));
                int month = int.Parse(array[2].ToString("X"));
                int day = int.Parse(array[3].ToString("X"));
                int hours = int.Parse(array[4].ToString("X"));
                int minutes = int.Parse(array[5].ToString("X"));

                datetime = new CardLinkDateTime(year, month, day, hours, minutes, 0);
                return true;
            }
            catch
            {
                datetime = new CardLinkDateTime(new DateTime(2000, 1, 1));
                return false;
            }

        }


        /// <summary>
        /// Gets the bit string with the length of the number. 
        /// The number is filled up with leading bits.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <param name="length">The length.</param>
        /// <returns>The number as a bit string.</returns>
        internal static string GetBitString(int number, int length)
        {
            StringBuilder bitString = new StringBuilder(Convert.ToString(number, 2), length);

            while (bitString.Length < length)
            {
                bitString.Insert(0, "0");
            }

            return bitString.ToString();
        }


        /// <summary>
        /// Check the input value against the single rights that already exist.
        /// </summary>
        /// <param name="value">Value to compare.</param>
        /// <returns>True of true if value already exists in single rights. Otherwise false</returns>
        private bool Duplicates(DoorRight value)
        {
            foreach (object obj in this.oSSData.DoorRights)
            {
                DoorRight tmp = (DoorRight) obj;
                if (tmp.GroupOrDoorNumber == value.GroupOrDoorNumber)
                    return true;
            }
            return false;

        }


        /// <summary>
        /// Check the input value against the reservation rights that already exist.
        /// </summary>
        /// <param name="value">Value to compare.</param>
        /// <returns>True of true if value already exists in single rights. Otherwise false</returns>
        private bool Duplicates(DTSchedule value)
        {
            foreach (object obj in this.oSSData.DTSchedules)
            {
                DTSchedule dtSchedule = (DTSchedule)obj;
                return true;
            }
            return false;

        }


        /// <summary>
        /// Check the input value against the event rights that already exist.
        /// </summary>
        /// <param name="value">Value to compare.</param>
        /// <returns>True of true if value already exists in single rights. Otherwise false</returns>
        private bool Duplicates(EventSelection value)
        {
            foreach (object obj in this.oSSEvent.EventSelection)
            {
                EventSelection tmp = (EventSelection)obj;
                if (tmp.DoorID == value.DoorID)
                    return true;
            }
            return false;

        }


        /// <summary>
        /// Check the input value against the blacklist rights that already exist.
        /// </summary>
        /// <param name="value">Value to compare.</param>
        /// <returns>True of true if value already exists in single rights. Otherwise false</returns>
        private bool Duplicates(BlacklistEntry value)
        {
            foreach (object obj in this.oSSBlacklist.Blacklist)
            {
                BlacklistEntry tmp = (BlacklistEntry)obj;
                if (tmp.CardID == value.CardID)
                    return true;
            }
            return false;

        }


        /// <summary>
        /// Determines whether the door number or group ID is accepted for this major version instance.
        /// </summary>
        /// <param name="right">Right form where the door number shall be validated.</param>
        /// <returns>
        ///   <c>true</c> if the door number is accepted otherwise, <c>false</c>.
        /// </returns>
        private bool IsDoorNumberAccepted(DTO.MediaApplications.Data.OSS.BaseRight right)
        {
            bool isAccepted = false;

            if (this.oSSInfo.VersionMajor == (byte)OSSVersion.Version1_1)
            {
                if (right.GroupOrDoorNumber > OSS.MaxDoorNumber)
                {
                    isAccepted = false;
                }
                else
                {
                    isAccepted = true;
                }
            }

            return isAccepted;
        }
    }
}
