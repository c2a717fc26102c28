using System;
using System.Collections.Generic;
using System.Text;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions;
using Symelor.Garlenor.DTO.Utility;


namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// The OSS Event package holds information about all the day events such as openings<br/>
    /// Cardholders continous successful attempts to operate the door unlock device.<br/>
    /// Events: door opened, day started, failed access,additional information - max 20 events are stored per medium.
    /// </summary>
    [Serializable]
    public class OSSEvent
    {
        #region Variables

        private EventCollection _EventSelectionInternal;

        #endregion
        #region Properties
        /// <summary>
        /// Configuration (filter) for each event type in detail<br/>
        /// EventConfig Byte 1 significance in detail:<br/>
        /// Bit 0-3: Event Area 0 "Door open"<br/>
        /// Bit 0: Write Event to memory<br/>
        /// Bit 1: Generate Indication Message 1 (Door open)<br/>
        /// Bit 2: Generate Indication Message 2 (additional information)<br/>
        /// Bit 3: Event will be cleared permanently(after event generation)<br/> 
        /// Bit 4-7: Event Area 1 "Unsuccessful access"<br/>
        /// Bit 4: Write Event to memory<br/>
        /// Bit 5: Generate Indication Message 1 (Door open)<br/>
        /// Bit 6: Generate Indication Message 2 (additional information)<br/>
        /// Bit 7: Event will be cleared permanently(after event generation)<br/>
        /// Byte 2 significance in detail:<br/>
        /// Bit 0-3: Event Area 2 "Door in day start"<br/>
        /// Bit 0: Write Event to memory<br/>
        /// Bit 1: Generate Indication Message 1 (Door open)<br/>
        /// Bit 2: Generate Indication Message 2 (additional information)<br/>
        /// Bit 3: Event will be cleared permanently(after event generation)<br/>
        /// Bit 4-7: Event Area 3 "Additional informations"<br/>
        /// Bit 4: Write Event to memory<br/>
        /// Bit 5: Generate Indication Message 1 (Door open)<br/>
        /// Bit 6: Generate Indication Message 2 (additional information)<br/>
        /// Bit 7: Event will be cleared permanently(after event generation)
        /// </summary>
        public uint EventConfig { get; set; }

        /// <summary>
        /// Number of the last event logged (0-20)
        /// </summary>
        public int EventCount { get; set; }

        /// <summary>
        /// Collection of events read from medium<br/>
        /// The events are sorted by date and time<br/>
        /// Bit 0 Door number<br/>
        /// Bit 1 Event date and time 7-bit year, 4-bit month, 5-bit day, 5-bit hour, 6-bit minute<br/>
        /// Bit 9 Event ID<br/>
        /// 3 Event envorced Door open<br/>
        /// 4 unsuccessful access attempt<br/>
        /// 5 day started by 1-byte key<br/>
        /// 6 day started by 2-byte key<br/>
        /// 7 Day started by pass<br/>
        /// 8 day mode end<br/>
        /// 17 wrong pass action
        /// </summary>
        public EventCollection EventSelection
        {
            get { return _EventSelectionInternal; }
        }

        /// <summary>
        /// Byte array of data block <br/>Only used and retrieved for read and write operations, not set by user.
        /// </summary>
        public byte[] ReadByteArray { get; set; } = null;
        #endregion
        #region Konstruktor
        public OSSEvent()
        {
            EventCount = 0;
            EventConfig = 0;
            _EventSelectionInternal = new EventCollection();
        }

        #endregion
        #region Methoden
        /// <summary>
        /// Layout is 4 config bytes, 1 count byte, then 10 bytes per event slot. With 20 slots that
        /// is 205 bytes, and zero slots give an empty array.
        /// </summary>
        public byte[] Serialize(int maxEventNumber)
        {
            if (maxEventNumber == 0)
                return new byte[0];

            byte[] byteArray = new byte[5 + maxEventNumber * 10];

            //EventConfig
            //EventConfig[Byte0..3] 
            byte[] configArray = BitConverter.GetBytes(EventConfig);
            // EventConfig is stored big-endian, so it is reversed on little-endian hosts.
            if (BitConverter.IsLittleEndian) Array.Reverse(configArray);
            Array.Copy(configArray, 0, byteArray, 0, 4);
            //EventCount [Byte4]
            byteArray[4] = (byte)EventCount;

            byte[] subarrayEvents = EventSelection.Serialize(maxEventNumber);
            Array.Copy(subarrayEvents, 0, byteArray, 5, subarrayEvents.Length);

            return byteArray;
        }
        /// <summary>
        /// maxEvents comes from the info block because the event block does not store its own slot
        /// count.
        /// </summary>
        public static OSSEvent Deserialize( byte[] byteArray, int maxEvents)
        {
            var oSS = new OSS();
            oSS.oSSInfo = new OSSInfo();
            oSS.oSSInfo.MaxEventNumber = maxEvents;
            DeserializeInfo result = TryDeserialize(byteArray, ref oSS);
            if (result == DeserializeInfo.OK)
                return oSS.oSSEvent;
            else
                throw new OSSDeserializeException(result);
        }
        /// <summary>
        /// Expects oSS.oSSInfo to be set, since it is read without a null check. With a
        /// MaxEventNumber of 0 or less, oSSEvent is set to null and the status is still OK.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, ref OSS oSS)
        {
            oSS.oSSEvent = new OSSEvent();
            if ((byteArray == null) || (byteArray.Length < 1))
                return DeserializeInfo.InvalidDataStructure;

            if (oSS.oSSInfo.MaxEventNumber > 0)
            {
                EventCollection eventCollection = new EventCollection();
                byte[] subarray = new byte[10 * oSS.oSSInfo.MaxEventNumber];

                // The buffer must cover the whole slot area, even when fewer events are logged.
                if (byteArray.Length < 5 + subarray.Length)
                    return DeserializeInfo.InvalidDataStructure;

                //EventConfig
                byte[] configArray = new byte[4];
                Array.Copy(byteArray, 0, configArray, 0, 4);
                if (BitConverter.IsLittleEndian) Array.Reverse(configArray);
                oSS.oSSEvent.EventConfig = BitConverter.ToUInt32(configArray, 0);

                oSS.oSSEvent.EventCount = byteArray[4];

                Array.Copy(byteArray, 5, subarray, 0, subarray.Length);
                // The result of the collection parse is ignored.
                EventCollection.TryDeserialize(subarray, out eventCollection);
                oSS.oSSEvent._EventSelectionInternal = eventCollection;

                return DeserializeInfo.OK;
            }
            else
            {
                oSS.oSSEvent = null;
                return DeserializeInfo.OK;
            }
        }
        /// <summary>
        /// The configuration line is printed only when at least one event exists.
        /// </summary>
        public void GetInfoText(StringBuilder text)
        {
            List<object> rights= new List<object>();
            InfoBuilder.AddInfoEmptyLine(text);

            InfoBuilder.AddInfoLine(text, $"*** Events ***");
            InfoBuilder.AddInfoLine(text, $"--------------");
            rights = new List<object>();
            foreach (object item in this.EventSelection)
                rights.Add(item);
            if(rights.Count > 0)
                InfoBuilder.AddInfoLine(text, $"Event Configuration: " + this.EventConfig.ToString("X8"));

            AddEvents(text, rights);
        }
        private void AddEvents(StringBuilder text, List<object> rights)
        {
            int i = 0;

            InfoBuilder.AddInfoLine(text, $"Number of Events : " + rights.Count);
            foreach (object l_right in rights)
            {
                if (i % 20 == 0)
                    InfoBuilder.AddInfoLine(text, $"  Door number | event time          | event ID | info");

                InfoBuilder.AddInfoLine(text, $"  " + l_right);
                i++;
            }
        }

        #endregion

    }
}
