/*
 * Holds the data of a manager seal as a serializable object: an initiation timestamp, a UID, three
 * length-limited strings and two byte counters. The nested enum gives each of these seven values a
 * byte tag, and the constants give the fixed file size and field lengths. Only the three string
 * setters validate. Each one rejects a value longer than its limit with
 * ArgumentOutOfRangeException before storing it, so a stored name, user or licence string never
 * exceeds its limit.
 */
using System;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.ManagerSeal
{
    [Serializable]
    public class ManagerSeal
    {
        /// <summary>
        /// Byte tags numbered 0x01 to 0x07, one per data field, in the same order as the private
        /// fields below.
        /// </summary>
        public enum ManagerSealTag : byte
        {
            InitiationTimeStamp = 0x01,
            BNetUID = 0x02,
            ComputerName = 0x03,
            UserName = 0x04,
            ManagerLicenceNumber = 0x05,
            RecyclingCounter = 0x06,
            RecyclingLimit = 0x07

        }

        private TimeStamp _InitiationTimeStamp;
        private UID _BNetSecurtiyChipUID;
        private string _ComputerName;
        private string _UserName;
        private string _ManagerLicenceNumber;
        private byte _RecyclingCounter;
        private byte _RecyclingLimit;

        /// <summary>
        /// Fixed sizes for the seal file, the timestamp and the UID. No property in this class
        /// checks values against them.
        /// </summary>
        public const int ManagerSealFileSize = 128;
        public const byte TimestampLength = 4;
        public const byte UIDLength = 10;

        /// <summary>
        /// Character limits used by the string setters below. A value exactly at the limit is
        /// accepted and one character more is rejected; for example, a 24-character ComputerName is
        /// stored, while a 25-character one throws.
        /// </summary>
        public const byte ComputerNameMaxLength = 24;
        public const byte UserNameMaxLength = 20;
        public const byte LicenceMaxLength = 21;

        public TimeStamp InitiationTimeStamp
        {
            get { return _InitiationTimeStamp; }
            set { _InitiationTimeStamp = value; }
        }

        public UID BNetSecurtiyChipUID
        {
            get { return _BNetSecurtiyChipUID; }
            set { _BNetSecurtiyChipUID = value; }
        }

        public string ComputerName
        {
            get { return _ComputerName; }
            set
            {
                // The check runs before the assignment, so a rejected value leaves the previously
                // stored name unchanged.
                if (value.Length > ComputerNameMaxLength)
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("The maximal length for ComputerName is {0}!", ComputerNameMaxLength));
                }
                _ComputerName = value;
            }
        }

        public string UserName
        {
            get { return _UserName; }
            set
            {
                if (value.Length > UserNameMaxLength)
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("The maximal length for UserName is {0}!", UserNameMaxLength));
                }
                _UserName = value;
            }
        }

        public string ManagerLicenceNumber
        {
            get { return _ManagerLicenceNumber; }
            set
            {
                if (value.Length > LicenceMaxLength)
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("The maximal length for ManagerLicenceNumber is {0}!", LicenceMaxLength));
                }
                _ManagerLicenceNumber = value;
            }
        }

        /// <summary>
        /// The counter and the limit are stored exactly as given, within the byte range 0 to 255.
        /// </summary>
        public byte RecyclingCounter
        {
            get { return _RecyclingCounter; }
            set { _RecyclingCounter = value; }
        }

        public byte RecyclingLimit
        {
            get { return _RecyclingLimit; }
            set { _RecyclingLimit = value; }
        }


    }
}
