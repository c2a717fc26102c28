// Stand-in for the desk card reader (a LEGIC advant 2000 reader module on a serial/USB link) with one
// card in its field. It is an IDevice: every frame the host sends ([LEN][payload][LRC]) is answered
// from the reader's own state (password, parameter objects, the card and its segments), in the frame
// layout the 014 commands parse. No hardware, no canned answers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Symelor.Shared.Drivers;

namespace Symelor.Stubs.CardReader
{
    /// <summary>
    /// One segment of the card: type byte, levels, stamp and data as the reader reports them.
    /// </summary>
    public sealed class StubSegment
    {
        public byte Type { get; set; }
        public byte FunctionLevel { get; set; }
        public byte Encryption { get; set; }
        public byte[] Stamp { get; set; } = new byte[0];
        public List<byte> Data { get; set; } = new List<byte>();
    }

    /// <summary>
    /// The card in the field.
    /// </summary>
    public sealed class StubCard
    {
        public byte RfStandard { get; set; } = 0x30;
        public byte[] Uid { get; set; } = { 0x01, 0x02, 0x03, 0x04 };
        public byte TxpType { get; set; }
        public byte FileSystemVersion { get; set; } = 0x21;
        public ushort ApplicationStorageSize { get; set; } = 1024;
        public List<StubSegment> Segments { get; } = new List<StubSegment>();
    }

    public sealed partial class DeskReaderStub : IDevice
    {
        // Status frame byte 5 values (SmState) and the reply codes used below.
        private const byte SmSysOk = 0x00;
        private const byte SmLocked = 0x4B;
        private const byte SelectUserKeyCode = 0xB4;

        private readonly List<byte> _rx = new List<byte>();
        private readonly BlockingCollection<List<byte>> _tx = new BlockingCollection<List<byte>>();
        private Thread _txThread;
        private bool _selected;
        private bool _superuser;
        private StubSegment _segment;

        public DeskReaderStub(StubCard card)
        {
            Card = card;
            Password = new byte[] { 0, 0, 0, 0 };
            Parameters = new Dictionary<int, byte[]>
            {
                // system info: serial number at 2..5, software version at 8..11, hardware at 12..15,
                // bootloader at 17..20
                [Key(0x00, 1)] = new byte[] { 0x01, 0x00, 0x00, 0x01, 0xE2, 0x40, 0x01, 0x03, 0x02, 0x01, 0x00, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, 0x01, 0x02, 0x00, 0x00 },
                // master timeout 720 minutes, none remaining
                [Key(0x12, 1)] = new byte[] { 0x02, 0xD0, 0x00, 0x00 },
                // RFID options: ISO 15693 on, ISO 14443A on with anticollision, LEGIC on, full power, other off
                [Key(0x05, 1)] = new byte[] { 0x80, 0xA0, 0x80, 0x00, 0x00 },
            };
            Requests = new List<byte[]>();
            Firmware = new List<byte>();
        }

        public event EventHandler<DeviceDataReceivedEventArgs> DataReceived;
        public event EventHandler<ErrorEventArgs> ErrorOccured;
        public event EventHandler<DeviceDriverStateEventArgs> DeviceDriverStateChanged;

        /// <summary>The card in the field, null when there is none.</summary>
        public StubCard Card { get; set; }

