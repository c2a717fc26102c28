namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Symelor.Garlenor.DTO.Enumerations;
    using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.Exceptions;
    using Symelor.Garlenor.DTO.Timing;
    using Symelor.Garlenor.DTO.Utility;

    /// <summary>
    /// Stores the CardLink access data.
    /// </summary>
    [Serializable]
    public class CardLinkAccess : CardLinkBaseAccessAndTemporaryMaster
    {
        #region Constants

        /// <summary>
        /// Gets the custom maximum group number.
        /// </summary>
        public const int MaxGroupNumber = 511;

        /// <summary>
        /// Gets the custom maximum door number.
        /// </summary>
        public const int MaxDoorNumber = 65535;

        /// <summary>
        /// Gets the custom maximum door number for the version 1.0.
        /// </summary>
        public const int MaxDoorNumberV1 = 16838;

        /// <summary>
        /// Gets the custom maximum time profile number.
        /// </summary>
        public const int MaxTimeProfileNumber = 15;

        /// <summary>
        /// Gets the custom maximum number of single rights allowed per CardLink data structure.
        /// </summary>
        public const int MaxNumberOfSingleRights = 255;

        /// <summary>
        /// Gets the maximum number of reservation rights allowed per CardLink data structure.
        /// </summary>
        public const int MaxNumberOfReservationRights = 100;

        #endregion

        /// <summary>
        /// Indicates if this media can be traced back.
        /// </summary>
        private bool _IsMediaTraceBackEnabled;

        /// <summary>
        /// Stores the door status. This property will only be filled with data if this CardLink instance was read from 
        /// a DESFire card. CardLink structure 1.0 is only supported on DESFire media cards.
        /// </summary>
        private DoorStatus _DoorStatus;

        /// <summary>
        /// Holds the collection of group rights.
        /// </summary>
        private GroupRightCollection _GroupRightsInternal;

        /// <summary>
        /// Holds the collection of single rights.
        /// </summary>
        private SingleRightCollection _SingleRightsInternal;

        /// <summary>
        /// Holds the collection of reservation rights.
        /// </summary>
        private ReservationRightCollection _ReservationRightsInternal;

        /// <summary>
        /// Gets the collection of group rights.
        /// </summary>
        private GroupRightCollection GroupRightsInternal
        {
            get
            {
                return _GroupRightsInternal;
            }
        }

        /// <summary>
        /// Gets the collection of single rights.
        /// </summary>
        private SingleRightCollection SingleRightsInternal
        {
            get
            {
                return _SingleRightsInternal;
            }
        }

        /// <summary>
        /// Gets the collection of reservation rights.
        /// </summary>
        private ReservationRightCollection ReservationRightsInternal
        {
            get
            {
                return _ReservationRightsInternal;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this media can be traced back.
        /// </summary>
        public bool IsMediaTraceBackEnabled
        {
            get
            {
                return _IsMediaTraceBackEnabled;
            }

            set
            {
                // Trace back shares the top bit of the validation type byte, and V1.0 does not
                // allow it there.
                if (value == true && this.DataStructure == DataStructureType.CardLinkElolegicV1)
                {
                    throw new ArgumentOutOfRangeException("value", "Not supported on V1.0!");
                }

                _IsMediaTraceBackEnabled = value;
            }
        }

        /// <summary>
        /// Gets the door status. This property will only be filled with data if this CardLink instance was read from 
        /// a DESFire card. CardLink structure 1.0 is only supported on DESFire media cards.
        /// </summary>
        public DoorStatus DoorStatus
        {
            get
            {
                return _DoorStatus;
            }

            internal set
            {
                // Only V1.0 reserves the two trailing bytes that hold a door status.
                if (this.DataStructure != DataStructureType.CardLinkElolegicV1)
                {
                    throw new ArgumentOutOfRangeException("Value", "The door status is only on CardLink V1.0 supported!");
                }

                _DoorStatus = value;
            }
        }

        /// <summary>
        /// Gets the group rights collection.
        /// </summary>
        public GroupRightCollection GroupRights
        {
            get
            {
                // The public getters sort in place before returning, so serialization and info
                // text always see rights in ascending order; the internal getters leave the
                // insertion order untouched.
                _GroupRightsInternal.Sort();
                return _GroupRightsInternal;
            }
        }

        /// <summary>
        /// Gets the single rights collection.
        /// </summary>
        public SingleRightCollection SingleRights
        {
            get
            {
                _SingleRightsInternal.Sort();
                return _SingleRightsInternal;
            }
        }

        /// <summary>
        /// Gets the reservation rights collection.
        /// </summary>
        public ReservationRightCollection ReservationRights
        {
            get
            {
                _ReservationRightsInternal.Sort();
                return _ReservationRightsInternal;
            }
        }

        /// <summary>
        /// Initializes a new instance of the CardLinkAccess class.
        /// </summary>
        public CardLinkAccess()
            : this(DataStructureType.CardLinkMifareV1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CardLinkAccess class.
        /// </summary>
        /// <param name="dataStructureType">The data structure type.</param>
        public CardLinkAccess(DataStructureType dataStructureType)
        {
            // Only the two access structure types are accepted; service types belong to
            // CardLinkService.
            if ((dataStructureType != DataStructureType.CardLinkElolegicV1) && (dataStructureType != DataStructureType.CardLinkMifareV1))
            {
                throw new ArgumentOutOfRangeException("dataStructureType", string.Empty);
            }

            this.DataStructure = dataStructureType;
            this.AdministrationDomain = 0;
            _IsMediaTraceBackEnabled = false;
            _GroupRightsInternal = new GroupRightCollection();
            _SingleRightsInternal = new SingleRightCollection();
            _ReservationRightsInternal = new ReservationRightCollection();
        }

        /// <summary>
        /// Calculates the size of the serialized data structure.
        /// </summary>
        /// <param name="numberOfGroupRights">The number of planned groups rights.</param>
        /// <param name="numberOfSingleRights">The number of planned single rights.</param>
        /// <param name="numberOfReservationRights">The number of planned reservation rights.</param>
        /// <returns>The size of the serialized data structure in bytes.</returns>
        public static int CalculateSize(int numberOfGroupRights, int numberOfSingleRights, int numberOfReservationRights)
        {
            // The fixed header is ten bytes. Example: 12 group rights need 2 bitmap bytes plus 1
            // CRC byte, so 12 groups, 2 single and 1 reservation right give 10 + 3 + 6 + 10 = 29
            // bytes. This estimate omits the two door status bytes that V1.0 serialization
            // appends.
            int size = 10;

            if (numberOfGroupRights > 0)
            {
                int groupRightsSize = numberOfGroupRights / 8;

                if ((numberOfGroupRights % 8) > 0)
                {
                    groupRightsSize++;
                }

                // A partly filled last byte still counts as a whole byte, so 9 groups need 2
                // bytes.
                size = size + groupRightsSize + 1; // +1 for crc byte
            }

            size = size + (3 * numberOfSingleRights);
            size = size + (10 * numberOfReservationRights);

            return size;
        }

        /// <summary>
        /// Adds a single right to the collection.
        /// </summary>
        /// <param name="singleRight">The single right to add.</param>
        public void AddSingleRight(SingleRight singleRight)
        {
            if (singleRight == null)
            {
                throw new ArgumentNullException("singleRight");
            }

            if (!this.IsDoorNumberAccepted(singleRight))
            {
                // The limit checked is 16383 and applies only to V1.0; other structures accept any
                // door number.
                throw new ArgumentOutOfRangeException("singleRight", "The biggest supported door number is 16'383!");
            }

            // Single rights are compared only by GroupOrDoorNumber, so two rights with the same
            // number but different time profiles are rejected too.
            if (this.Duplicates(singleRight))
            {
                throw new DuplicateException("The single right collection already contains a single right with the same group number and time profile number!");
            }

            // The count is stored in a single header byte, so more than 255 could not be written.
            if (this.SingleRightsInternal.Count >= MaxNumberOfSingleRights)
            {
                throw new SizeExceededException("The maximum number of 255 single rights has exceeded!");
            }

            this.SingleRightsInternal.Add(singleRight);
        }

        /// <summary>
        /// Adds a group right to the collection.
        /// </summary>
        /// <param name="groupRight">The group right to add.</param>
        public void AddGroupRight(GroupRight groupRight)
        {
            if (groupRight == null)
            {
                throw new ArgumentNullException("groupRight");
            }

            // Duplicates are rejected because the serialized bitmap keeps one bit per group and
            // would merge them silently.
            if (this.Duplicates(groupRight))
            {
                throw new DuplicateException("The group right collection already contains a group right with the same group number!");
            }

            this.GroupRightsInternal.Add(groupRight);
        }

        /// <summary>
        /// Adds a reservation right to the collection.
        /// </summary>
        /// <param name="reservationRight">The reservation right to add.</param>
        public void AddReservationRight(ReservationRight reservationRight)
        {
            if (reservationRight == null)
            {
                throw new ArgumentNullException("reservationRight");
            }

            if (!this.IsDoorNumberAccepted(reservationRight))
            {
                throw new ArgumentOutOfRangeException("reservationRight", "The biggest supported door number is 16'383!");
            }

            // Reservation rights are not checked for duplicates, only for the count limit.
            if (this.ReservationRightsInternal.Count >= MaxNumberOfReservationRights)
            {
                throw new SizeExceededException("The maximum number of 100 reservation rights has exceeded!");
            }

            this.ReservationRightsInternal.Add(reservationRight);
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>
        /// The serialized representation as a byte array.
        /// </returns>
        public override byte[] Serialize()
        {
            return this.Serialize(0);
        }

        /// <summary>
        /// Serializes this instance by filling consecutive bytes with 0 at the end. 
        /// This can be useful when reading CardLinks from fixed addresses.
        /// </summary>
        /// <param name="length">The length of the produced serialized representation.</param>
        /// <returns>
        /// The serialized representation as a byte array.
        /// </returns>
        public override byte[] Serialize(int length)
        {
            byte[] rawGroupRights = this.GroupRights.Serialize();
            byte[] rawSingleRights = this.SingleRights.Serialize();
            byte[] rawReservationRights = this.ReservationRights.Serialize();
            int groupRightsLength = rawGroupRights.Length;
            int singleRightsLength = rawSingleRights.Length;
            int reservationRightsLength = rawReservationRights.Length;

            // if there are no group rights serialized a crc and one empty group right structure needs to be added.
            if (groupRightsLength == 0 && DataStructure == DataStructureType.CardLinkElolegicV1)
            {
                groupRightsLength = 1;
                rawGroupRights = new byte[1];
            }

            int total = 10 + groupRightsLength + singleRightsLength + reservationRightsLength;

            if (DataStructure == DataStructureType.CardLinkElolegicV1)
            {
                // V1.0 reserves two trailing bytes for the door status, which land at the very end
                // even when length pads the array.
                total += 2;
            }

            // A requested length smaller than the content is ignored; the array is never
            // truncated.
            if (length > total)
            {
                total = length;
            }

            byte[] returnValue = new byte[total];
            string validationStampBits = this.GetValidationStampAsBitString();
            returnValue[0] = (byte)this.DataStructure;
            returnValue[1] = this.AdministrationDomain;
            returnValue[2] = (byte)this.ValidationType;

            if (this.IsMediaTraceBackEnabled)
            {
                returnValue[2] |= 0x80;
            }

            // The validation stamp bit string is written low byte first, so bits 16 to 23 go into
            // byte 3.
            returnValue[3] = Convert.ToByte(validationStampBits.Substring(16, 8), 2);
            returnValue[4] = Convert.ToByte(validationStampBits.Substring(8, 8), 2);
            returnValue[5] = Convert.ToByte(validationStampBits.Substring(0, 8), 2);

            if (rawGroupRights.Length == 0)
            {
                returnValue[6] = 0; // CL V2 group rights stored in blocks 0-63: 0 ~ 0 bytes, 64 ~ 1 byte, ...
            }
            else
            {
                // Byte 6 holds the bitmap length including CRC minus one. Example: CRC plus 5
                // bitmap bytes gives 6 bytes, stored as 5; TryDeserialize adds the one back.
                returnValue[6] = (byte)(rawGroupRights.Length - 1); // +1 for CRC byte, -1 because CL V1 stores group rights in 64 bytes
            }

            // Byte 9 is always written as zero and is not read back.
            returnValue[7] = (byte)this.SingleRightsInternal.Count;
            returnValue[8] = (byte)this.ReservationRights.Count;
            returnValue[9] = 0;

            int startIndex = 10;
            int exclusiveEnd = startIndex + groupRightsLength;

            if (groupRightsLength > 0)
            {
                Array.Copy(rawGroupRights, 0, returnValue, startIndex, rawGroupRights.Length);
            }

            startIndex = exclusiveEnd;
            exclusiveEnd = startIndex + singleRightsLength;

            if (singleRightsLength > 0)
            {
                Array.Copy(rawSingleRights, 0, returnValue, startIndex, rawSingleRights.Length);
            }

            startIndex = exclusiveEnd;
            exclusiveEnd = startIndex + reservationRightsLength;

            if (reservationRightsLength > 0)
            {
                Array.Copy(rawReservationRights, 0, returnValue, startIndex, rawReservationRights.Length);
            }

            if (this.DataStructure == DataStructureType.CardLinkElolegicV1 && this.DoorStatus != null)
            {
                // The door status goes to the last two bytes of the array, after any zero padding,
                // matching where TryDeserialize reads it.
                int index = returnValue.Length - 2;
                byte[] data = this.DoorStatus.Serialize();
                returnValue[index] = data[0];
                returnValue[index + 1] = data[1];
            }

            return returnValue;
        }

        /// <summary>
        /// Deserializes the specified byte array.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <returns>A CardLinkAccess data structure.</returns>
        public static CardLinkAccess Deserialize(byte[] byteArray)
        {
            CardLinkAccess result = null;
            DeserializeInfo deserializeInfo = TryDeserialize(byteArray, out result);

            if (deserializeInfo == DeserializeInfo.OK)
            {
                return result;
            }

            throw new CardLinkDeserializeException(deserializeInfo);
        }

        /// <summary>
        /// Tries to deserialize the specified byte array.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The deserialize info.
        /// </returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out CardLinkAccess result)
        {
            result = null;

            if (byteArray == null || byteArray.Length < 10)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            // Only the two access structure types are accepted in byte 0.
            if (byteArray[0] != ((byte)DataStructureType.CardLinkElolegicV1) && byteArray[0] != ((byte)DataStructureType.CardLinkMifareV1))
            {
                return DeserializeInfo.InvalidDataStructureType;
            }

            DeserializeInfo deserializeInfo;
            // Stored value 0 means no group rights; any other value n means n + 1 bytes including
            // the CRC.
            int groupRightsSize = byteArray[6] == 0 ? 0 : byteArray[6] + 1; // CL V2 group rights stored in blocks 0-63 (decimal value + 1)
            int singleRightsCount = byteArray[7];
            int reservationRightsCount = byteArray[8];
            int requiredLength = 10 + groupRightsSize + (singleRightsCount * 3) + (reservationRightsCount * 10);

            // The CardLink V1 structure inserts 2 extra bytes (reserved for door status) before the end.
            if (byteArray[0] == ((byte)DataStructureType.CardLinkElolegicV1))
            {
                requiredLength += 2;
            }

            // The length check covers every later copy, so the loops below never read past the
            // end.
            if (byteArray.Length < requiredLength)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            // invoke constructor
            CardLinkAccess returnValue = new CardLinkAccess((DataStructureType)byteArray[0]);
            returnValue.AdministrationDomain = byteArray[1];
            // Only the lowest three bits carry the validation type; bit 7 is the trace back flag.
            returnValue.ValidationType = (ValidationType)((byte)(byteArray[2] & 7)); // of the 3 right bits
            // This setter throws for V1.0 when the bit is set, so V1.0 data with bit 7 set is
            // reported as an invalid data structure before the setter is reached.
            if (byteArray[0] == (byte)DataStructureType.CardLinkElolegicV1 && (byteArray[2] & 0x80) != 0)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            returnValue.IsMediaTraceBackEnabled = (byteArray[2] & 0x80) != 0;
            CardLinkDateTime validationDate;
            
            if (!GetDateTime(byteArray[3], byteArray[4], byteArray[5], out validationDate))
            {
                return DeserializeInfo.DateTimeOutOfRange;
            }

            returnValue.ValidationStamp = validationDate;

            // deserializing group rights...
            GroupRightCollection groupRights;

            // For a single empty group right only a crc byte is on the media, that corresponds to a length of 2!
            if (groupRightsSize == 0 && byteArray[0] == (byte)DataStructureType.CardLinkElolegicV1)
            {
                // For V1.0 with no group rights, one placeholder byte sits before the single
                // rights and is skipped, not parsed.
                groupRightsSize = 1; // a crc, and a empty group rights structure
            }
            else if (groupRightsSize > 0)
            {
                byte[] groupRightsStructure = new byte[groupRightsSize];
                Array.Copy(byteArray, 10, groupRightsStructure, 0, groupRightsSize);
                deserializeInfo = GroupRightCollection.TryDeserialize(groupRightsStructure, out groupRights);

                if (deserializeInfo != DeserializeInfo.OK)
                {
                    return deserializeInfo;
                }
                
                returnValue._GroupRightsInternal = groupRights;
            }

            // deserializing single rights...
            int startIndex = 10 + groupRightsSize;
            int endIndex;
            SingleRight singleRight;

            for (int i = 0; i < singleRightsCount; i++)
            {
                var singleRightStructure = new byte[3]; // single rights always have a byte array size of three!
                Array.Copy(byteArray, startIndex, singleRightStructure, 0, 3);
                deserializeInfo = SingleRight.TryDeserialize(singleRightStructure, out singleRight);

                if (deserializeInfo != DeserializeInfo.OK)
                {
                    return deserializeInfo;
                }

                returnValue.SingleRightsInternal.Add(singleRight);
                startIndex += 3;
            } // next single right

            // deserializing reservation rights...
            endIndex = 10 + groupRightsSize + (singleRightsCount * 3);

            for (int i = 0; i < reservationRightsCount; i++)
            {
                byte[] reservationRightStructure = new byte[10]; // reservation rights always have a byte array size of ten!
                Array.Copy(byteArray, endIndex, reservationRightStructure, 0, 10);
                ReservationRight reservationRight;
                deserializeInfo = ReservationRight.TryDeserialize(reservationRightStructure, out reservationRight);

                if (deserializeInfo != DeserializeInfo.OK)
                {
                    return deserializeInfo;
                }

                returnValue.ReservationRightsInternal.Add(reservationRight);
                endIndex += 10;
            } // next reservation right

            // deserializing door status... only supported by V1, and only if there are 2 extra bytes at the end
            if (byteArray[0] == (byte)DataStructureType.CardLinkElolegicV1)
            {
                DoorStatus doorStatus;
                // The door status is read from the last two bytes of the whole array, so trailing
                // padding must not sit between it and the rights.
                deserializeInfo = DoorStatus.TryDeserialize(new byte[] { byteArray[byteArray.Length - 2], byteArray[byteArray.Length - 1] }, out doorStatus);

                if (deserializeInfo != DeserializeInfo.OK)
                {
                    return deserializeInfo;
                }

                returnValue.DoorStatus = doorStatus;
            }

            result = returnValue;
            return DeserializeInfo.OK;
        }

        /// <summary>
        /// Gets the info text.
        /// </summary>
        /// <returns>A infotext.</returns>
        public override string GetInfoText()
        {
            StringBuilder builder = new StringBuilder();
            InfoBuilder.AddInfoLine(builder, "*** Misc ***");
            InfoBuilder.AddInfoLine(builder, "------------");
            InfoBuilder.AddInfoLine(builder, "  Type                   : " + Convert.ToInt32(this.DataStructure));
            InfoBuilder.AddInfoLine(builder, "  Administration Domain  : " + this.AdministrationDomain);
            InfoBuilder.AddInfoLine(builder, "  Validation Type        : " + this.ValidationType);
            InfoBuilder.AddInfoLine(builder, "  Validation Date        : " + this.ValidationStamp);
            InfoBuilder.AddInfoLine(builder, "  Media TraceBack Enabled: " + this.IsMediaTraceBackEnabled);
            InfoBuilder.AddInfoEmptyLine(builder);

            InfoBuilder.AddInfoLine(builder, "*** Group Rights ***");
            InfoBuilder.AddInfoLine(builder, "--------------------");
            List<object> r = new List<object>();

            // The collections enumerate non-generic objects, so they are copied into lists for the
            // shared printer.
            foreach (object x in this.GroupRights)
            {
                r.Add(x);
            }

            this.AddInfoRights(builder, r);
            InfoBuilder.AddInfoEmptyLine(builder);

            InfoBuilder.AddInfoLine(builder, "*** Single Rights ***");
            InfoBuilder.AddInfoLine(builder, "---------------------");
            r = new List<object>();

            foreach (object x in this.SingleRights)
            {
                r.Add(x);
            }

            this.AddInfoRights(builder, r);
            InfoBuilder.AddInfoEmptyLine(builder);

            InfoBuilder.AddInfoLine(builder, "*** Reservation Rights ***");
            InfoBuilder.AddInfoLine(builder, "--------------------------");
            r = new List<object>();

            foreach (object x in this.ReservationRights)
            {
                r.Add(x);
            }

            this.AddInfoRights(builder, r);

            if (this.DataStructure == DataStructureType.CardLinkElolegicV1)
            {
                InfoBuilder.AddInfoEmptyLine(builder);
                InfoBuilder.AddInfoLine(builder, "*** Door Status ***");
                InfoBuilder.AddInfoLine(builder, "-------------------");

                if (this.DoorStatus == null)
                {
                    InfoBuilder.AddInfoLine(builder, "  [None]");
                }
                else
                {
                    InfoBuilder.AddInfoLine(builder, "  Door Number   : " + string.Format("{0:d5}", this.DoorStatus.DoorNumber));
                    InfoBuilder.AddInfoLine(builder, "  Battery Low   : " + this.DoorStatus.IsBatteryLow);
                    InfoBuilder.AddInfoLine(builder, "  TraceBack Full: " + this.DoorStatus.IsTraceBackFull);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Determines whether the specified single right duplicates with any already defined one.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the specified value duplicates; otherwise, <c>false</c>.</returns>
        private bool Duplicates(SingleRight value)
        {
            foreach (object right in this.SingleRightsInternal)
            {
                if (((SingleRight)right).GroupOrDoorNumber == value.GroupOrDoorNumber)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified reservation right duplicates with any already defined one.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the specified value duplicates; otherwise, <c>false</c>.</returns>
        private bool Duplicates(ReservationRight value)
        {
            foreach (object right in this.ReservationRightsInternal)
            {
                if (((ReservationRight)right).GroupOrDoorNumber == value.GroupOrDoorNumber)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified group right duplicates with any already defined one.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the specified value duplicates; otherwise, <c>false</c>.</returns>
        private bool Duplicates(GroupRight value)
        {
            foreach (object right in this.GroupRightsInternal)
            {
                if (((GroupRight)right).GroupNumber == value.GroupNumber)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a rights info text to the StringBuilder.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="rights">The rights.</param>
        private void AddInfoRights(StringBuilder text, List<object> rights)
        {
            InfoBuilder.AddInfoLine(text, "Number of Rights: " + rights.Count);

            foreach (object right in rights)
            {
                InfoBuilder.AddInfoLine(text, "  " + right);
            }
        }

        /// <summary>
        /// Determines whether the door number of the specified right is accepted or not.
        /// </summary>
        /// <param name="right">The right.</param>
        /// <returns><c>true</c> if door number is accepted; otherwise, <c>false</c>.</returns>
        private bool IsDoorNumberAccepted(BaseRight right)
        {
            // V1.0 limits door numbers to 16383; other structures are not limited here.
            if (this.DataStructure == DataStructureType.CardLinkElolegicV1 && right.GroupOrDoorNumber > 16383)
            {
                return false;
            }

            return true;
        }
    }
}
