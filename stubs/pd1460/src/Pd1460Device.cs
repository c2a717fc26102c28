// Stand-in for the PD1460 programmer device. It listens on 127.0.0.1 (the FTD2XX.dll stand-in in
// stubs/ftd2xx carries an opened FTDI device's bytes there, or a test connects directly) and
// answers the programmer protocol from its own state: 0x7E-delimited frames, escaped, with a
// CRC-16 (as the host's Frame class builds them); link layer (ping, buffer size), user interface
// lock, file system, text and image resources, parameters, reset, firmware (version, checksum,
// battery, XMODEM receiver of a new firmware), clock and PIN security. The drive holds the default
// key plan 0000 from the start and after a format. The file overview lists each actuator file of a
// key plan with what its own header (013's file format) holds, its programming master included.
// One actuator is within its reach (StandInActuator.cs): the remote-actuator service and the
// actuator firmware transfer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.FileHandler;

namespace Pd1460StandIn
{
    public partial class Pd1460Device : IDisposable
    {
        private const byte Delimiter = 0x7E;
        private const byte EscapeChar = 0x7D;

        private readonly object _stateLock = new object();
        private readonly object _sendLock = new object();
        private TcpListener _listener;
        private volatile TcpClient _client;
        private Thread _acceptThread;
        private volatile bool _disposed;
        private uint _clockBase;
        private readonly Stopwatch _clockRunning = Stopwatch.StartNew();

        // File system transfers in progress.
        private List<StandInNode> _listing;
        private StandInNode _writeFile;
        private MemoryStream _writeData;
        private ushort _writeFrames;
        private byte[] _readData;

        // XMODEM receiver.
        private volatile bool _inBootloader;
        private MemoryStream _firmware;
        private byte _expectedBlock;
        private readonly List<byte> _xmodemBuffer = new List<byte>();
        private volatile bool _xmodemStarted;

        public int Port { get; }
        public string FirmwareVersion { get; set; } = "PUM-01.40PNA";
        public ushort FirmwareChecksum { get; set; } = 0x1460;
        public byte BatteryLevel { get; set; } = 90;
        public ushort BufferSize { get; set; } = 256;
        public byte CodePage { get; set; } = 14;
        public StandInFileSystem FileSystem { get; } = new StandInFileSystem();

        /// <summary>
        /// Parameter values by id, raw as sent (big-endian numbers, zero-terminated strings).
        /// </summary>
        public Dictionary<ushort, byte[]> Parameters { get; } = new Dictionary<ushort, byte[]>();

        /// <summary>
        /// The PIN the user types on the programmer when asked to (CheckPin).
        /// </summary>
        public string PinTypedByUser { get; set; }
        public bool IsPinEntered { get; private set; }
        public bool IsUserInterfaceLocked { get; private set; }
        public int NumberOfResets { get; private set; }
        public byte[] ReceivedFirmware { get; private set; }
        public Dictionary<ushort, byte[]> Images { get; } = new Dictionary<ushort, byte[]>();
        public Dictionary<ushort, byte[]> Texts { get; } = new Dictionary<ushort, byte[]>();

        /// <summary>
        /// How long the programmer is gone while it restarts after a firmware transfer.
        /// </summary>
        public int RestartDuration { get; set; } = 4000;

        /// <summary>
        /// When set, the device is unplugged as soon as a request of this service arrives.
        /// </summary>
        public byte? VanishOnSapi { get; set; }

        public Pd1460Device()
        {
            FileSystem.Clock = () => Clock;
            CreateDefaultKeyPlan();
            FileSystem.CreateDirectory("/FIRMWARE");

            foreach (ushort id in new ushort[] { 0, 1, 4, 5, 6, 7, 11, 13, 14, 15, 16, 17, 18, 20, 21, 22, 23, 24, 25, 32 })
            {
                Parameters[id] = new byte[1];
            }
            foreach (ushort id in new ushort[] { 10, 12 })
            {
                Parameters[id] = new byte[2];
            }
            foreach (ushort id in new ushort[] { 3, 19, 26, 31 })
            {
                Parameters[id] = new byte[4];
            }
            Parameters[2] = Encoding.ASCII.GetBytes("PD1460\0");
            Parameters[8] = new byte[] { 0 };

            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            StartAccepting();
        }

