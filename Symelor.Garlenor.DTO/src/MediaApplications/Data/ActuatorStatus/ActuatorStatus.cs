using System;
using System.Text;

using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus
{

    
    // Relevant Constructors:
    // - ctor(byte[])
    // 
    // Relevant properties:
    // - InstallationTimestamp
    // 
    // Relative methods:
    // - Serialize()
    // - ResetToDefault()
    /// <summary>
    /// 32 byte Actuator Status
    /// </summary>
    [Serializable]
    public class ActuatorStatus
    {
        private ActuatorStatusEntry[] _Entries;

        /// <summary>
        /// Get all entries. NOTE: entries are held in a queue.
        /// </summary>
        public ActuatorStatusEntry[] Entries
        {
            get { return _Entries; }
        }


        #region Constructors

        /// <summary>
        /// Create from 32 byte binary form
        /// </summary>
        /// <param name="binaryData">Bin. representation</param>
        public ActuatorStatus(byte[] binaryData)
        {
            // Extra bytes past 32 are ignored; only four 8 byte entries are read.
            if ((binaryData == null) || (binaryData.Length < 32))
            {
                throw new ArgumentException("binaryData must be 32 in length");
            }

            _Entries = new ActuatorStatusEntry[4];

            byte[] tempItem;
            for (int i = 0; i < 4; i++)
            {
                tempItem = new byte[8];
                // Each entry gets its own copy, so changing an entry does not change binaryData.
                Array.Copy(binaryData, i * 8, tempItem, 0, 8);
                _Entries[i] = new ActuatorStatusEntry(tempItem);
            }
        }

        /// <summary>
        /// Creates a new 32 byte Actuator Status card initialized with zeros
        /// </summary>
        public ActuatorStatus() : this(new byte[32])
        {
        }

        #endregion


        #region Methods

        /// <summary>
        /// Serialize the entries into a 32 byte binary format
        /// </summary>
        /// <returns>32 byte long binary stream</returns>
        public byte[] Serialize()
        {
            byte[] retVal = new byte[32];
            for (int i = 0; i < 4; i++)
            {
                // Serialize on an entry returns its live buffer; the copy here keeps the result
                // separate from the entries.
                Array.Copy(_Entries[i].Serialize(), 0, retVal, i * 8, 8);
            }
            return retVal;
        }

        /// <summary>
        /// Creates a single status entry from 8 bytes of data.
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>the status entry</returns>
        public static ActuatorStatusEntry Deserialize(byte[] data)
        {
            return new ActuatorStatusEntry(data);
        }

        /// <summary>
        /// Resets all entries to default values
        /// </summary>
        public void ResetToDefault()
        {
            // Replaces the array with new entries, so any entry reference taken earlier no longer
            // belongs to this status.
            _Entries = new ActuatorStatusEntry[4];
            for (int i = 0; i < 4; i++)
            {
                _Entries[i] = new ActuatorStatusEntry();
            }
        }

        #endregion


        #region ToString Implementation

        /// <summary>
        /// ToString overwrite. Useful mainly for inspection and debug.
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            StringBuilder retVal = new StringBuilder();

            retVal.AppendLine("-----------------------------------");
            retVal.AppendLine("- Actuator Status -");
            retVal.AppendLine("-----------------------------------");
 

            if ((this.Entries != null) && (this.Entries.Length > 0))
            {
                retVal.Append("Entries: ");
                retVal.AppendLine(this.Entries.Length.ToString());
                foreach (ActuatorStatusEntry entry in this.Entries)
                {

                    retVal.Append("AdministrationDomain: ");
                    retVal.AppendLine(entry.AdministrationDomain.ToString());

                    retVal.Append("DoorNumber: ");
                    retVal.AppendLine(entry.DoorNumber.ToString());

                    retVal.Append("Event: ");
                    retVal.AppendLine(entry.Event.ToString());

                    retVal.Append("EventTime: ");
                    retVal.AppendLine(entry.EventTime.ToString());

                    retVal.Append("Timestamp: ");
                    retVal.AppendLine(entry.Timestamp.ToString());

                    retVal.Append("BatteryLow: ");
                    retVal.AppendLine(entry.BatteryLow.ToString());

                    retVal.Append("TracebackFull: ");
                    retVal.AppendLine(entry.TracebackFull.ToString());

                    retVal.AppendLine("-----------------------------------");
                }
                retVal.AppendLine();
            }

            return retVal.ToString();
        }


        #endregion

    }

    /// <summary>
    /// 8 bytes Actuator Status entry.
    /// </summary>
    [Serializable]
    public class ActuatorStatusEntry
    {
        private byte[] _BinaryData;



        // Actuator status
        /// <summary>
        /// Get/Set Timestamp (seconds since 2000) on an 8 byte status object
        /// </summary>
        public TimeStamp Timestamp
        {
            get 
            {
                // Little-endian 32-bit seconds, e.g. bytes 10 00 00 00 give 16 seconds.
                uint val =  (uint)_BinaryData[0];
                val += (uint)(_BinaryData[1] * 256);
                val += (uint)(_BinaryData[2] * 256 * 256);
                val += (uint)(_BinaryData[3] * 256 * 256 * 256);

                try
                {
                    return new TimeStamp(val);
                }
                catch { return new TimeStamp(0); }
            }
            set
            {
				_BinaryData[0] = (byte)value.TotalSeconds;
				_BinaryData[1] = (byte)(value.TotalSeconds >> 8);
				_BinaryData[2] = (byte)(value.TotalSeconds >> 16);
				_BinaryData[3] = (byte)(value.TotalSeconds >> 24);
            }
        }
        /// <summary>
        /// Get/Set Coordinated Universal Time on an 8 byte status object
        /// </summary>
        public DateTime EventTime
        {
            get { return this.Timestamp.RepresentedDateTime; }
            set 
            {
                try
                {
                    this.Timestamp = new TimeStamp(value);
                }
                catch { this.Timestamp = new TimeStamp(0); }
            }
        }
        /// <summary>
        /// Get/Set Administration Domain Index available on an 8 byte status object
        /// </summary>
        public byte AdministrationDomain
        {
            get { return _BinaryData[4]; }
            set { _BinaryData[4] = value; }
        }
        /// <summary>
        /// Get/Set Door Number available on an 8 byte status object
        /// </summary>
        public int DoorNumber
        {
            // Little-endian 16 bits, e.g. bytes 05 01 give 261.
            get { return ((1 * _BinaryData[5])
                            + (256 * _BinaryData[6])); }
            set 
            {
                _BinaryData[5] = (byte)value;
                _BinaryData[6] = (byte)(value >> 8);            
            
            }
        }
        /// <summary>
        /// Get/Set Event available on an 8 byte status object
        /// </summary>
        public byte Event
        {
            // Byte 7 is shared by Event, BatteryLow (bit 0) and TracebackFull (bit 1), so setting
            // Event overwrites both flags.
            get { return _BinaryData[7]; }
            set { _BinaryData[7] = value; }
        }
        /// <summary>
        /// Get/Set Battery status availability on an 8 byte status object
        /// </summary>
        public bool BatteryLow
        {
            get { return ((_BinaryData[7] & 0x01) > 0); }
            set 
            {
                if (value)
                {
                    _BinaryData[7] |= 0x01;
                }
                else
                {
                    _BinaryData[7] &= 0xFE;
                }
            }
        }
        /// <summary>
        /// Get/Set traceback full status availability on an 8 byte status object
        /// </summary>
        public bool TracebackFull
        {
            get { return ((_BinaryData[7] & 0x02) > 0); }
            set 
            {
                if (value)
                {
                    _BinaryData[7] |= 0x02;
                }
                else
                {
                    _BinaryData[7] &= 0xFD;
                }
            }
        }

        #region Constructors

        /// <summary>
        /// Create from 8 byte binary form
        /// </summary>
        /// <param name="binaryData">Bin. representation</param>
        public ActuatorStatusEntry(byte[] binaryData)
        {
            if ((binaryData == null) || (binaryData.Length != 8))
            {
                throw new ArgumentException("binaryData must be 8 bytes in length");
            }
            // The array is kept, not copied, so the caller and this entry share the same bytes.
            _BinaryData = binaryData;
        }

        /// <summary>
        /// Creates a new Actuato Status Entry
        /// </summary>
        public ActuatorStatusEntry() : this(new byte[8])
        {
        }

        #endregion


        #region Serializing

        /// <summary>
        /// Serializes the entry into an 8 byte long binary format
        /// </summary>
        /// <returns>8 byte long binary data</returns>
        public byte[] Serialize()
        {
            // Returns the internal buffer itself; writing to the result changes the entry.
            return _BinaryData;
        }


        /// <summary>
        /// Creates a status entry from 8 bytes of data.
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>the status entry</returns>
        public static ActuatorStatusEntry Deserialize( byte[] data)
        {
            return new ActuatorStatusEntry(data);
        }

        /// <summary>
        /// Empties the status entry and creates one consisting 8 zeros
        /// </summary>
        public void ResetToDefault()
        {
            _BinaryData = new byte[8];
        }


        #endregion
    }
}
