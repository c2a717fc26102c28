using System;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// Log entry of a security card.
    /// </summary>
    [Serializable]
    public class LogEntry
    {
        private TimeStamp _LogTimeStamp;
        private UID _Uid;
        private SecurityCardType _Type;

        /// <summary>
        /// Log time stamp of the security card.
        /// </summary>
        public TimeStamp LogTimeStamp
        {
            get { return _LogTimeStamp; }
            set { _LogTimeStamp = value; }
        }

        /// <summary>
        /// Uid of the log entry creator.
        /// </summary>
        public UID Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }

        /// <summary>
        /// Type of the log entry creator.
        /// </summary>
        public SecurityCardType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public override string ToString()
        {
            // Any null Uid or LogTimeStamp makes this throw.
            return "Parent Master: " + Type.ToString() + ", " + Uid.ToString() + "Log TS: " + LogTimeStamp.ToString();
        }

        /// <summary>
        /// Stores the values as given, without null checks.
        /// </summary>
        public LogEntry( SecurityCardType type, UID uid, TimeStamp timestamp )
        {
            _Type = type;
            _Uid = uid;
            _LogTimeStamp = timestamp;
        }
    }
}