        /// <summary>
        /// The programmer's clock, seconds since 2000-01-01; it runs on.
        /// </summary>
        public uint Clock
        {
            get { lock (_stateLock) return _clockBase + (uint)_clockRunning.Elapsed.TotalSeconds; }
            set { lock (_stateLock) { _clockBase = value; _clockRunning.Restart(); } }
        }

        public string Pin
        {
            get { var raw = Parameters[8]; return Encoding.ASCII.GetString(raw, 0, Array.IndexOf(raw, (byte)0) < 0 ? raw.Length : Array.IndexOf(raw, (byte)0)); }
            set { Parameters[8] = Encoding.ASCII.GetBytes((value ?? string.Empty) + "\0"); IsPinEntered = false; }
        }

        /// <summary>
        /// The device is unplugged: its connection drops and it can't be opened any more.
        /// </summary>
        public void Vanish()
        {
            _listener.Stop();
            DropClient();
        }

        public void Dispose()
        {
            _disposed = true;
            Vanish();
        }

        private void StartAccepting()
        {
            _acceptThread = new Thread(() =>
            {
                var listener = _listener;
                while (!_disposed)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    DropClient();
                    client.NoDelay = true;
                    _client = client;
                    new Thread(() => Receive(client)) { IsBackground = true, Name = "PD1460 stand-in" }.Start();
                }
            }) { IsBackground = true, Name = "PD1460 stand-in accept" };
            _acceptThread.Start();
        }

        private void DropClient()
        {
            var client = _client;
            _client = null;
            if (client != null)
            {
                try { client.Close(); } catch (Exception) { }
            }
        }

