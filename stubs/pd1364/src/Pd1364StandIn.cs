// Stand-in for the PD1364 programming device (the "Programmer V3") as SmartCom reaches it over USB.
// It listens on 127.0.0.1 for the connections that the FTD2XX.dll stand-in (stubs/ftd2xx) opens for
// a device named in FTD2XX_STUB_DEVICES (serial number 86208620 makes it a PD1364 for SmartCom),
// one connection per open of the USB device; its state outlives the connections.
// It answers from its own state:
//  - the AT dialogue (AT, ATE0, ATI0 = firmware version, ATI1 = firmware CRC, AT&S, AT**1 = start the
//    boot loader), lines ended by CR LF;
//  - frames (0x7E flags, 0x7D escapes, type, length, payload, CRC-16/X.25): SETUP, DISC, NULL (it
//    also sends NULL keep-alives), NC and ACK, with a CRC-error ACK for a broken frame and a resend of
//    its last frame on a CRC-error ACK;
//  - the signals of a small memory card: key plans, files by key plan, type and name read and
//    written through channels and found by index (with the device id, version and login master of
//    the file's header and a FAT name of the card), parameters by source, type and index (an
//    unwritten pool parameter reads as zero or an empty string; the firmware source gives the
//    version and the checksum that ATI0 and ATI1 answer) and clock, and the media on the reader,
//    reported with the session key of the SETUP salt;
//  - in boot loader mode an XMODEM-CRC receiver ('C', SOH/STX blocks, ACK/NAK, EOT) whose image
//    becomes the firmware; its "KEF_" version string becomes the version ATI0 answers.
// Other signals are answered with status NotSupported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Security;

namespace Symelor.Stubs.Pd1364
{
    public sealed class Pd1364StandIn : IDisposable
    {
        private const byte Flag = 0x7E;
        private const byte Escape = 0x7D;
        private const byte TypeLegic = 3;
        private const byte TypeManagement = 0x80;
        private const byte TypeSignal = 66;
        private const byte TypeDirectSignal = 98;
        private const ushort StatusOk = 0x0002;
        private const ushort StatusError = 0x0003;
        private const ushort StatusNotSupported = 0x0005;
        private const ushort MaxPayload = 0x017E;

        private readonly object _Lock = new object();
        private readonly TcpListener _Listener;
        private readonly Thread _AcceptThread;
        private readonly Timer _Ticker;
        private NetworkStream _Stream;
        private bool _Disposed;

        // receive state of the current connection
        private readonly List<byte> _Frame = new List<byte>();
        private bool _InFrame;
        private readonly StringBuilder _Line = new StringBuilder();
        private byte[] _LastSent;

        // device state
        private bool _Connected;
        private bool _BootLoader;
        private readonly List<byte> _Image = new List<byte>();
        private byte _ExpectedBlock;
        private ErZeQuattro _SessionCrypto;
        private readonly Dictionary<string, string> _Keyplans = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _Files = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, string> _FatNames = new Dictionary<string, string>();
        private readonly Dictionary<ushort, OpenFile> _Channels = new Dictionary<ushort, OpenFile>();
        private ushort _NextChannel = 1;
        private uint _CardTimestamp = 1;
        private readonly Dictionary<string, byte[]> _Params = new Dictionary<string, byte[]>();
        // size of an unwritten pool parameter by type: byte, ushort, uint, string (its NUL)
        private static readonly Dictionary<byte, int> ErasedSizes = new Dictionary<byte, int> { { 0x00, 1 }, { 0x01, 2 }, { 0x02, 4 }, { 0x10, 1 } };
        private TimeSpan _ClockOffset = TimeSpan.Zero;
        private readonly List<byte[]> _Media = new List<byte[]>();

        private sealed class OpenFile
        {
            public string Key;
            public bool Write;
            public List<byte> Data;
        }

        public Pd1364StandIn(string firmwareVersion)
        {
            FirmwareVersion = firmwareVersion;
            // a formatted card holds the default key plan
            _Keyplans["KEYPLAN"] = "KEYPLAN";
            _Listener = new TcpListener(IPAddress.Loopback, 0);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _AcceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "PD1364 stand-in" };
            _AcceptThread.Start();
            _Ticker = new Timer(Tick, null, 1000, 1000);
        }