        public byte[] Password { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>Parameter objects by <see cref="Key"/>(oid, index), as B5 stores and B6 returns them.</summary>
        public Dictionary<int, byte[]> Parameters { get; }

        /// <summary>Firmware image received by the last download (BE packages).</summary>
        public List<byte> Firmware { get; }

        /// <summary>Every request payload received (without LEN and LRC), in order.</summary>
        public List<byte[]> Requests { get; }

        public DeviceDriverState DeviceDriverState { get; private set; } = DeviceDriverState.Closed;
        public bool IsOpen => DeviceDriverState == DeviceDriverState.Open;
        public IDriver Driver => null;
        public string Name => "Desk reader stand-in";

        public static int Key(byte oid, byte index) => (oid << 8) | index;

        public bool Open()
        {
            if (_txThread == null)
            {
                _txThread = new Thread(SendReplies) { IsBackground = true, Name = "Desk reader stand-in" };
                _txThread.Start();
            }

            DeviceDriverState = DeviceDriverState.Open;
            DeviceDriverStateChanged?.Invoke(this, new DeviceDriverStateEventArgs(DeviceDriverState));
            return true;
        }

        public void Close()
        {
            DeviceDriverState = DeviceDriverState.Closed;
            DeviceDriverStateChanged?.Invoke(this, new DeviceDriverStateEventArgs(DeviceDriverState));
        }

        public void Dispose()
        {
            _tx.CompleteAdding();
        }

        public bool Equals(IDevice other) => ReferenceEquals(this, other);

        /// <summary>
        /// Bytes from the host; each complete frame with a good LRC is answered on the reply thread.
        /// </summary>
        public void SendData(List<byte> data)
        {
            lock (_rx)
            {
                _rx.AddRange(data);
                while (_rx.Count > 0 && _rx.Count >= _rx[0] + 1)
                {
                    var frame = _rx.GetRange(0, _rx[0] + 1);
                    _rx.RemoveRange(0, frame.Count);
                    if (frame.Take(frame.Count - 1).Aggregate((byte)0, (a, b) => (byte)(a ^ b)) != frame[frame.Count - 1])
                    {
                        continue;
                    }

                    var request = frame.GetRange(1, frame.Count - 2).ToArray();
                    Requests.Add(request);
                    var reply = Answer(request);
                    if (reply != null)
                    {
                        _tx.Add(Wrap(reply));
                    }
                }
            }
        }

        private static List<byte> Wrap(List<byte> payload)
        {
            var frame = new List<byte> { (byte)(payload.Count + 1) };
            frame.AddRange(payload);
            frame.Add(frame.Aggregate((byte)0, (a, b) => (byte)(a ^ b)));
            return frame;
        }

        private void SendReplies()
        {
            foreach (var frame in _tx.GetConsumingEnumerable())
            {
                DataReceived?.Invoke(this, new DeviceDataReceivedEventArgs(frame));
            }
        }

        private List<byte> Status(byte statusState, byte smState)
        {
            byte txp = Card == null ? (byte)0x10 : (byte)0x30;
            return new List<byte> { 0x30, statusState, 0, 0, 0, smState, 0x01, txp };
        }

        private List<byte> Answer(byte[] r)
        {
            byte code = r[0];

            if (IsLocked && code != 0x02 && code != 0x30)
            {
                return Status(0x03, SmLocked);
            }

            switch (code)
            {
                case 0x01: // set password: 00 removed, 01 set
                    Password = r.Skip(1).ToArray();
                    return new List<byte> { code, (byte)(Password.All(b => b == 0) ? 0x00 : 0x01) };

                case 0x02: // unlock: 00 unlocked, 01 wrong password
                    bool match = r.Skip(1).SequenceEqual(Password);
                    if (match)
                    {
                        IsLocked = false;
                    }
                    return new List<byte> { code, (byte)(match ? 0x00 : 0x01) };

                case 0x03: // lock: 00 locked, 01 no password set
                    bool hasPassword = !Password.All(b => b == 0);
                    IsLocked = hasPassword;
                    return new List<byte> { code, (byte)(hasPassword ? 0x00 : 0x01) };

                case 0x14: // idle
                    _selected = false;
                    return new List<byte> { code, 0x00 };

                case 0x30: // status
                    return Status(0x00, IsLocked ? SmLocked : SmSysOk);

                case 0xB0: // search transponders
                    if (Card == null)
                    {
                        return new List<byte> { code, 0x00, 0x00 };
                    }
                    var found = new List<byte> { code, 0x00, 0x01, Card.RfStandard, (byte)Card.Uid.Length };
                    found.AddRange(Card.Uid);
                    return found;

                case 0xB1: // select transponder: TxpState FileSystemVersion EventState
                    _selected = Card != null && r[1] == Card.RfStandard && r.Skip(3).Take(r[2]).SequenceEqual(Card.Uid);
                    _segment = null;
                    return new List<byte> { code, (byte)(_selected ? 0x00 : 0x02), _selected ? Card.FileSystemVersion : (byte)0, 0x00 };

                case 0xB2:
                    return SearchSegment(r);

                case 0x9A:
                    return TxpInfo(r[1]);

                case SelectUserKeyCode: // 00 key present, 01 invalid key
                    return new List<byte> { code, (byte)(Parameters.ContainsKey(Key(0x41, r[1])) ? 0x00 : 0x01) };

                case 0xB5: // set parameter: oid idx mode idb len data
                    Parameters[Key(r[1], r[2])] = r.Skip(6).Take(r[5]).ToArray();
                    return new List<byte> { code, 0x00 };

                case 0xB6: // get parameter: oid idx idb
                    if (!Parameters.TryGetValue(Key(r[1], r[2]), out var value) && !TryGetEmptyRecord(r[1], r[2], out value))
                    {
                        return new List<byte> { code, 0x01 };
                    }
                    var parameter = new List<byte> { code, 0x00, (byte)value.Length };
                    parameter.AddRange(value);
                    return parameter;

                case 0xBA: // superuser mode
                    _superuser = true;
                    return new List<byte> { code, 0x00 };

                case 0xBD: // start download: st baud, then 24 bytes of reader identity (zero here)
                    var start = new List<byte> { code, (byte)(_superuser ? 0x00 : 0x01), r[2] };
                    start.AddRange(new byte[24]);
                    Firmware.Clear();
                    return start;

                case 0xBE: // download data: 00 stored, FF an empty package ends the download
                    if (r.Length == 1)
                    {
                        return new List<byte> { code, 0xFF };
                    }
                    Firmware.AddRange(r.Skip(1));
                    return new List<byte> { code, 0x00 };

                case 0xB7: // reset: status with answer-from-reset
                    _superuser = false;
                    _selected = false;
                    return Status(0x00, 0xF0);

                case 0xC0:
                    return Read(r);

                case 0xC1:
                    return Write(r);

                case 0xC3:
                    return AddMasterData();

                case 0xC4:
                    return DeleteMasterData(r[1]);

                case 0xC5:
                    return AddSegment(r);

                case 0xC6:
                    return RemoveSegment(r[1]);

                default: // unknown command
                    return Status(0x20, SmSysOk);
            }
        }

        private List<byte> SearchSegment(byte[] r)
        {
            if (!_selected)
            {
                return new List<byte> { 0xB2, 0x40, 0, 0, 0, 0 };
            }

            // The n-th segment (n = search number, 0 counts as 1) whose stamp starts with the
            // search string; an empty search string matches every segment.
            byte[] search = r[3] >= 2 ? r.Skip(6).Take(r[5]).ToArray() : new byte[0];
            // Only a search for any type (by number) also counts removed segments.
            var matches = Card.Segments.Where(s => s.Stamp.Take(search.Length).SequenceEqual(search) && (IsAnyType(r[2]) || !IsDeleted(s))).ToList();
            int n = Math.Max((int)r[1], 1);
            if (n > matches.Count)
            {
                _segment = null;
                return new List<byte> { 0xB2, 0x70, 0, 0, 0, 0 };
            }

            _segment = matches[n - 1];
            byte number = (byte)(Card.Segments.IndexOf(_segment) + 1);
            // The reply names the segment type that was searched for; a search for any or an
            // undefined type gets the segment's own type.
            return new List<byte> { 0xB2, 0x00, number, IsAnyType(r[2]) || r[2] == UndefinedSegment ? _segment.Type : r[2], _segment.FunctionLevel, (byte)_segment.Stamp.Length };
        }

        private List<byte> TxpInfo(byte infoType)
        {
            var data = new List<byte>();
            if (!_selected)
            {
                return new List<byte> { 0x9A, 0x40, 0x00 };
            }

            if (infoType == 0x01)
            {
                data.AddRange(new byte[] { Card.RfStandard, Card.TxpType, 0x00, (byte)Card.Uid.Length });
                data.AddRange(Card.Uid);
            }
            else if (infoType == 0x02)
            {
                data.AddRange(new byte[] { 0x00, Card.Uid[0], 0x01, 0x00, (byte)(Card.ApplicationStorageSize >> 8), (byte)Card.ApplicationStorageSize, 0x00 });
            }
            else if (infoType == 0x03 && _segment != null)
            {
                int length = _segment.Stamp.Length + _segment.Data.Count;
                bool last = Card.Segments.LastOrDefault() == _segment;
                data.AddRange(new byte[] { (byte)(length >> 8), (byte)length, (byte)(IsDeleted(_segment) ? 0 : 1), (byte)(last ? 1 : 0), 0x00, _segment.Type, _segment.Encryption });
                data.AddRange(new byte[] { 0x01, _segment.FunctionLevel, (byte)(_segment.Data.Count >> 8), (byte)_segment.Data.Count, 0, 0, 0, 0, (byte)_segment.Stamp.Length });
                data.AddRange(_segment.Stamp);
            }
            else
            {
                return new List<byte> { 0x9A, 0x40, 0x00 };
            }

            var reply = new List<byte> { 0x9A, 0x00, (byte)data.Count };
            reply.AddRange(data);
            return reply;
        }

        private List<byte> Read(byte[] r)
        {
            int address = (r[5] << 8) | r[6];
            int length = r[7];
            if (_segment == null || address + length > _segment.Data.Count)
            {
                return new List<byte> { 0xC0, 0x02, 0x00 };
            }

            var reply = new List<byte> { 0xC0, 0x00, (byte)length };
            reply.AddRange(_segment.Data.GetRange(address, length));
            return reply;
        }

        private List<byte> Write(byte[] r)
        {
            int address = (r[4] << 8) | r[5];
            int length = r[6];
            if (_segment == null || address + length > _segment.Data.Count)
            {
                return new List<byte> { 0xC1, 0x01 };
            }

            for (int i = 0; i < length; i++)
            {
                _segment.Data[address + i] = r[7 + i];
            }

            return new List<byte> { 0xC1, 0x00 };
        }
    }
}
