using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// The OSS Data package holds information about validation timestamp, door rights and time schedules.<br/>
    /// If the validation timestamp is invalid (smaller than last validation timestamp known by lock) the package ist deleted.
    /// </summary>
    [Serializable]
    public class OSSData
    {
        #region Variables

        private CardLinkDateTime _ValidationStamp;
        private DoorRightCollection _DoorRightsInternal;
        private DTScheduleRightsCollection _DTScheduleRightsInternal;

        #endregion
        #region Properties
        /// <summary>
        /// <b>ValidationStamp</b> for critical tasks<br/>
        /// Only the Minutes will be adressed, the Seconds are omitted
        /// </summary>
        public CardLinkDateTime ValidationStamp
        {
            get { return _ValidationStamp; }
            set { _ValidationStamp = new CardLinkDateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0); }
        }

        /// <summary>
        /// public <b>SiteID</b>
        /// </summary>
        /// <value>A valid siteID</value>
        /// <returns>Actual value</returns>
        public int SiteID { get; set; }

        /// <summary>
        /// <b>DoorRights </b>List of DoorIDs with an assigned DayID, ToggleID and UnlockTime
        /// </summary>
        public DoorRightCollection DoorRights
        {
            get
            {
                _DoorRightsInternal.Sort();
                return _DoorRightsInternal;
            }
        }

        /// <summary>
        /// <b>DTSchedules </b>Time table with up to 4 day IDs (each a set of week days), each with up to 4 time periods (start-end) where opening is possible.
        /// </summary>
        public DTScheduleRightsCollection DTSchedules
        {
            get { return _DTScheduleRightsInternal; }
        }

        /// <summary>
        /// Display if Customer Extension is enabled.<br/>General Settings and Door Rights must be read without error.<br/>Additional Data rights can be assigned to the medium.
        /// </summary>
        public bool IsCustomerExtensionEnabled { get; set; }

        /// <summary>
        /// Byte array of data block <br/>Only used and retrieved for read and write operations, not set by user.
        /// </summary>
        public byte[] ReadByteArray { get; set; } = null;
        #endregion
        #region Konstruktor

        public OSSData()
        {
            _DoorRightsInternal = new DoorRightCollection();
            _DTScheduleRightsInternal = new DTScheduleRightsCollection();
            _ValidationStamp = CardLinkDateTime.Now;
        }

        #endregion
        #region Methoden
        /// <summary>
        /// Builds the block as a 16-byte header, then 3 bytes per door right, then every schedule
        /// at NrOfDays days of (NrOfTimePeriods * 4 + 1) bytes each. With 2 doors and 1 schedule of
        /// 4 days and 2 periods that is 16 + 6 + 36 = 58 bytes.
        /// </summary>
        public byte[] Serialize()
        {
            // The header holds the day and period counts in two bits each, so each must be 1 to 4.
            if (DTSchedules.NrOfDays < 1 || DTSchedules.NrOfDays > 4 || DTSchedules.NrOfTimePeriods < 1 || DTSchedules.NrOfTimePeriods > 4)
                throw new SizeExceededException("The number of days and of time periods must each be between 1 and 4!");

            byte[] byteArray;
            byteArray = new byte[16 + 3 * DoorRights.Count + DTSchedules.Count * DTSchedules.NrOfDays * (DTSchedules.NrOfTimePeriods * 4 + 1)];
            //YearHigh
            byteArray[0] = byte.Parse(Convert.ToString((ValidationStamp.Year / 100)), System.Globalization.NumberStyles.HexNumber);
            //YearLow, MonthHigh
            byteArray[1] = byte.Parse(Convert.ToString(ValidationStamp.Year - 2000), System.Globalization.NumberStyles.HexNumber);
            //MonthLow, DayHigh
            byteArray[2] = byte.Parse(Convert.ToString(ValidationStamp.Month), System.Globalization.NumberStyles.HexNumber);
            //DayLow, HourHigh
            byteArray[3] = byte.Parse(Convert.ToString(ValidationStamp.Day), System.Globalization.NumberStyles.HexNumber);
            //HourLow, MinuteHigh
            byteArray[4] = byte.Parse(Convert.ToString(ValidationStamp.Hour), System.Globalization.NumberStyles.HexNumber);
            //MinuteLow, SecondsHigh
            byteArray[5] = byte.Parse(Convert.ToString(ValidationStamp.Minute), System.Globalization.NumberStyles.HexNumber);

            //SiteID[Byte0, Byte1], EndByte
            byte[] siteIDByteArray = BitConverter.GetBytes(SiteID);
            // The site ID is stored high byte first and only its two low bytes are kept. A
            // little-endian BitConverter puts the low byte at index 0, so SiteID 0x1234 is written
            // as 0x12 then 0x34.
            byteArray[6] = siteIDByteArray[1];
            byteArray[7] = siteIDByteArray[0];
            byteArray[8] = 0;

            //NrOfDayIDs, NrOfDays, NrOfTimePeriods
            byteArray[9] = (byte)((DTSchedules.Count << 4) | ((DTSchedules.NrOfDays - 1) << 2) | (DTSchedules.NrOfTimePeriods - 1));
            //NrOfDoorIDs
            byteArray[10] = (byte)DoorRights.Count;

            //IsCustomerExtensionEnabled
            byteArray[11] = (byte)(IsCustomerExtensionEnabled ? 1 : 0);
            //EndByte
            byteArray[12] = 0;
            //EndByte
            byteArray[13] = 0;
            //PlusLength
            byteArray[14] = 0;
            //EndByte
            byteArray[15] = 0;

            //DoorRights and DayIDs
            byte[] doorRightsArray = DoorRights.Serialize();
            // The schedules must follow the door rights directly, because the reader finds them
            // from the door count in byte 10.
            byte[] dtSchedulesArray = DTSchedules.Serialize();
            Array.Copy(doorRightsArray, 0, byteArray, 16, doorRightsArray.Length);
            Array.Copy(dtSchedulesArray, 0, byteArray, 16 + doorRightsArray.Length, dtSchedulesArray.Length);

            return byteArray;
        }
        /// <summary>
        /// General settings
        /// </summary>
        public static OSSData Deserialize(byte[] byteArray)
        {
            // A throwaway OSS container receives the result. Any status other than OK is raised as
            // an OSSDeserializeException that carries the reason.
            var oSS = new OSS();
            DeserializeInfo result = TryDeserialize(byteArray, ref oSS);
            if (result == DeserializeInfo.OK)
                return oSS.oSSData;
            else
                throw new OSSDeserializeException(result);
        }
        /// <summary>
        /// Returns InvalidDataStructure when the array is null, shorter than the header, or shorter
        /// than the length derived from the header. oSSData stays null in those cases, but a bad
        /// date leaves a partly filled object behind.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, ref OSS oSS)
        {
            oSS.oSSData = null;
            if ((byteArray == null) || (byteArray.Length < 16))
                return DeserializeInfo.InvalidDataStructure;

            //Calculate Length
            int l_nrOfDoors = byteArray[10];
            int l_nrOfDayIDs = ((byteArray[9] & 0xF0) >> 4);
            int l_nrOfDays = ((byteArray[9] & 0x0C) >> 2) + 1;
            int l_nrOfTimePeriods = (byteArray[9] & 0x03) + 1;

            // This is the same length formula Serialize uses, so trailing bytes beyond it are
            // ignored.
            int c_length = 16 + 3 * l_nrOfDoors + l_nrOfDayIDs * (l_nrOfDays * (l_nrOfTimePeriods * 4 + 1));
            if (byteArray.Length < c_length)
                return DeserializeInfo.InvalidDataStructure;

            oSS.oSSData = new OSSData();

            oSS.oSSData.IsCustomerExtensionEnabled = (byteArray[11] & 0x01) == 0x01;

            byte[] byteArrayDateTime = new byte[6];
            Array.Copy(byteArray, 0, byteArrayDateTime, 0, 6);
            CardLinkDateTime cardLinkDateTime;
            if (Garlenor.DTO.MediaApplications.Data.OSS.OSS.GetDateTime(byteArrayDateTime, out cardLinkDateTime))
                oSS.oSSData.ValidationStamp = cardLinkDateTime;
            else
                return DeserializeInfo.DateTimeOutOfRange;

            // The site ID is read high byte first, mirroring Serialize.
            oSS.oSSData.SiteID = byteArray[6] * 256 + byteArray[7];

            //Additional rights
            int index = 16;

            //Door information
            if (l_nrOfDoors > 0)
            {
                DoorRightCollection doorRightCollection;
                byte[] subarrayDoors = new byte[l_nrOfDoors * 3];
                Array.Copy(byteArray, index, subarrayDoors, 0, l_nrOfDoors * 3);
                // The result of the door-rights parse is not checked, so the collection it outputs
                // is stored whatever status it reports.
                DoorRightCollection.TryDeserialize(subarrayDoors, out doorRightCollection);
                oSS.oSSData._DoorRightsInternal = doorRightCollection;
                index += subarrayDoors.Length;
            }

            //Time scheduling information
            if (l_nrOfDayIDs > 0)
            {
                // One 4-byte slot per time period plus one byte per day. The same buffer is
                // refilled for each schedule in turn.
                DTSchedule aDTSchedule = new DTSchedule();
                byte[] subarrayRights = new byte[l_nrOfDays * (l_nrOfTimePeriods * 4 + 1)];
                for (int i = 0; i < l_nrOfDayIDs; i++)
                {
                    Array.Copy(byteArray, index + i * subarrayRights.Length, subarrayRights, 0, subarrayRights.Length);
                    DTSchedule.TryDeserialize(subarrayRights, l_nrOfDays, l_nrOfTimePeriods, out aDTSchedule);
                    oSS.oSSData.DTSchedules.Add(aDTSchedule);
                }
                index += subarrayRights.Length * l_nrOfDayIDs;
                // The day and period counts are set only when at least one schedule exists,
                // otherwise the collection keeps its defaults.
                oSS.oSSData.DTSchedules.NrOfDays = l_nrOfDays;
                oSS.oSSData.DTSchedules.NrOfTimePeriods = l_nrOfTimePeriods;
            }

            return DeserializeInfo.OK;
        }
        /// <summary>
        /// Appends a readable report of the validity stamp, the site, the door rights and the
        /// schedules to the given text.
        /// </summary>
        public void GetInfoText(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, "  Validity               : " + ValidationStamp.ToString());
            InfoBuilder.AddInfoLine(text, "  Site ID                : " + SiteID);
            InfoBuilder.AddInfoEmptyLine(text);

            InfoBuilder.AddInfoLine(text, $"*** Door Info ***");
            InfoBuilder.AddInfoLine(text, $"-----------------");
            List<object> rights = new List<object>();
            foreach (object item in this.DoorRights)
                rights.Add(item);
            AddInfoRights(text, rights);

            InfoBuilder.AddInfoEmptyLine(text);

            InfoBuilder.AddInfoLine(text, $"*** DT Schedule ***");
            InfoBuilder.AddInfoLine(text, $"-------------------");
            rights = new List<object>();
            List<DTSchedule> l_schedule = new List<DTSchedule>();
            foreach (DTSchedule item in this.DTSchedules)
                l_schedule.Add(item);
            AddInfoSchedules(text, l_schedule);
        }
        private void AddInfoRights(StringBuilder text, List<object> rights)
        {
            int i = 0;

            InfoBuilder.AddInfoLine(text, $"Number of Rights: " + rights.Count);
            foreach (object l_right in rights)
            {
                // The column header is repeated every 20 rights to keep long lists readable.
                if (i % 20 == 0)
                    InfoBuilder.AddInfoLine(text, $"  Type  | Number | DTSchedule | Toggle | Unlock Time");

                InfoBuilder.AddInfoLine(text, $"  " + l_right);
                i++;
            }
        }
        private void AddInfoSchedules(StringBuilder text, List<DTSchedule> rights)
        {
            int i = 0;

            string l_daysAndPeriodTitelLine = "  Number | MTWTFSS";
            for (int z = 0; z < DTSchedules.NrOfTimePeriods; z++)
                l_daysAndPeriodTitelLine += " | From | To   ";

            InfoBuilder.AddInfoLine(text, $"Number of Time Schedules : " + rights.Count);
            if (rights.Count > 0)
            {
                InfoBuilder.AddInfoLine(text, $"Number of Day IDs        : " + DTSchedules.NrOfDays);
                InfoBuilder.AddInfoLine(text, $"Number of Time Periods   : " + DTSchedules.NrOfTimePeriods);
            }
            foreach (DTSchedule l_right in rights)
            {
                // The header is repeated every 5 schedules. The numbering starts at 1, and numbers
                // below 10 are padded by one space so the columns line up.
                if (i % 5 == 0)
                    InfoBuilder.AddInfoLine(text, $"{l_daysAndPeriodTitelLine}");
                i++;
                InfoBuilder.AddInfoLine(text, $"  {(i < 10 ? (i.ToString() + " ") : i.ToString())}{l_right.ToString(DTSchedules.NrOfDays, DTSchedules.NrOfTimePeriods)}");
            }
        }

        #endregion
    }
}
