using Symelor.Garlenor.DTO.Enumerations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// Handles a collection of EventSelections.
    /// </summary>
    /// <remarks>
    /// The class is also capable to serialize or deserialize a collection from or to a byte array. 
    /// </remarks>
    [Serializable]
    public class EventCollection : IEnumerable
    {
        /// <summary>
        /// Insertion order is kept until Sort is called, and that order is the order in which
        /// Serialize writes the records.
        /// </summary>
        private List<EventSelection> _EventSelectionList;
        /// <summary>
        /// Gets the List of EventSelections.
        /// </summary>
        private List<EventSelection> EventSelectionList
        {
            get { return _EventSelectionList; }
        }


        /// <summary>
        /// Gets the number of EventSelections.
        /// </summary>
        public int Count
        {
            get { return EventSelectionList.Count; }
        }


        /// <summary>
        /// Get the EventSelection at the specified index.
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>The EventSelection at the specified index.</returns>
        public EventSelection this[int index]
        {
            get
            {
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the
                // underlying List.
                return EventSelectionList[index];
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="EventCollection" /> class.
        /// </summary>
        public EventCollection()
        {
            _EventSelectionList = new List<EventSelection>();
        }


        /// <summary>
        /// Returns the Enumerator of the EventSelection List.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)EventSelectionList).GetEnumerator();
        }


        /// <summary>
        /// Adds the specified EventSelection item.
        /// </summary>
        /// <param name="item">EventSelection</param>
        public void Add(EventSelection item)
        {
            EventSelectionList.Add(item);
        }


        /// <summary>
        /// Sorts the EventCollection.
        /// </summary>
        internal void Sort()
        {
            // Orders by DoorID only. List.Sort is not stable, so events with the same DoorID may
            // change their relative order.
            EventSelectionList.Sort(new GroupRightComparer(ListSortDirection.Ascending));
        }


        /// <summary>
        /// Serializes the EventCollection.
        /// </summary>
        /// <param name="MaxEventNumber">Maximum number of events.</param>
        /// <returns>The serialized EventCollection.</returns>
        /// <exception cref="System.ApplicationException">At least one and not more than 255 events must be provided to serialize!</exception>
        public byte[] Serialize(int MaxEventNumber)
        {
            // If there are no Events or no space for events, return an empty byte Array.
            if (Count == 0 || MaxEventNumber == 0)
                return new byte[0];
            else
            {
                // This checks Count, not MaxEventNumber, so more than 255 stored events throws
                // even when MaxEventNumber would cut the output shorter. An empty collection
                // returned an empty array above and never reaches this check.
                if (Count > 255)
                    throw new ApplicationException("At least one and not more than 255 events must be provided to serialize!");

                // Reserve the space for the byte array.
                byte[] content = new byte[MaxEventNumber * 10];

                // iN counts the records written so far. Record iN occupies bytes 10*iN to 10*iN+9.
                int iN = 0;

                foreach (EventSelection eventSelection in this)
                {
                    // Each decimal date part is written as BCD by parsing its decimal text as hex.
                    // For example, year 2024 becomes 0x20, 0x24, month 9 becomes 0x09 and minute
                    // 45 becomes 0x45. Seconds are not stored.
                    content[0 + (10 * iN)] = byte.Parse(Convert.ToString(eventSelection.EventTime.Year / 100), System.Globalization.NumberStyles.HexNumber);  // Year
                    content[1 + (10 * iN)] = byte.Parse(Convert.ToString(eventSelection.EventTime.Year % 100), System.Globalization.NumberStyles.HexNumber);  // Year
                    content[2 + (10 * iN)] = byte.Parse(Convert.ToString(eventSelection.EventTime.Month), System.Globalization.NumberStyles.HexNumber);  // Month
                    content[3 + (10 * iN)] = byte.Parse(Convert.ToString(eventSelection.EventTime.Day), System.Globalization.NumberStyles.HexNumber);  // Day
                    content[4 + (10 * iN)] = byte.Parse(Convert.ToString(eventSelection.EventTime.Hour), System.Globalization.NumberStyles.HexNumber);  // Hour
                    content[5 + (10 * iN)] = byte.Parse(Convert.ToString(eventSelection.EventTime.Minute), System.Globalization.NumberStyles.HexNumber);  // Min
                    // DoorID is written big-endian and only its low 16 bits are kept, so 0x1234
                    // becomes 0x12, 0x34.
                    content[6 + (10 * iN)] = (byte)(eventSelection.DoorID >> 8);                 // Door ID High
                    content[7 + (10 * iN)] = (byte)eventSelection.DoorID;                 // Door ID Low
                    // EventID and EventInfo keep only their low byte.
                    content[8 + (10 * iN)] = (byte)eventSelection.EventID;                // Event ID
                    content[9 + (10 * iN)] = (byte)eventSelection.EventInfo;              // Event Info

                    // Limit the events to the maximum events allowed.
                    if (++iN == MaxEventNumber)
                        break;
                }

                // The result is always MaxEventNumber * 10 bytes. Slots beyond Count stay
                // zero-filled.
                return content;
            }
        }


        /// <summary>
        /// Tries to deserializes the specified byte array.<br/>
        /// No exception is thrown if an error occurred. 
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="result">The result.</param>
        /// <returns>See <see cref="DeserializeInfo"/> for result reason.</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out EventCollection result)
        {
            // Null or empty input is not an error here and yields an empty collection.
            if (byteArray == null || byteArray.Length == 0)
            {
                result = new EventCollection();
                return DeserializeInfo.OK;
            }

            // Every record is exactly 10 bytes, so one partial record rejects the whole array.
            if (byteArray.Length % 10 != 0)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }
            else
            {
                result = new EventCollection();
                EventSelection eventSelection;
                // This buffer is reused for every record and fully overwritten by each copy.
                byte[] tmpBytes = new byte[6];

                for (int N = 0; N < byteArray.Length / 10; N++)
                {
                    eventSelection = new EventSelection();
                    // The first 6 bytes of each record are the date and time fields that Serialize
                    // writes.
                    Array.Copy(byteArray, N * 10, tmpBytes, 0, 6);

                    Timing.CardLinkDateTime datetime;
                    // On this failure, result keeps the records added before this one and is not
                    // null.
                    if (OSS.GetDateTime(tmpBytes, out datetime) == false)
                        return DeserializeInfo.DateTimeOutOfRange;

                    // Overwrite the Datetime value
                    eventSelection.EventTime = datetime;
                    // This reverses the big-endian DoorID from Serialize and gives 0..65535.
                    eventSelection.DoorID = (byteArray[6 + N * 10] * 256 + byteArray[7 + N * 10]);
                    eventSelection.EventID = (byteArray[8 + N * 10]);
                    eventSelection.EventInfo = (byteArray[9 + N * 10]);
                    // Zero-filled slots are not skipped here. They are read like any other record.
                    result.Add(eventSelection);
                }

                return DeserializeInfo.OK;
            }

        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Count = {0}", EventSelectionList.Count);
        }
    }
}