        public int Port { get; private set; }

        public string FirmwareVersion { get; private set; }

        /// <summary>The image of the last completed XMODEM transfer, as received (with padding).</summary>
        public byte[] Firmware { get; private set; }

        /// <summary>Frames of this device that the PC refused with a CRC-error ACK.</summary>
        public int RefusedFrames { get; private set; }

        /// <summary>Frames of the PC that arrived twice in a row (resent).</summary>
        public int ResentFramesReceived { get; private set; }

        /// <summary>Number of the next outgoing frames to send with a broken CRC.</summary>
        public int CorruptNextFrames { get; set; }

        /// <summary>Number of the next incoming signal frames to refuse as if their CRC were broken.</summary>
        public int RefuseNextFrames { get; set; }

        /// <summary>True while a data link session (SETUP up to DISC or the end of the connection) is up.</summary>
        public bool Connected
        {
            get { lock (_Lock) return _Connected; }
        }

        /// <summary>True while the PC holds the USB device open.</summary>
        public bool Attached
        {
            get { lock (_Lock) return _Stream != null; }
        }

        /// <summary>Puts a medium on the reader (type, technology and UID as the PD reports them) in place of the one of its technology.</summary>
        public void PutMedium(byte mediaType, byte technology, byte[] uid)
        {
            lock (_Lock)
            {
                _Media.RemoveAll(m => m[1] == technology);
                _Media.Add(new[] { mediaType, technology, (byte)uid.Length }.Concat(uid).ToArray());
            }
        }

        public byte[] GetFile(string keyplan, byte fileType, string name)
        {
            lock (_Lock)
            {
                byte[] data;
                return _Files.TryGetValue(FileKey(keyplan, fileType, name), out data) ? data : null;
            }
        }

        public void Dispose()
        {
            lock (_Lock)
            {
                _Disposed = true;
                _Ticker.Dispose();
                _Listener.Stop();
                if (_Stream != null)
                {
                    _Stream.Close();
                }
            }
        }