        private void Receive(TcpClient client)
        {
            var buffer = new byte[4096];
            var frame = new List<byte>();
            bool inFrame = false;
            if (_inBootloader)
            {
                StartXmodem(client);
            }
            try
            {
                var stream = client.GetStream();
                while (true)
                {
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                    {
                        break;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        if (_inBootloader)
                        {
                            ReceiveXmodem(client, buffer[i]);
                            continue;
                        }
                        if (buffer[i] == Delimiter)
                        {
                            if (inFrame && frame.Count > 0)
                            {
                                Dispatch(client, frame.ToArray());
                                frame.Clear();
                            }
                            else
                            {
                                inFrame = true;
                            }
                            continue;
                        }
                        if (inFrame)
                        {
                            frame.Add(buffer[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            if (_client == client)
            {
                _client = null;
            }
            client.Close();
        }

        #region Framing

        private static ushort Crc(IList<byte> data, int count)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                int val = data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = ((val ^ crc) & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
                    val >>= 1;
                }
            }
            return (ushort)~crc;
        }

        private void Dispatch(TcpClient client, byte[] escaped)
        {
            var raw = new List<byte>();
            for (int i = 0; i < escaped.Length; i++)
            {
                raw.Add(escaped[i] == EscapeChar && i + 1 < escaped.Length ? (byte)(escaped[++i] ^ 0x20) : escaped[i]);
            }
            if (raw.Count < 3)
            {
                return;
            }
            ushort crc = Crc(raw, raw.Count - 2);
            if (raw[raw.Count - 2] != (byte)crc || raw[raw.Count - 1] != (byte)(crc >> 8))
            {
                // Asks the host to send again.
                Send(client, 0x00, 0x80);
                return;
            }
            byte sapi = raw[0];
            byte[] request = raw.GetRange(1, raw.Count - 3).ToArray();
            lock (_stateLock)
            {
                Answer(client, sapi, request);
            }
        }

        private void Send(TcpClient client, byte sapi, params byte[] payload)
        {
            var raw = new List<byte> { sapi };
            raw.AddRange(payload);
            ushort crc = Crc(raw, raw.Count);
            raw.Add((byte)crc);
            raw.Add((byte)(crc >> 8));
            var escaped = new List<byte> { Delimiter };
            foreach (byte b in raw)
            {
                if (b == Delimiter || b == EscapeChar)
                {
                    escaped.Add(EscapeChar);
                    escaped.Add((byte)(b ^ 0x20));
                }
                else
                {
                    escaped.Add(b);
                }
            }
            escaped.Add(Delimiter);
            Write(client, escaped.ToArray());
        }

        private void Write(TcpClient client, byte[] data)
        {
            lock (_sendLock)
            {
                try
                {
                    client.GetStream().Write(data, 0, data.Length);
                }
                catch (Exception)
                {
                }
            }
        }

        private static byte[] Concat(params object[] parts)
        {
            var bytes = new List<byte>();
            foreach (var part in parts)
            {
                switch (part)
                {
                    case byte b: bytes.Add(b); break;
                    case int i: bytes.Add((byte)i); break;
                    case ushort u: bytes.Add((byte)(u >> 8)); bytes.Add((byte)u); break;
                    case uint u: bytes.AddRange(new[] { (byte)(u >> 24), (byte)(u >> 16), (byte)(u >> 8), (byte)u }); break;
                    case string s: bytes.AddRange(s.Select(c => (byte)c)); bytes.Add(0); break;
                    case byte[] a: bytes.AddRange(a); break;
                }
            }
            return bytes.ToArray();
        }

        private static string ReadString(byte[] data, int index)
        {
            int end = Array.IndexOf(data, (byte)0, index);
            return new string(data.Skip(index).Take((end < 0 ? data.Length : end) - index).Select(b => (char)b).ToArray());
        }

        private static ushort ReadUInt16(byte[] data, int index)
        {
            return (ushort)((data[index] << 8) | data[index + 1]);
        }

        #endregion

        private void Answer(TcpClient client, byte sapi, byte[] request)
        {
            if (request.Length == 0)
            {
                return;
            }
            byte op = request[0];
            if (sapi == VanishOnSapi)
            {
                Vanish();
                return;
            }
            switch (sapi)
            {
                case 0x00: // link layer
                    if (op == 0x01) Send(client, 0x00, 0x02);
                    else if (op == 0x03) Send(client, 0x00, Concat(0x04, BufferSize));
                    break;

                case 0x10: // user interface
                    if (op == 0x00 && request.Length >= 2)
                    {
                        IsUserInterfaceLocked = request[1] != 0;
                        Send(client, sapi, 0x01, 0x00);
                    }
                    else if (op == 0x12 && request.Length >= 14)
                    {
                        UpdateActuatorFirmware(client, request);
                    }
                    break;

                case 0x14:
                    AnswerFileSystem(client, op, request);
                    break;

                case 0x15:
                    AnswerFileOverview(client, op, request);
                    break;

                case 0x17: // image resources
                    if (op == 0x00 && request.Length >= 5)
                    {
                        _writeFrames = ReadUInt16(request, 1);
                        Images[_writeFrames] = new byte[0];
                        Send(client, sapi, 0x01, 0x00);
                    }
                    else if (op == 0x02)
                    {
                        Images[_writeFrames] = Images[_writeFrames].Concat(request.Skip(1)).ToArray();
                        Send(client, sapi, 0x03, 0x00);
                    }
                    break;

                case 0x18: // text resources
                    if (op == 0x00 && request.Length >= 5)
                    {
                        _writeFrames = ReadUInt16(request, 1);
                        Texts[_writeFrames] = new byte[0];
                        Send(client, sapi, 0x01, 0x00);
                    }
                    else if (op == 0x02 && request.Length >= 3)
                    {
                        Texts[_writeFrames] = Texts[_writeFrames].Concat(request.Skip(3)).ToArray();
                        Send(client, sapi, Concat(0x03, ReadUInt16(request, 1), 0x00));
                    }
                    else if (op == 0x08) Send(client, sapi, 0x09, 0x00, CodePage);
                    else if (op == 0x0A) Send(client, sapi, 0x0B, 0x00, 16);
                    else if (op == 0x0C) Send(client, sapi, Concat(0x0D, 0x00, (ushort)64));
                    break;

                case 0x19: // parameters
                    AnswerParameter(client, op, request);
                    break;

                case 0x25: // system reset
                    if (op == 0x00 || op == 0x02)
                    {
                        NumberOfResets++;
                        IsPinEntered = false;
                        Send(client, sapi, (byte)(op + 1), 0x00);
                    }
                    break;

                case 0x26: // firmware
                    if (op == 0x00)
                    {
                        Send(client, sapi, 0x01, 0x00);
                        EnterBootloader();
                    }
                    else if (op == 0x02) Send(client, sapi, Concat(0x03, 0x00, FirmwareVersion));
                    else if (op == 0x04) Send(client, sapi, Concat(0x05, 0x00, FirmwareChecksum));
                    else if (op == 0x06) Send(client, sapi, 0x07, 0x00, BatteryLevel);
                    break;

                case 0x27: // clock
                    if (op == 0x00) Send(client, sapi, Concat(0x01, 0x00, Clock));
                    else if (op == 0x02 && request.Length >= 5)
                    {
                        _clockBase = (uint)((request[1] << 24) | (request[2] << 16) | (request[3] << 8) | request[4]);
                        _clockRunning.Restart();
                        Send(client, sapi, 0x03, 0x00);
                    }
                    break;

                case 0x28: // security
                    if (op == 0x00)
                    {
                        Send(client, sapi, 0x01, 0x00);
                        // The user types the PIN on the programmer; the outcome follows on its own.
                        byte status = PinTypedByUser == null ? (byte)2 : PinTypedByUser == Pin ? (byte)0 : (byte)1;
                        IsPinEntered |= status == 0;
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            Thread.Sleep(100);
                            Send(client, sapi, 0x02, status);
                        });
                    }
                    else if (op == 0x03)
                    {
                        IsPinEntered = false;
                        Send(client, sapi, 0x04, 0x00);
                    }
                    else if (op == 0x05)
                    {
                        Parameters[8] = new byte[] { 0 };
                        Send(client, sapi, 0x06, 0x00);
                    }
                    break;

                case 0x2B:
                    AnswerRemoteActuator(client, op, request);
                    break;
            }
        }

        private bool IsPinLocked
        {
            get { return Pin.Length > 0 && !IsPinEntered; }
        }

        private void AnswerParameter(TcpClient client, byte op, byte[] request)
        {
            if (request.Length < 3)
            {
                return;
            }
            ushort id = ReadUInt16(request, 1);
            byte answer = (byte)(op + 1);
            if (!Parameters.ContainsKey(id))
            {
                Send(client, 0x19, answer, 0x02);
            }
            else if (id == 8 && IsPinLocked)
            {
                Send(client, 0x19, answer, 0xA0);
            }
            else if (op == 0x00)
            {
                Send(client, 0x19, Concat(answer, 0x00, Parameters[id]));
            }
            else if (op == 0x02)
            {
                var value = request.Skip(3).ToArray();
                Parameters[id] = value.Length == 0 ? new byte[] { 0 } : value;
                if (id == 8)
                {
                    IsPinEntered = false;
                }
                Send(client, 0x19, answer, 0x00);
            }
        }

        private void AnswerFileSystem(TcpClient client, byte op, byte[] request)
        {
            const byte sapi = 0x14;
            var fs = FileSystem;
            switch (op)
            {
                case 0x00:
                    Send(client, sapi, Concat(0x01, 0x00, fs.Current.FullName));
                    break;
                case 0x02:
                    Send(client, sapi, 0x03, fs.CreateDirectory(ReadString(request, 1)) == null ? (byte)0x06 : (byte)0x00);
                    break;
                case 0x04:
                    _listing = new List<StandInNode>();
                    if (fs.Current.Parent != null)
                    {
                        _listing.Add(new StandInNode { Name = ".", IsDirectory = true, Modified = fs.Current.Modified });
                        _listing.Add(new StandInNode { Name = "..", IsDirectory = true, Modified = fs.Current.Parent.Modified });
                    }
                    _listing.AddRange(fs.Current.Children);
                    Send(client, sapi, Concat(0x05, 0x00, (ushort)_listing.Count, fs.Current.FullName));
                    break;
                case 0x06:
                    {
                        ushort index = ReadUInt16(request, 1);
                        var node = _listing != null && index < _listing.Count ? _listing[index] : null;
                        if (node == null)
                        {
                            Send(client, sapi, Concat(0x07, index, 0x05, new byte[10]));
                        }
                        else
                        {
                            Send(client, sapi, Concat(0x07, index, 0x00, node.IsDirectory ? 0x10 : 0x20, node.Modified, (uint)node.Data.Length, node.Name));
                        }
                    }
                    break;
                case 0x0A:
                    {
                        var node = fs.Resolve(ReadString(request, 1));
                        byte result = node == null || !node.IsDirectory || node.Parent == null ? (byte)0x05
                            : node.Children.Count > 0 || node == fs.Current ? (byte)0x0E : (byte)0x00;
                        if (result == 0)
                        {
                            node.Parent.Children.Remove(node);
                        }
                        Send(client, sapi, 0x0B, result);
                    }
                    break;
                case 0x0C:
                    Send(client, sapi, Concat(0x0D, (ushort)fs.DeleteFiles(ReadString(request, 1))));
                    break;
                case 0x0E:
                    {
                        var node = fs.Resolve(ReadString(request, 1));
                        if (node != null && node.IsDirectory)
                        {
                            fs.Current = node;
                        }
                        Send(client, sapi, 0x0F, node != null && node.IsDirectory ? (byte)0x00 : (byte)0x05);
                    }
                    break;
                case 0x10:
                    _writeFrames = ReadUInt16(request, 1);
                    _writeFile = fs.CreateFile(ReadString(request, 3), new byte[0]);
                    _writeData = new MemoryStream();
                    Send(client, sapi, 0x11, _writeFile == null ? (byte)0x04 : (byte)0x00);
                    break;
                case 0x12:
                    {
                        ushort index = ReadUInt16(request, 1);
                        if (_writeFile == null || index >= _writeFrames)
                        {
                            Send(client, sapi, Concat(0x13, index, 0xE0));
                            break;
                        }
                        _writeData.Write(request, 3, request.Length - 3);
                        _writeFile.Data = _writeData.ToArray();
                        Send(client, sapi, Concat(0x13, index, 0x00));
                    }
                    break;
                case 0x14:
                    {
                        var node = fs.Resolve(ReadString(request, 1));
                        if (node == null || node.IsDirectory)
                        {
                            Send(client, sapi, Concat(0x15, 0x05, (ushort)0));
                            break;
                        }
                        _readData = node.Data;
                        int chunk = BufferSize - 4;
                        Send(client, sapi, Concat(0x15, 0x00, (ushort)((_readData.Length + chunk - 1) / chunk)));
                    }
                    break;
                case 0x16:
                    {
                        ushort index = ReadUInt16(request, 1);
                        int chunk = BufferSize - 4;
                        if (_readData == null || index * chunk >= _readData.Length)
                        {
                            Send(client, sapi, Concat(0x17, index, 0xE0, 0x00));
                            break;
                        }
                        Send(client, sapi, Concat(0x17, index, 0x00, _readData.Skip(index * chunk).Take(chunk).ToArray()));
                    }
                    break;
                case 0x18:
                    Send(client, sapi, Concat(0x19, 0x00, StandInFileSystem.TotalSize, fs.UsedSize));
                    break;
                case 0x1A:
                    fs.Format();
                    CreateDefaultKeyPlan();
                    Send(client, sapi, 0x1B, 0x00);
                    break;
            }
        }

        /// <summary>
        /// The default key plan 0000 that the programmer always holds, as DeleteAllKeyPlans leaves it.
        /// </summary>
        private void CreateDefaultKeyPlan()
        {
            FileSystem.CreateDirectory("/KEYPLAN");
            FileSystem.CreateDirectory("/KEYPLAN/0000");
            FileSystem.CreateDirectory("/KEYPLAN/0000/STAT");
            FileSystem.CreateFile("/KEYPLAN/0000/INFO.KPI", SymelorFileHandler.Serialize(new KeyPlanFile("", 0)));
        }

        /// <summary>
        /// File overview: the actuator files of a key plan directory (/KEYPLAN/XXXX) of one kind
        /// (.BMC configurations, .BMT trace-backs, .BMF feedbacks); the summary holds the file id
        /// from the name and what the file's own header holds (device id, serial, GUID, time,
        /// configuration hash, name, programming master); what it lacks reads as not known.
        /// </summary>
        private void AnswerFileOverview(TcpClient client, byte op, byte[] request)
        {
            const byte sapi = 0x15;
            if (op == 0x04 && request.Length >= 4)
            {
                var directory = FileSystem.Resolve(string.Format("/KEYPLAN/{0:X4}", ReadUInt16(request, 1)));
                string extension = request[3] == 0x01 ? ".BMT" : request[3] == 0x02 ? ".BMF" : ".BMC";
                _listing = directory == null ? new List<StandInNode>()
                    : directory.Children.Where(c => !c.IsDirectory && c.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase)).ToList();
                Send(client, sapi, Concat(0x05, directory == null ? 0x01 : 0x00, (ushort)_listing.Count));
            }
            else if (op == 0x06 && request.Length >= 3)
            {
                ushort index = ReadUInt16(request, 1);
                if (_listing == null || index >= _listing.Count)
                {
                    Send(client, sapi, Concat(0x07, index, 0x02, new byte[40]));
                    return;
                }
                var file = _listing[index];
                ushort fileId;
                ushort.TryParse(Path.GetFileNameWithoutExtension(file.Name), System.Globalization.NumberStyles.HexNumber, null, out fileId);
                var header = HeaderOf(file.Data);
                // File id, device id, serial, GUID, time, hash, battery (3), status, info data, name (up to
                // offset 79), programming master (UID, type, SPC, SPC mode, file counter).
                Send(client, sapi, Concat(0x07, index, 0x00, fileId, header.DeviceId, header.SerialNumber ?? 0u, header.Guid?.ToByteArray() ?? new byte[16],
                    header.Modified?.TotalSeconds ?? 0u, (uint)header.ConfigurationHash, new byte[6], 0x00, 0u, Fixed(header.Name ?? string.Empty, 32),
                    header.ProgrammingMasterUid?.Serialize() ?? new byte[10], (byte)header.ProgrammingMasterType, header.Spc, (byte)header.SpcMode, header.FileCounter));
            }
            else if (op == 0x08)
            {
                Send(client, sapi, 0x09, 0x00);
            }
        }

        /// <summary>
        /// The header of a file in the project's format (013).
        /// </summary>
        private static ActuatorHeader HeaderOf(byte[] data)
        {
            ActuatorFile file;
            SymelorFileHandler.TryDeserialize(data, out file);
            return file.Header;
        }

        #region Firmware updater (XMODEM receiver)

        /// <summary>
        /// The programmer restarts into its firmware updater: the connection drops and the next
        /// one is received with XMODEM.
        /// </summary>
        private void EnterBootloader()
        {
            _inBootloader = true;
            _firmware = new MemoryStream();
            _expectedBlock = 1;
            _xmodemBuffer.Clear();
            _xmodemStarted = false;
        }

        private void StartXmodem(TcpClient client)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // Asks for CRC mode until the first block comes.
                for (int i = 0; i < 40 && !_xmodemStarted && _client == client && _inBootloader; i++)
                {
                    Write(client, new byte[] { 0x43 });
                    Thread.Sleep(500);
                }
            });
        }

        private void ReceiveXmodem(TcpClient client, byte b)
        {
            if (_xmodemBuffer.Count == 0)
            {
                if (b == 0x04) // EOT
                {
                    Write(client, new byte[] { 0x06 });
                    ReceivedFirmware = _firmware.ToArray();
                    Restart();
                    return;
                }
                if (b != 0x01)
                {
                    return;
                }
                _xmodemStarted = true;
            }
            _xmodemBuffer.Add(b);
            if (_xmodemBuffer.Count < 3 + 128 + 2)
            {
                return;
            }

            var packet = _xmodemBuffer.ToArray();
            _xmodemBuffer.Clear();
            int crc = 0;
            for (int i = 3; i < 3 + 128; i++)
            {
                crc ^= packet[i] << 8;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1;
                }
            }
            bool valid = packet[2] == (byte)~packet[1] && packet[131] == (byte)(crc >> 8) && packet[132] == (byte)crc;
            if (valid && packet[1] == _expectedBlock)
            {
                _firmware.Write(packet, 3, 128);
                _expectedBlock++;
            }
            // A repeated block (its ACK was lost) is acknowledged again.
            Write(client, new byte[] { valid && (byte)(packet[1] + 1) == _expectedBlock ? (byte)0x06 : (byte)0x15 });
        }

        /// <summary>
        /// After the transfer the programmer is gone for RestartDuration, then it can be opened
        /// again and talks the normal protocol.
        /// </summary>
        private void Restart()
        {
            _inBootloader = false;
            var listener = _listener;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Thread.Sleep(100);
                listener.Stop();
                DropClient();
                Thread.Sleep(RestartDuration);
                if (_disposed)
                {
                    return;
                }
                _listener = new TcpListener(IPAddress.Loopback, Port);
                _listener.Start();
                StartAccepting();
            });
        }

        #endregion
    }
}
