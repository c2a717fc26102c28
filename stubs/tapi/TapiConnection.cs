// Stand-in for the Windows TAPI line wrapper (TapiConnection and its argument, enum, delegate and
// exception types) that SmartCom's phone-call driver (TapiThread, HighLevelDriverPhoneControl,
// ConfigPCC) uses. TAPI and its modems are not available here; instead a "modem line" is a TCP
// endpoint named in the environment variable TAPI_STUB_LINES:
//
//     TAPI_STUB_LINES="NAME,HOST:PORT[;NAME,HOST:PORT...]"
//
// MakeCall connects to the named line's endpoint (the dialled number is only logged), Transmit
// and GetReceivedData carry the bytes of that connection, and a closed connection is a hang-up.
// The stand-in lines never ring, so CallWaitingEvent is never set and Accept ends as disconnected.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Symelor.Garlenor.SmartCom.Drivers
{
    public enum ConnectionState
    {
        Connected,
        Disconnected,
        CallWaiting
    }

    public enum DisconnectReasons
    {
        Undefined,
        Normal,
        Busy,
        NoAnswer,
        Unreachable,
        NoCarrier
    }

    public class ConnectionStateChangedArgs : EventArgs
    {
        public ConnectionStateChangedArgs(ConnectionState state, DisconnectReasons reason)
        {
            State = state;
            Reason = reason;
        }

        public ConnectionState State { get; private set; }

        public DisconnectReasons Reason { get; private set; }
    }

    public class DataReceivedArgs : EventArgs
    {
        public DataReceivedArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    public delegate void DataReceivedDelegate(object sender, DataReceivedArgs e);

    public delegate void ConnectionStateChangedDelegate(object sender, ConnectionStateChangedArgs e);

    public class GARLENORTapiException : Exception
    {
        public GARLENORTapiException(string message) : base(message)
        {
        }
    }

    public class TapiConnection : IDisposable
    {
        public class InvalidLineDeviceNameException : Exception
        {
            public InvalidLineDeviceNameException(string name) : base("No line device named " + name)
            {
            }
        }

        private readonly string _Endpoint;
        private readonly List<byte> _Received = new List<byte>();
        private TcpClient _Client;
        private Thread _Reader;
        private DisconnectReasons _DisconnectReason = DisconnectReasons.Undefined;

        // Each event is set once per occurrence and released to one waiter.
        public readonly AutoResetEvent ConnectedEvent = new AutoResetEvent(false);
        public readonly AutoResetEvent DisconnectedEvent = new AutoResetEvent(false);
        public readonly AutoResetEvent CallWaitingEvent = new AutoResetEvent(false);
        public readonly AutoResetEvent DataReceivedEvent = new AutoResetEvent(false);

        public int ReceiveTimeout { get; set; }

        public int TransmitTimeout { get; set; }

        private TapiConnection(string endpoint)
        {
            _Endpoint = endpoint;
        }

        private static Dictionary<string, string> ReadLines()
        {
            Dictionary<string, string> lines = new Dictionary<string, string>();
            string setting = Environment.GetEnvironmentVariable("TAPI_STUB_LINES") ?? "";
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(',');
                if (fields.Length == 2)
                {
                    lines[fields[0].Trim()] = fields[1].Trim();
                }
            }
            return lines;
        }

        public static string[] TapiLineDevices
        {
            get { return new List<string>(ReadLines().Keys).ToArray(); }
        }

        public static TapiConnection GetConnection(string lineName)
        {
            string endpoint;
            if (lineName == null || !ReadLines().TryGetValue(lineName, out endpoint))
            {
                throw new InvalidLineDeviceNameException(lineName);
            }
            return new TapiConnection(endpoint);
        }

        /// <summary>
        /// The phoneNumber argument is not used in this stub, unlike a real TAPI line, which dials
        /// the number; here the call instead connects over TCP to the endpoint configured for the
        /// line.
        /// </summary>
        public void MakeCall(string phoneNumber)
        {
            ConnectedEvent.Reset();
            DisconnectedEvent.Reset();
            int colon = _Endpoint.LastIndexOf(':');
            try
            {
                _Client = new TcpClient(colon > 0 ? _Endpoint.Substring(0, colon) : "127.0.0.1",
                                        int.Parse(colon > 0 ? _Endpoint.Substring(colon + 1) : _Endpoint));
                _Client.NoDelay = true;
            }
            catch (SocketException)
            {
                _DisconnectReason = DisconnectReasons.Unreachable;
                DisconnectedEvent.Set();
                return;
            }
            _DisconnectReason = DisconnectReasons.Undefined;
            _Reader = new Thread(ReadLoop) { IsBackground = true, Name = "TAPI stand-in line" };
            _Reader.Start();
            ConnectedEvent.Set();
        }

        public void Accept()
        {
            // No incoming call can be waiting on a stand-in line.
            _DisconnectReason = DisconnectReasons.NoAnswer;
            DisconnectedEvent.Set();
        }

        public void HangUp()
        {
            _DisconnectReason = DisconnectReasons.Normal;
            Close();
        }

        public void Transmit(byte[] data)
        {
            if (_Client == null)
            {
                throw new GARLENORTapiException("No call");
            }
            _Client.SendTimeout = TransmitTimeout;
            _Client.GetStream().Write(data, 0, data.Length);
        }

        public byte[] GetReceivedData()
        {
            lock (_Received)
            {
                byte[] data = _Received.ToArray();
                _Received.Clear();
                return data;
            }
        }

        public DisconnectReasons GetDisconnectedReasons()
        {
            return _DisconnectReason;
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[1024];
            try
            {
                NetworkStream stream = _Client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (_Received)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            _Received.Add(buffer[i]);
                        }
                    }
                    DataReceivedEvent.Set();
                }
            }
            catch (Exception)
            {
                // the call ended
            }
            if (_DisconnectReason == DisconnectReasons.Undefined)
            {
                _DisconnectReason = DisconnectReasons.NoCarrier;
            }
            ConnectedEvent.Reset();
            DisconnectedEvent.Set();
        }

        private void Close()
        {
            TcpClient client = _Client;
            _Client = null;
            if (client != null)
            {
                client.Close();
            }
            else
            {
                DisconnectedEvent.Set();
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
