using System;
using System.Runtime.Serialization;
using System.Text;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Utility;

using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// This is used to trigger an NRTA - to write the NRTA data being uploaded in the subsequent TLink Download. 
    /// ActFeedback comes as data with Command DATA_SET_GW_REQ, Parameter=Channel2, Profile=ActFeedback.
    /// </summary> 
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorCardLinkUpdateFeedback : IStringBuilderAppendable
    {
        private UID _Uid;
        private UidType _UidType;
        private TimeStamp _DateTime;
        private UInt32 _Hash;
        private CardLinkUpdateStatus _Status;

        /// <summary>
        /// UID that was processed
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public UID Uid { get => _Uid; set => _Uid = value; }

        /// <summary>
        /// UidType that was processed
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public UidType UidType { get => _UidType; set => _UidType = value; }

        /// <summary>
        /// DateTime of the update
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public TimeStamp DateTime { get => _DateTime; set => _DateTime = value; }

        /// <summary>
        /// Hash after this update
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public UInt32 Hash { get => _Hash; set => _Hash = value; }

        /// <summary>
        /// Returns the sequential update status
        /// </summary>  
        [PD1460Compatible]
        [DataMember]
        public CardLinkUpdateStatus Status { get => _Status; set => _Status = value; }
        public StringBuilder Append(StringBuilder text)
        {
            // Uid and DateTime are read without null checks, so a feedback must carry both before
            // it is printed.
            var valueUID = this.Uid.DisplayValue;
            string valueUIDType = this.UidType.ToString();
            // The timestamp is rebuilt from its represented DateTime so that both the calendar
            // form and the seconds count come from the same value.
            TimeStamp refTime = (TimeStamp) this.DateTime.RepresentedDateTime;
            // Example output: "Mon, 03.02.2025 14:05:00 (1,234 seconds), UID=..., Hash:
            // 0x0000002A, Status: ...", where N0 adds group separators to the seconds.
            InfoBuilder.AddInfoLine(text, "{0:ddd, dd.MM.yyyy HH:mm:ss} ({1:N0} seconds), UID={2}, UidType={3}, Hash: 0x{4}, Status: {5}",
                refTime.RepresentedDateTime,
                refTime.TotalSeconds,
                valueUID,
                valueUIDType,
                this.Hash.ToString("X8"), this.Status);
            return text;
        }
    }
}
