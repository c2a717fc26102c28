/*
 * Holds the state of one protocol session: session ID, token, server key flag, AES key material
 * and a ten-byte transport header. It also has helpers to build that header, parse one from
 * received bytes, find the six-byte marker in a buffer, and turn enum values into log text. It
 * owns unmanaged buffers, allocated on first use and freed once by Dispose or the finalizer. The
 * static constructor prepends the application startup folder to the process Path variable.
 */
#region using System
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Symelor.Shared.Diagnostics;
#endregion
#region using

#endregion

namespace Symelor.Shared.Drivers.TcpIp
{
    public class SecurePaxosIpProtocol : IDisposable
    {
        #region Public properties

        /// <summary>
        /// Public and settable. GetFrameReseiveState returns its enum name.
        /// </summary>
        public FrameReseiveState FrameReseiveState { get; set; }

        #endregion

        #region Private properties

        #region Static methods

        /// <summary>
        /// Runs once, before the first use of the type.
        /// </summary>
        static SecurePaxosIpProtocol()
        {
            // A byte has a marshalled size of 1, so the buffer is 160 × 1 = 160 bytes.
            MaxCipherBuffer = MaxCipherLen * Marshal.SizeOf(typeof (byte));

            // Nothing changes when Path is unset or already contains the startup folder as a
            // substring.
            var path = Environment.GetEnvironmentVariable("Path");
            // ReSharper disable once AssignNullToNotNullAttribute
            if (path != null && path.IndexOf(Application.StartupPath) < 0)
            {
                // Placed at the front, so that folder is searched before every other entry.
                path = Application.StartupPath + ";" + path;
                Environment.SetEnvironmentVariable("Path", path);
            }
        }

        #endregion

        #region Other
        #region Constructors / Destructor

        #region Member

        /// <summary>
        /// Starts a session at its initial token, with session ID 0, no server key flag, a 128-bit
        /// key length and empty key arrays. AesKeyTemp stays null.
        /// </summary>
        internal SecurePaxosIpProtocol()
        {
            if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, "Creating new SSLP object...");


            // TransportHeaderId is stored here, but the TransportHeader getter writes its own
            // literal marker bytes.
            _sslpTransportHeader = new SslpTransportHeader
                                                              {
                                                                  HeaderId = new[] {(byte) 'H', (byte) 'O', (byte) 'L', (byte) 'M', (byte) 'E', (byte) 'S'},
                                                                  CipherLength = 32,
                                                                  Version = 3,
                                                                  Status = 0
                                                              };

            // Session ID
            SessionId = 0;
            // Initialize the session
            Token = Token.SSLP_INIT_SESSION;
            // Default value for server key flag
            SrvrKFlag = ServerFlag.SslpNone;
            // Default value for status
            Status = 0;
            // Default value for the AES key
            AesKeyLen = KeyLength.SSLP_AES_128;
            // Default value for the AES key
            AesKey = new byte[0];
            // Default value for the AES key activation
            AesKeyActivation = new byte[0];
        }

        #endregion
        #region Destructor

        /// <summary>
        /// Frees the unmanaged buffers if Dispose was never called.
        /// </summary>
        ~SecurePaxosIpProtocol()
        {
            Dispose(false);
        }

        #endregion
        #endregion
        #region Private fields

        /// <summary>
        /// A value-type field. The properties below read and write it directly, so their changes
        /// persist.
        /// </summary>
        private struct SslpTransportHeader
        {
            public byte[] HeaderId;
            public ushort CipherLength;
            public byte Version;
            public byte Status;
        }

        // Input and output pointer
        private IntPtr _context = IntPtr.Zero;
        /// <summary>
        /// Unmanaged buffers from AllocHGlobal. Zero means not allocated; Dispose(bool) frees them
        /// and sets them back to zero.
        /// </summary>
        private IntPtr _cipherToDataRecord = IntPtr.Zero;
        private IntPtr _dataRecordToCipher = IntPtr.Zero;
        private const int MaxCipherLen = 160;
        private readonly static int MaxCipherBuffer;
        private SslpTransportHeader _sslpTransportHeader;
        /// <summary>
        /// Makes Dispose(bool) do its work only once, whether it is reached from Dispose or from
        /// the finalizer.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// 6 marker bytes + 2 length bytes + 1 version byte + 1 status byte = 10, the layout
        /// written by TransportHeader and read by SetTransportHeaderInformation.
        /// </summary>
        public const int ComManagementHeaderLength = 10;
        #endregion
        #region Public methods

