using System;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// One entry of the additional traceback.
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorAdditionalTracebackEntry: IStringBuilderAppendable
    {
        /// <summary>
        /// Event code (higher bit indicates "Extended output available")
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte EventCode
        {
            // The top bit says that extended output is present, so the low seven bits alone are
            // not the whole value.
            get { return _EventCode; }
            set { _EventCode = value; }
        }
        private byte _EventCode;

        /// <summary>
        /// sub event code
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte SubEventCode
        {
            get { return _SubEventCode; }
            set { _SubEventCode = value; }
        }
        private byte _SubEventCode;

        /// <summary>
        /// Bit array of outputs, which are affected by this event.
        /// </summary>
        /// <value>
        /// Reading a value of  'Null' does not apply to  a  locking  device  3Series and 4Series.
        /// For DB4, every bit which is set to '1', is meaning that this output is controlled during this event (output
        /// is high). A '0' indicates to be low.
        /// For LT200 the state of these bits is ignored
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public byte[] OutputBits
        {
            // For DB4, a set bit drives that output high during the event; LT200 ignores these
            // bits.
            get { return _OutputBits; }
            set { _OutputBits = value; }
        }

        /// <summary>
        /// Reserved for future use.
        /// </summary>
        /// <value>
        /// Internally used by the locking device itself.
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public byte[] RFU
        {
            get { return _RFU; }
            set { _RFU = value; }
        }

        /// <summary>
        /// Defaults give 7 output bytes and 8 reserved bytes, so a new entry dumps zeros rather
        /// than nothing.
        /// </summary>
        private byte[] _OutputBits = new byte[7];
        private byte[] _RFU = new byte[8];

        /// <summary>
        /// Add info about this configuration element formatted to an existing StringBuilder.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // No separators or line breaks are written between the parts, and a null array leaves
            // only its label.
            text.AppendFormat("EventCode=0x{0:X2}, SubEventCode=0x{1:X2}", EventCode, SubEventCode);
            text.AppendFormat("Output Bit Array=");
            byte[] bits = OutputBits;
            if (bits != null)
            {
                text.Append(@" 0x ");
                InfoBuilder.AddInfo(text, bits);
            }
            text.AppendFormat("RFU=");
            byte[] rfu = RFU;
            if (rfu != null)
            {
                text.Append(@" 0x ");
                InfoBuilder.AddInfo(text, rfu);
            }

            return text;
        }
    }
}
