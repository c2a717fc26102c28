/*
 * Models one link-layer frame made of a type byte, a 16-bit length, the payload and a 16-bit CRC.
 * An outgoing frame is built from a type and a payload, gets its CRC from SetCRC, and is then
 * turned by GetBinaryFrame into an escaped byte array wrapped in delimiters. An incoming frame
 * starts empty and is filled one byte at a time by AppendIncommingByte, which undoes escaping and
 * places each byte by its position; CheckCRC then compares the received CRC with one computed
 * again over type, length and payload. A static counter numbers frames for the logs, and a static
 * maximum limits the payload of constructed frames.
 */
using System;
using System.Reflection;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Drivers
{
    class HighLevelFrame
    {
        #region Constants
        /// <summary>
        /// 126 is 0x7E; it marks both ends of a frame on the wire, and inside a frame it is sent
        /// escaped after 0x7D.
        /// </summary>
        internal const byte delimiter = 126;
        /// <summary>
        /// 4 counts the leading delimiter slot, the type byte and the two length bytes in the
        /// GetUnescapedBinaryFrame layout.
        /// </summary>
        internal const int payloadStartIndex = 4;
        /// <summary>
        /// Index of the first payload byte (the layer 2 command) in GetUnescapedBinaryFrame.
        /// </summary>
        internal const int LengthOfHeader = payloadStartIndex;
        /// <summary>
        /// The first payload byte carries the layer 2 command, so it sits at the payload start
        /// index.
        /// </summary>
        internal const int Index_l2_CommandCode = payloadStartIndex;
        #endregion

        #region Members
        internal byte _TypeField;
        internal UInt16 _LenField;
        internal UInt16 _CrcField;
	    /// <summary>
	    /// Counts unescaped bytes received after the opening delimiter and decides which field the
	    /// next byte fills.
	    /// </summary>
	    int _Index;
        /// <summary>
        /// Set by an 0x7D byte; it changes how the next byte is read.
        /// </summary>
        bool _Escape;
        long _FrameId;
        /// <summary>
        /// Only stored here, with no logic attached.
        /// </summary>
        int _SentCounter;
        byte[] _Payload;

        /// <summary>
        /// Static, so one value, 30 by default, applies to every frame.
        /// </summary>
        static int _MaxPayloadLength = 30;
        /// <summary>
        /// Shared by all frames, and the first frame gets id 1.
        /// </summary>
        static long _FrameIdCounter = 1;
        #endregion

        #region Enumerations        
        [Obfuscation(Exclude = true)]
        public enum typeDescriptor : byte
        {
            TypeLegicBinaryData = 3,
            TypeExtendedControlFrame = (byte)0x80,
            TypeAcknowledgedDataFrameGARLENOR = 66,
            TypeNotAcknowledgedDataFrameGARLENOR = 98,
            TypeNotAcknowledgedEventFrameGARLENOR = 100,
            /// <summary>
            /// These second names share values with the names above, so the switch in ToString can
            /// list only one name per value.
            /// </summary>
            LegicCommand = TypeLegicBinaryData,
            Management = TypeExtendedControlFrame,
            Signal = TypeAcknowledgedDataFrameGARLENOR,
            DirectSignal = TypeNotAcknowledgedDataFrameGARLENOR,
            Event = TypeNotAcknowledgedEventFrameGARLENOR,
        }


        [Obfuscation(Exclude = true)]
        public enum Layer2Commands : byte
        {
            Acknowledge = 0x01,
            Setup = 0x02,
            Disconnect = 0x03,
            Null = 0x04,
            NullCounter = 0x05,
            Ack = Acknowledge,
            SmartComSetup = Setup,
            NC = NullCounter
        }

        [Obfuscation(Exclude = true)]
        public enum Layer2ACKValues : byte
        {
            OK = 0x01,
            CRCError = 0x02,
        }
        #endregion Enumerations

        #region Properties

        internal int SentCounter
        {
            get { return _SentCounter; }
            set { _SentCounter = value; }            
        }
        public byte[] Payload
        {
            get { return _Payload; }
        }

        /// <summary>
        /// Fields to access the maximum payload length
        /// depends on configured transmission buffer size (Protocol Data Unit) 
        /// and the size of the other fields of the frame except payload
    	///---------------------|--------------|-------------------|------------|
        ///      TypeField      |   LenField   |   1..MaxPayload   |  CrcField  |
        ///---------------------|--------------|-------------------|------------|
        ///        1             |     2        |     n <= 30       |    2       |
        ///---------------------|--------------|-------------------|------------|
        ///   50 <= PDU = (1+2+n+2) = (5+n) = (5+MaxPayloadLength)
        /// </summary>
        public static int MaxPayloadLength
        {
            get { return _MaxPayloadLength; }
            set { _MaxPayloadLength = value; }
        }
        #endregion

        #region Constructors
        internal HighLevelFrame()
        {
            // incomming buffer
            _TypeField = 0;
            _LenField = 0;
            _CrcField = 0;
            _Index = 0;
            _Escape = false;
            _Payload = null;
            _SentCounter = 0;
            // Received frames also get an id, so sent and received frames share one numbering in
            // the logs.
            _FrameId = _FrameIdCounter++;
        }

        /// <summary>
        /// Constructor for high level frame, !!! the CRC must be calculated manual!!!
        /// </summary>
        /// <param name="type"></param>
        /// <param name="payload"></param>
        internal HighLevelFrame(typeDescriptor type, byte[] payload)
        {
            // Only this constructor checks the limit; a received frame takes any length its header
            // gives, up to 65535.
            if (payload.Length > MaxPayloadLength)
            {
                throw new ArgumentOutOfRangeException(
                    "payload", 
                    payload.Length, 
                    "Payload length exeeds maximal size: "
                    + payload.Length.ToString()
                    + " Bytes used, maximal "
                    + MaxPayloadLength.ToString()
                    + " Bytes allowed.");
            }
            else
            {
                _TypeField = (byte)type;
                _LenField = (UInt16)payload.Length;
                // Stays a placeholder until SetCRC runs; a frame sent without SetCRC carries this
                // value.
                _CrcField = 0x1234; // calculated CRC must be done before transmission
                _Payload = payload;
                _Escape = false;
                _SentCounter = 0;
                _FrameId = _FrameIdCounter++;
            }
        }
        #endregion

        #region Methods
        internal void AppendIncommingByte(byte val)
        {
            if (val == 0x7d)
            {
                // The escape byte itself is consumed and not counted in _Index.
                _Escape = true;
            }
            else
            {
                if (_Escape)
                {
                    // After an escape, 0x5E becomes 0x7E and 0x5D becomes 0x7D; any other byte is
                    // logged and then stored unchanged.
                    if (val == 0x5e)
                        val = 0x7e;
                    else
                    {
                        if (val == 0x5d)
                        {
                            val = 0x7d;
                        }
                        else
                        {
                            SystemLog.WriteStatic(12000, "HldFrame", "Invalid Escapecharacter: 0x" + val.ToString("X"));
                        }
                    }
                    _Escape = false;
                }

                if (_Index == 0)
                {
                    // Position 0 is the type, positions 1 and 2 are the length (low byte first),
                    // then the payload follows, then the CRC (low byte first).
                    _TypeField = val;
                }
                else if (_Index == 1)
                {
                    _LenField = val;
                }
                else if (_Index == 2)
                {
                    // The high byte completes the length; for example, 05 00 gives 5, and a
                    // payload of 5 zeroed bytes is allocated.
                    _LenField += (UInt16)(val * 256);
                    _Payload = new byte[_LenField];
                    for (int i = 0; i < _LenField; i++)
                    {
                        _Payload[i] = 0;
                    }
                }
                else if (_Index > 2 && _Index < _LenField + 3)
                {
                    // Payload bytes fill positions 3 to LenField+2; with LenField 2 they are
                    // positions 3 and 4, and the CRC comes at 5 and 6.
                    if (_Payload != null) _Payload[_Index - 3] = val;
                }
                else if (_Index == _LenField + 3)
                {
                    // The CRC low byte sits right after the payload; any byte after the CRC high
                    // byte is ignored, though _Index keeps counting.
                    _CrcField = val;
                }
                else if (_Index == _LenField + 4)
                {
                    _CrcField += (UInt16)(val * 256);
                }
                _Index++;
            }
        }

        /// <summary>
        /// Returns a plain frame, starting with type, len, payload and ending with crc.
        /// </summary>
        /// <returns></returns>
        internal byte[] GetUnescapedBinaryFrame(bool addDelimiters)
        {
            // 7 + n covers the leading slot, the type, two length bytes, n payload bytes, two CRC
            // bytes and the trailing slot; a 3-byte payload gives 10 bytes.
            int allocationSize = 7 + _LenField;

            byte[] data = new byte[allocationSize];
            int index = 0;

            // The first and last bytes are zero placeholders that become delimiters only when
            // addDelimiters is true.
            SystemLib.ByteToArray(data, ref index, 0);
            SystemLib.ByteToArray(data, ref index, _TypeField);
            SystemLib.UShortToArray(data, ref index, _LenField);
            // With a null payload nothing is copied, and with LenField 0 the buffer is exactly
            // filled.
            if (_Payload != null)
                SystemLib.ArrayToArray(data, ref index, _Payload);
            SystemLib.UShortToArray(data, ref index, _CrcField);
            SystemLib.ByteToArray(data, ref index, 0);

            if (addDelimiters)
            {
                data[0] = HighLevelFrame.delimiter; // set delimiters
                data[data.Length - 1] = HighLevelFrame.delimiter; // set delimiters
            }
            return data;
        }

        /// <summary>
        /// Returns a escaped complete frame, starting with 0x7e, type, len, payload, crc and ending with 0x7e.
        /// </summary>
        /// <returns></returns>
        internal byte[] GetBinaryFrame()
        {
            // The delimiters are written after escaping, so the escaping step never sees them.
            byte[] data = SystemLib.Escape(GetUnescapedBinaryFrame(false));

            data[0] = HighLevelFrame.delimiter; // set delimiters
            data[data.Length - 1] = HighLevelFrame.delimiter; // set delimiters
            return data;
        }

        /// <summary>
        /// Berechnet die CRC aus Typ, Len und Payload
        /// </summary>
        /// <returns></returns>
        private UInt16 CalculateCRC()
        {
            // The CRC starts at 0xFFFF and takes the type, then the length low and high bytes,
            // then each payload byte in order.
            int crc = 0xffff; // Loadvalue CRC 16-bit

            crc = SystemLib.CalculateCRC(crc, _TypeField);
            crc = SystemLib.CalculateCRC(crc, Convert.ToByte(_LenField & 0x00ff));
            crc = SystemLib.CalculateCRC(crc, Convert.ToByte((_LenField >> 8) & 0x00ff));
            if(_Payload != null)
            {
                for (int i = 0; i < _Payload.Length; i++)
                {
                    crc = SystemLib.CalculateCRC(crc, _Payload[i]);
                }
            }
            // The ones' complement of the int keeps all 32 bits, and the cast to UInt16 keeps only
            // the low 16.
            crc = ~crc; // one complement
            return (UInt16)crc;
        }

        internal void SetCRC()
        {
            _CrcField = CalculateCRC();
        }

        public bool CheckCRC()
        {
            // Valid only after the frame is complete, because the computation uses the current
            // length and payload.
            return (_CrcField == CalculateCRC()); // CRC OK
        }

        public override string ToString()
        {
            string info = "HLDFrame # " + _FrameId.ToString() + " Type=";
            switch ((typeDescriptor)_TypeField)
            {
                case typeDescriptor.TypeExtendedControlFrame:
                    info += "CFE";
                    // For control frames the log also shows the first payload byte, the command,
                    // in hex.
                    info += " cmd=0x" + Convert.ToString(_Payload[0], 16);
                    break;
                case typeDescriptor.TypeAcknowledgedDataFrameGARLENOR:
                    info += "DFAK";
                    break;
                case typeDescriptor.TypeNotAcknowledgedDataFrameGARLENOR:
                    info += "DFNK";
                    break;
                case typeDescriptor.TypeNotAcknowledgedEventFrameGARLENOR:
                    info += "EFNK";
                    break;
                case typeDescriptor.TypeLegicBinaryData:
                    info += "DFNL";
                    break;
                default:
                    info += "UNKNOWN: 0x" + Convert.ToString(_TypeField, 16);
                    break;
            }
            return info;
        }



        #endregion Methods
    }
}