        /// <summary>
        /// The buffers are already freed, so the finalizer is turned off.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private properties

        internal byte[] AesKeyActivation { get; set; }
        internal byte[] AesKey { get; set; }
        internal byte[] AesKeyTemp { get; set; }
        internal KeyLength AesKeyLen { get; set; }

        #region Transport header

        /// <summary>
        /// Builds a new ten-byte list on each get. On a little-endian machine temp[1] is the high
        /// byte, so the length goes out big-endian: 32 becomes 0x00, 0x20.
        /// </summary>
        internal List<byte> TransportHeader
        {
            get
            {
                var header = new List<byte>();

                var temp = BitConverter.GetBytes(TransportHeaderLength);

                header.AddRange(new byte[]
                                    {
                                        (byte) 'H', (byte) 'O', (byte) 'L', (byte) 'M', (byte) 'E', (byte) 'S'
                                    });
                header.Add(temp[1]);
                header.Add(temp[0]);
                header.Add(TransportHeaderVersion);
                header.Add((byte) TransportHeaderStatus);
                return header;
            }
        }

        internal byte[] TransportHeaderId
        {
            get { return _sslpTransportHeader.HeaderId; }
            set { _sslpTransportHeader.HeaderId = value; }
        }

        internal ushort TransportHeaderLength
        {
            get { return _sslpTransportHeader.CipherLength; }
            set { _sslpTransportHeader.CipherLength = value; }
        }

        internal byte TransportHeaderVersion
        {
            get { return _sslpTransportHeader.Version; }
            set { _sslpTransportHeader.Version = value; }
        }

        #endregion

        #region Get Information

        /// <summary>
        /// Enum.GetName returns null for a value that is not defined.
        /// </summary>
        internal string GetFrameReseiveState()
        {
            return Enum.GetName(typeof (FrameReseiveState), FrameReseiveState);
        }

        /// <summary>
        /// Maps known states to readable text; any other byte value gives "Unknown".
        /// </summary>
        internal string GetTransportHeaderStatus()
        {
            switch (TransportHeaderStatus)
            {
                case TransportHeaderState.CONNECTED:
                    return "Connected";
                case TransportHeaderState.WAIT_FOR_ACK:
                    return "Wait for ACK";
                case TransportHeaderState.SESSION_CLOSED:
                    return "Session closed";
                case TransportHeaderState.PENALTY:
                    return "Penalty";
                case TransportHeaderState.PROTOCOL_VERSION_NOT_SUPPORTED:
                    return "Protocol version not supported";
                case TransportHeaderState.INTEGRITY_MISMATCH:
                    return "Integrity mismatch";
                case TransportHeaderState.TOKEN_NOT_SUPPORTED:
                    return "Token not supported";
                case TransportHeaderState.DEVICE_NOT_READY:
                    return "Device not ready";
                default:
                    return "Unknown";
            }
        }

        internal string GetServerKeyFlag()
        {
            return Enum.GetName(typeof (ServerFlag), SrvrKFlag);
        }

        internal string GetToken()
        {
            return Enum.GetName(typeof (Token), Token);
        }

        #endregion

        /// <summary>
        /// Stored as one byte; the cast in the setter keeps only the low eight bits.
        /// </summary>
        internal TransportHeaderState TransportHeaderStatus
        {
            get { return (TransportHeaderState) _sslpTransportHeader.Status; }
            set { _sslpTransportHeader.Status = (byte) value; }
        }

        internal uint SessionId { get; set; }

        internal Token Token { get; set; }

        internal ServerFlag SrvrKFlag { get; set; }

        internal ushort Status { get; set; }