        #region connection

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                NetworkStream stream = client.GetStream();
                lock (_Lock)
                {
                    if (_Stream != null)
                    {
                        _Stream.Close();
                    }
                    _Stream = stream;
                    _Frame.Clear();
                    _InFrame = false;
                    _Line.Clear();
                    // a new USB connection starts outside a data link session
                    _Connected = false;
                }
                new Thread(() => ReadLoop(client, stream)) { IsBackground = true, Name = "PD1364 stand-in connection" }.Start();
            }
        }

        private void ReadLoop(TcpClient client, NetworkStream stream)
        {
            byte[] buffer = new byte[4096];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (_Lock)
                    {
                        if (stream != _Stream)
                        {
                            break;
                        }
                        for (int i = 0; i < count; i++)
                        {
                            if (_BootLoader)
                            {
                                ReceiveXmodem(buffer[i]);
                            }
                            else
                            {
                                Receive(buffer[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // connection closed
            }
            client.Close();
            lock (_Lock)
            {
                if (stream == _Stream)
                {
                    _Stream = null;
                    _Connected = false;
                }
            }
        }

        private void Send(byte[] data)
        {
            try
            {
                if (_Stream != null)
                {
                    _Stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception)
            {
                // the PC closed the connection
            }
        }

        private void SendLine(string line)
        {
            Send(Encoding.ASCII.GetBytes(line + "\r\n"));
        }

        /// <summary>
        /// Once a second: the boot loader asks for a transfer with 'C' until the first block comes;
        /// a connected session gets a NULL frame every 10 s.
        /// </summary>
        private void Tick(object state)
        {
            lock (_Lock)
            {
                if (_Disposed || _Stream == null)
                {
                    return;
                }
                if (_BootLoader && _ExpectedBlock == 1 && _Image.Count == 0)
                {
                    Send(new[] { (byte)'C' });
                }
                else if (_Connected && DateTime.Now.Second % 10 == 0)
                {
                    SendFrame(TypeManagement, new byte[] { 0x04 });
                }
            }
        }

        #endregion

        #region text and frames

        private void Receive(byte value)
        {
            if (value == Flag)
            {
                if (_InFrame && _Frame.Count > 0)
                {
                    byte[] frame = _Frame.ToArray();
                    _Frame.Clear();
                    _InFrame = false;
                    HandleFrame(frame);
                }
                else
                {
                    _InFrame = true;
                    _Frame.Clear();
                }
                return;
            }
            if (_InFrame)
            {
                _Frame.Add(value);
                return;
            }
            _Line.Append((char)value);
            if (_Line.Length >= 2 && _Line[_Line.Length - 2] == '\r' && _Line[_Line.Length - 1] == '\n')
            {
                string line = _Line.ToString(0, _Line.Length - 2).Trim();
                _Line.Clear();
                if (line.Length > 0)
                {
                    HandleLine(line);
                }
            }
        }

        private void HandleLine(string line)
        {
            string command = line.ToUpperInvariant();
            if (command == "AT" || command == "ATE0" || command.StartsWith("AT&S"))
            {
                SendLine("OK");
            }
            else if (command == "ATI0")
            {
                SendLine(FirmwareVersion);
                SendLine("OK");
            }
            else if (command == "ATI1")
            {
                SendLine(FirmwareChecksum.ToString("X4"));
                SendLine("OK");
            }
            else if (command == "AT**1")
            {
                _BootLoader = true;
                _Image.Clear();
                _ExpectedBlock = 1;
            }
            else
            {
                SendLine("ERROR");
            }
        }

        private ushort FirmwareChecksum
        {
            get { return Crc16X25(Firmware ?? Encoding.ASCII.GetBytes(FirmwareVersion), 0, Firmware == null ? FirmwareVersion.Length : Firmware.Length); }
        }

        private static ushort Crc16X25(byte[] data, int offset, int count)
        {
            int crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
                }
            }
            return (ushort)~crc;
        }

        private void HandleFrame(byte[] escaped)
        {
            List<byte> body = new List<byte>();
            for (int i = 0; i < escaped.Length; i++)
            {
                if (escaped[i] == Escape && i + 1 < escaped.Length)
                {
                    body.Add((byte)(escaped[++i] ^ 0x20));
                }
                else
                {
                    body.Add(escaped[i]);
                }
            }
            byte[] frame = body.ToArray();
            if (frame.Length < 5)
            {
                return;
            }
            byte type = frame[0];
            int length = frame[1] | (frame[2] << 8);
            bool valid = frame.Length == length + 5
                && Crc16X25(frame, 0, length + 3) == (frame[length + 3] | (frame[length + 4] << 8));
            if ((type == TypeSignal || type == TypeDirectSignal) && valid && RefuseNextFrames > 0)
            {
                RefuseNextFrames--;
                _LastReceived = frame;
                valid = false;
            }
            if (!valid)
            {
                if (type == TypeManagement || type == TypeSignal || type == TypeDirectSignal)
                {
                    SendAck(2);
                }
                return;
            }
            byte[] payload = new byte[length];
            Array.Copy(frame, 3, payload, 0, length);
            if (_LastReceived != null && _LastReceived.SequenceEqual(frame) && type != TypeManagement)
            {
                ResentFramesReceived++;
            }
            _LastReceived = frame;

            switch (type)
            {
                case TypeManagement:
                    HandleManagement(payload);
                    break;
                case TypeSignal:
                    SendAck(1);
                    HandleSignal(TypeSignal, payload);
                    break;
                case TypeDirectSignal:
                    HandleSignal(TypeDirectSignal, payload);
                    break;
                case TypeLegic:
                    // no LEGIC reader behind this stand-in: the data is dropped
                    break;
            }
        }

        private byte[] _LastReceived;

        private void SendFrame(byte type, byte[] payload)
        {
            byte[] body = new byte[payload.Length + 5];
            body[0] = type;
            body[1] = (byte)payload.Length;
            body[2] = (byte)(payload.Length >> 8);
            Array.Copy(payload, 0, body, 3, payload.Length);
            ushort crc = Crc16X25(body, 0, payload.Length + 3);
            body[payload.Length + 3] = (byte)crc;
            body[payload.Length + 4] = (byte)(crc >> 8);
            bool managementAck = type == TypeManagement && payload[0] == 0x01;
            if (!managementAck)
            {
                _LastSent = (byte[])body.Clone();
            }
            if (CorruptNextFrames > 0 && !managementAck)
            {
                CorruptNextFrames--;
                body[payload.Length + 3] ^= 0xFF;
            }
            SendBody(body);
        }

        private void SendBody(byte[] body)
        {
            List<byte> wire = new List<byte> { Flag };
            foreach (byte b in body)
            {
                if (b == Flag || b == Escape)
                {
                    wire.Add(Escape);
                    wire.Add((byte)(b ^ 0x20));
                }
                else
                {
                    wire.Add(b);
                }
            }
            wire.Add(Flag);
            Send(wire.ToArray());
        }

        private void SendAck(byte value)
        {
            SendFrame(TypeManagement, new byte[] { 0x01, value });
        }

        private void HandleManagement(byte[] payload)
        {
            if (payload.Length == 0)
            {
                return;
            }
            switch (payload[0])
            {
                case 0x01: // ACK
                    if (payload.Length > 1 && payload[1] != 1 && _LastSent != null)
                    {
                        RefusedFrames++;
                        SendBody(_LastSent);
                    }
                    break;
                case 0x02: // SETUP: pdInfo(2) frameLength(2) protocols(2) version(2) salt(8)
                    if (payload.Length >= 17)
                    {
                        byte[] salt = new byte[8];
                        Array.Copy(payload, 9, salt, 0, 8);
                        _SessionCrypto = new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), salt));
                        ushort protocols = (ushort)(payload[5] | (payload[6] << 8));
                        _Connected = true;
                        // protocols as asked, maximal payload (its low byte is a flag, so the frame carries an escape), keep-alive 1 x 30 s, protocol 4.1
                        SendFrame(TypeManagement, new byte[] { 0x02, (byte)protocols, (byte)(protocols >> 8), MaxPayload & 0xFF, MaxPayload >> 8, 0x02, 0x00, 4, 1 });
                    }
                    break;
                case 0x03: // DISC
                    SendAck(1);
                    _Connected = false;
                    _SessionCrypto = null;
                    break;
                case 0x04: // NULL
                case 0x05: // NC
                    SendAck(1);
                    break;
            }
        }

        #endregion

        #region signals

        private static ushort U16(byte[] data, int index)
        {
            return (ushort)(data[index] | (data[index + 1] << 8));
        }

        private static uint U32(byte[] data, int index)
        {
            return (uint)(data[index] | (data[index + 1] << 8) | (data[index + 2] << 16) | (data[index + 3] << 24));
        }

        private static string Text(byte[] data, int index, int length)
        {
            int end = index;
            while (end < index + length && end < data.Length && data[end] != 0)
            {
                end++;
            }
            return Encoding.GetEncoding("ISO-8859-1").GetString(data, index, end - index);
        }

        private static void Put(List<byte> data, ushort value)
        {
            data.Add((byte)value);
            data.Add((byte)(value >> 8));
        }

        private static void Put(List<byte> data, uint value)
        {
            Put(data, (ushort)value);
            Put(data, (ushort)(value >> 16));
        }

        private static void Put(List<byte> data, string text, int size)
        {
            byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(text ?? "");
            for (int i = 0; i < size; i++)
            {
                data.Add(i < bytes.Length && i < size - 1 ? bytes[i] : (byte)0);
            }
        }

        private static string FileKey(string keyplan, byte fileType, string name)
        {
            return keyplan.ToUpperInvariant() + "|" + fileType + "|" + name;
        }

        /// <summary>
        /// Device id(1), version(1) and login master (type(1) uid(4) technology(1), kept encrypted
        /// with the file's salt) from the header block of a file; zeros where the file has none.
        /// </summary>
        private static byte[] HeaderInfo(byte[] file)
        {
            byte[] info = new byte[8];
            byte[] salt = null;
            if (file.Length < 4 || U16(file, 0) != Definitions.FT_HEADER)
            {
                return info;
            }
            int end = Math.Min(file.Length, 4 + U16(file, 2) * 2);
            for (int i = 4; i + 4 <= end; i += 6 + U16(file, i + 2) * 2)
            {
                byte[] value = file.Skip(i + 4).Take(U16(file, i + 2) * 2).ToArray();
                if (U16(file, i) == Definitions.FT_DEVICE_ID && value.Length >= 2)
                {
                    Array.Copy(value, 0, info, 0, 2);
                }
                else if (U16(file, i) == Definitions.FT_SALT)
                {
                    salt = value;
                }
                else if (U16(file, i) == Definitions.FT_LOGIN_MASTER && salt != null && value.Length >= 6)
                {
                    Array.Copy(new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), salt)).Crypt(value), 0, info, 2, 6);
                }
            }
            return info;
        }

        private void HandleSignal(byte frameType, byte[] payload)
        {
            if (payload.Length < 6)
            {
                return;
            }
            ushort command = U16(payload, 0);
            int length = U16(payload, 4);
            byte[] data = new byte[Math.Min(length, payload.Length - 6)];
            Array.Copy(payload, 6, data, 0, data.Length);
            List<byte> answer = new List<byte>();
            ushort status = Execute(command, data, answer);
            List<byte> reply = new List<byte>();
            Put(reply, command);
            Put(reply, status);
            Put(reply, (ushort)answer.Count);
            reply.AddRange(answer);
            SendFrame(frameType, reply.ToArray());
        }

        private ushort Execute(ushort command, byte[] data, List<byte> answer)
        {
            switch (command)
            {
                case 0x0101: // EnableMediaEvents
                case 0x0102: // EnableCfEvents
                    return StatusOk;

                case 0x0301: // DriveGetInfo
                {
                    uint used = (uint)_Files.Values.Sum(f => f.Length);
                    answer.Add(1);
                    Put(answer, 0x01000000u);
                    Put(answer, 0x01000000u - used);
                    Put(answer, used);
                    Put(answer, 0u);
                    Put(answer, "PD1364", 9);
                    return StatusOk;
                }

                case 0x0303: // DriveGetKeyplanList
                {
                    int index = U16(data, 0);
                    if (index >= _Keyplans.Count)
                    {
                        return StatusError;
                    }
                    KeyValuePair<string, string> keyplan = _Keyplans.ElementAt(index);
                    Put(answer, (ushort)_Keyplans.Count);
                    Put(answer, keyplan.Key, 13);
                    Put(answer, keyplan.Value, 21);
                    return StatusOk;
                }

                case 0x0304: // DriveGetTimeStamp
                    Put(answer, _CardTimestamp);
                    return StatusOk;

                case 0x0313: // KeyplanGetFileNb: fileType(1) keyplan(13)
                {
                    string prefix = Text(data, 1, 13).ToUpperInvariant() + "|" + data[0] + "|";
                    Put(answer, (ushort)_Files.Keys.Count(k => k.StartsWith(prefix)));
                    return StatusOk;
                }

                case 0x0314: // KeyplanCreate: keyplan(13) designation(21)
                    if (_Keyplans.ContainsKey(Text(data, 0, 13)))
                    {
                        return StatusError;
                    }
                    _Keyplans[Text(data, 0, 13)] = Text(data, 13, 21);
                    _CardTimestamp++;
                    return StatusOk;

                case 0x0315: // KeyplanRemove: keyplan(13)
                {
                    string keyplan = Text(data, 0, 13);
                    string prefix = keyplan.ToUpperInvariant() + "|";
                    foreach (string key in _Files.Keys.Where(k => k.StartsWith(prefix)).ToList())
                    {
                        _Files.Remove(key);
                    }
                    _CardTimestamp++;
                    return _Keyplans.Remove(keyplan) ? StatusOk : StatusError;
                }

                case 0x0321: // FileFind: fileType(1) index(2) keyplan(13)
                {
                    string prefix = Text(data, 3, 13).ToUpperInvariant() + "|" + data[0] + "|";
                    List<string> found = _Files.Keys.Where(k => k.StartsWith(prefix)).ToList();
                    if (U16(data, 1) >= found.Count)
                    {
                        return StatusError;
                    }
                    string key = found[U16(data, 1)];
                    Put(answer, (ushort)found.Count);
                    answer.Add(data[0]);
                    answer.AddRange(HeaderInfo(_Files[key]));
                    Put(answer, (uint)_Files[key].Length);
                    Put(answer, _FatNames[key], 13);
                    Put(answer, key.Substring(prefix.Length), 33);
                    return StatusOk;
                }

                case 0x0322: // FileOpen: access(1) fileType(1) name(33) keyplan(21)
                {
                    string keyplan = Text(data, 35, 21);
                    string key = FileKey(keyplan, data[1], Text(data, 2, 33));
                    bool write = data[0] == 0;
                    byte[] content;
                    if (!write && !_Files.TryGetValue(key, out content))
                    {
                        return StatusError;
                    }
                    if (write && !_Keyplans.ContainsKey(keyplan))
                    {
                        _Keyplans[keyplan] = keyplan;
                    }
                    if (write && !_FatNames.ContainsKey(key))
                    {
                        bool actuator = data[1] == (byte)Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG || data[1] == (byte)Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL;
                        _FatNames[key] = (0x10000000 + _FatNames.Count).ToString("X") + (actuator ? ".ACT" : ".NIX");
                    }
                    ushort channel = _NextChannel++;
                    _Channels[channel] = new OpenFile { Key = key, Write = write, Data = write ? new List<byte>() : new List<byte>(_Files[key]) };
                    Put(answer, channel);
                    Put(answer, (uint)_Channels[channel].Data.Count);
                    return StatusOk;
                }

                case 0x0204: // LinearWrite: channel(2) start(4) length(2) data
                {
                    OpenFile file;
                    ushort channel = U16(data, 0);
                    int start = (int)U32(data, 2);
                    int count = U16(data, 6);
                    if (!_Channels.TryGetValue(channel, out file) || !file.Write || data.Length < 8 + count)
                    {
                        return StatusError;
                    }
                    while (file.Data.Count < start + count)
                    {
                        file.Data.Add(0);
                    }
                    for (int i = 0; i < count; i++)
                    {
                        file.Data[start + i] = data[8 + i];
                    }
                    Put(answer, channel);
                    Put(answer, (ushort)count);
                    return StatusOk;
                }

                case 0x0203: // LinearRead: channel(2) start(4) length(2)
                {
                    OpenFile file;
                    ushort channel = U16(data, 0);
                    int start = (int)U32(data, 2);
                    int count = U16(data, 6);
                    if (!_Channels.TryGetValue(channel, out file) || start > file.Data.Count)
                    {
                        return StatusError;
                    }
                    count = Math.Min(count, file.Data.Count - start);
                    Put(answer, channel);
                    Put(answer, (ushort)count);
                    answer.AddRange(file.Data.Skip(start).Take(count));
                    return StatusOk;
                }

                case 0x0323: // FileClose: channel(2)
                {
                    OpenFile file;
                    ushort channel = U16(data, 0);
                    if (!_Channels.TryGetValue(channel, out file))
                    {
                        return StatusError;
                    }
                    _Channels.Remove(channel);
                    if (file.Write)
                    {
                        _Files[file.Key] = file.Data.ToArray();
                        _CardTimestamp++;
                    }
                    Put(answer, channel);
                    return StatusOk;
                }

                case 0x0324: // FileDelete: fileType(1) name(33) keyplan(21)
                    _CardTimestamp++;
                    return _Files.Remove(FileKey(Text(data, 34, 21), data[0], Text(data, 1, 33))) ? StatusOk : StatusError;

                case 0x0401: // ParamGet: source(1) type(1) index(2); the reply starts with the type
                {
                    byte[] value;
                    int size;
                    answer.Add(data[1]);
                    if (data[0] == 1)
                    {
                        DateTime now = DateTime.UtcNow + _ClockOffset;
                        answer.AddRange(new[] { (byte)now.Day, (byte)now.Month, (byte)now.Year, (byte)(now.Year >> 8), (byte)now.Hour, (byte)now.Minute, (byte)now.Second });
                        return StatusOk;
                    }
                    if (data[0] == 2 && U16(data, 2) == 0 && (data[1] == 0x10 || data[1] == 0x01))
                    {
                        if (data[1] == 0x10)
                        {
                            Put(answer, FirmwareVersion, FirmwareVersion.Length + 1);
                        }
                        else
                        {
                            Put(answer, FirmwareChecksum);
                        }
                        return StatusOk;
                    }
                    if (_Params.TryGetValue(data[0] + "|" + data[1] + "|" + U16(data, 2), out value))
                    {
                        answer.AddRange(value);
                        return StatusOk;
                    }
                    if (data[0] == 0 && ErasedSizes.TryGetValue(data[1], out size))
                    {
                        answer.AddRange(new byte[size]);
                        return StatusOk;
                    }
                    return StatusError;
                }

                case 0x0402: // ParamSet: source(1) type(1) index(2) value
                    if (data[0] == 1 && data.Length >= 11)
                    {
                        DateTime set = new DateTime(data[6] | (data[7] << 8), data[5], data[4], data[8], data[9], data[10], DateTimeKind.Utc);
                        _ClockOffset = set - DateTime.UtcNow;
                        return StatusOk;
                    }
                    _Params[data[0] + "|" + data[1] + "|" + U16(data, 2)] = data.Skip(4).ToArray();
                    return StatusOk;

                case 0x0501: // MediaGetInfo: encrypted count(2) and type(1) technology(1) uidLength(1) uid per medium
                {
                    if (_SessionCrypto == null)
                    {
                        return StatusError;
                    }
                    List<byte> media = new List<byte>();
                    Put(media, (ushort)_Media.Count);
                    foreach (byte[] medium in _Media)
                    {
                        media.AddRange(medium);
                    }
                    answer.AddRange(_SessionCrypto.Crypt(media.ToArray()));
                    return StatusOk;
                }

                default:
                    return StatusNotSupported;
            }
        }

        #endregion

        #region boot loader

        private void ReceiveXmodem(byte value)
        {
            _Block.Add(value);
            byte first = _Block[0];
            if (first == 0x04) // EOT: the image is complete
            {
                _Block.Clear();
                Send(new byte[] { 0x06 });
                Firmware = _Image.ToArray();
                string image = Encoding.ASCII.GetString(Firmware);
                int version = image.IndexOf("KEF_", StringComparison.Ordinal);
                if (version >= 0 && version + 11 <= image.Length)
                {
                    FirmwareVersion = image.Substring(version, 11);
                }
                _BootLoader = false;
                return;
            }
            if (first == 0x18) // CAN
            {
                _Block.Clear();
                _BootLoader = false;
                return;
            }
            if (first != 0x01 && first != 0x02)
            {
                _Block.Clear();
                return;
            }
            int size = first == 0x02 ? 1024 : 128;
            if (_Block.Count < size + 5)
            {
                return;
            }
            byte[] block = _Block.ToArray();
            _Block.Clear();
            ushort crc = (ushort)((block[size + 3] << 8) | block[size + 4]);
            bool good = block[2] == (byte)~block[1] && crc == Crc16Xmodem(block, 3, size);
            if (good && block[1] == _ExpectedBlock)
            {
                _Image.AddRange(block.Skip(3).Take(size));
                _ExpectedBlock++;
            }
            else if (!(good && block[1] == (byte)(_ExpectedBlock - 1)))
            {
                Send(new byte[] { 0x15 }); // NAK
                return;
            }
            Send(new byte[] { 0x06 }); // ACK (also for a repeated block)
        }

        private readonly List<byte> _Block = new List<byte>();

        private static ushort Crc16Xmodem(byte[] data, int offset, int count)
        {
            int crc = 0;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i] << 8;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1;
                }
            }
            return (ushort)crc;
        }

        #endregion
    }
}