        internal byte[] Payload { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Formats only the first and last byte as hex joined by a dash, for example { 0x1A, …,
        /// 0x2B } gives "1A-2B". A one-byte array repeats that byte, and null or empty gives an
        /// empty string.
        /// </summary>
        internal static string GetShortKey(byte[] array)
        {
            if (array == null || array.Length == 0)
                return string.Empty;

            var sb = new StringBuilder();

            sb.Append(array[0].ToString("X2"));
            sb.Append("-");
            sb.Append(array[array.Length - 1].ToString("X2"));

            return sb.ToString();
        }

        internal ReturnType SslpDataRecordToCipher(ref List<byte> cipher)
        {
            return ReturnType.SslpSuccess;
        }

        /// <summary>
        /// Copies at most MaxCipherBuffer bytes into a buffer that is allocated on the first call
        /// and reused after that. A 200-byte input copies 160 bytes.
        /// </summary>
        internal ReturnType SslpCipherToDataRecord(List<byte> cipher)
        {
            var buffer = cipher.ToArray();
            var copyLength = (ushort) Math.Min(buffer.Length, MaxCipherBuffer);
            if (_cipherToDataRecord == IntPtr.Zero)
                _cipherToDataRecord = Marshal.AllocHGlobal(MaxCipherBuffer);
            Marshal.Copy(buffer, 0, _cipherToDataRecord, copyLength);
            return ReturnType.SslpSuccess;
        }

        /// <summary>
        /// Returns the index of the first six-byte marker, or -1. The bound Length - 5 keeps i + 5
        /// inside the array. A marker starting at offset 3 of a 12-byte array returns 3.
        /// </summary>
        internal int GetIndexOfSslpTransportHeader(byte[] sourceArray)
        {
            if (sourceArray != null)
            {
                if (sourceArray.Length >= 6)
                    for (var i = 0; i < sourceArray.Length - 5; i++)
                        if (sourceArray[i] == ((byte) 'H') && sourceArray[i + 1] == ((byte) 'O') && sourceArray[i + 2] == ((byte) 'L') && sourceArray[i + 3] == ((byte) 'M') && sourceArray[i + 4] == ((byte) 'E') && sourceArray[i + 5] == ((byte) 'S'))
                            return i;
            }
            return -1;
        }

        #region Public methods (helpers)
        // Convert the return value to a string that can be read and compared
        internal static string GetSslpReturnType(ReturnType returnType)
        {
            // Returns null for values the enum does not define.
            return Enum.GetName(typeof (ReturnType), returnType);
        }

        /// <summary>
        /// Expects the list to start at a header and reads only bytes 6 to 9. A list shorter than
        /// ten bytes returns false and changes nothing.
        /// </summary>
        internal bool SetTransportHeaderInformation(List<byte> list)
        {
            if (list.Count >= ComManagementHeaderLength)
            {
                // Big-endian length: bytes 0x00, 0x20 give 0 × 256 + 32 = 32.
                TransportHeaderLength = (ushort) ((list[6]*256) + list[7]);
                TransportHeaderVersion = list[8];
                TransportHeaderStatus = (TransportHeaderState) list[9];
                if (TransportHeaderStatus == TransportHeaderState.INTEGRITY_MISMATCH)
                {
                    // Both failure states are logged with the short key and session ID, but the
                    // method still returns true for any status.
                    if (Logger.IsOn)
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warn, string.Format("TranportHeader-State: INTEGRITY MISMATCH, AesKeyActivation: {0}, Session ID: {1}", GetShortKey(AesKeyActivation), SessionId));
                }
                if (TransportHeaderStatus == TransportHeaderState.PROTOCOL_VERSION_NOT_SUPPORTED)
                {
                    if (Logger.IsOn)
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warn, string.Format("TranportHeader-State: PROTOCOL VERSION NOT SUPPORTED, AesKeyActivation: {0}, Session ID: {1}", GetShortKey(AesKeyActivation), SessionId));
                }
                return true;
            }
            return false;
        }
        #endregion

        #region Destructor

        /// <summary>
        /// Shared by Dispose and the finalizer. The flag argument is not used to choose what gets
        /// freed.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (!_disposed)
            {
                // free native resources if there are any.
                if (_context != IntPtr.Zero)
                {
                    _context = IntPtr.Zero;
                }

                if (_cipherToDataRecord != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_cipherToDataRecord);
                    _cipherToDataRecord = IntPtr.Zero;
                }

                if (_dataRecordToCipher != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_dataRecordToCipher);
                    _dataRecordToCipher = IntPtr.Zero;
                }

                _disposed = true;
            }
        }

        #endregion
        #endregion
        #endregion
        #endregion
    }


    /// <summary>
    /// Per-connection state: the socket, a 256-byte receive buffer allocated per instance, and a
    /// StringBuilder for collecting received text. All fields are public and mutable.
    /// </summary>
    public class StateObject
    {
        // Client socket.
        public Socket WorkSocket;

        // Size of receive buffer.
        public const int BufferSize = 256;
        // Receive buffer.
        public byte[] Buffer = new byte[BufferSize];

        // Received data string.
        public StringBuilder Sb = new StringBuilder();
    }
}
