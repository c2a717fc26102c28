// Stand-in for an actuator (a lock) within the PD1460 programmer's reach, and for the programmer's
// services that carry 015's actuator calls to it: the remote-actuator service (SAPI 0x2B: connect,
// info, clock, export and import of its files, its ZigBee radio) and the actuator firmware transfer
// (user interface service, opcode 0x12). The actuator answers from its own state; a configuration
// exported to it gives it that file header's name, key plan name, GUID and hash. Numbers the 015
// code does not fix (device id, battery voltages, versions, ZigBee values, answers on failure) are
// this stand-in's own choice.
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace Pd1460StandIn
{
    public class StandInActuator
    {
        private readonly Stopwatch _clockRunning = new Stopwatch();
        private uint _clockBase;

        /// <summary>
        /// Whether the actuator is within the programmer's reach.
        /// </summary>
        public bool IsInRange { get; set; } = true;
        public bool IsConnected { get; internal set; }
        public ushort DeviceId { get; set; } = 0x0A21;
        public uint SerialNumber { get; set; } = 1460001;
        public string Name { get; set; } = "Door";
        public string KeyPlanName { get; set; } = string.Empty;
        public Guid Guid { get; set; } = new Guid("3B1F0C9E-2D4A-4C7B-9E51-6A0D2F8C1E47");
        public int ConfigurationHash { get; set; }

        /// <summary>
        /// 2: full access (the actuator is in programming mode), 1 restricted, 0 none.
        /// </summary>
        public byte AccessLevel { get; set; } = 2;
        public byte[] ProgrammingMasterUid { get; set; } = new byte[10];
        public ushort KeyPlanId { get; set; }
        public ushort ActuatorId { get; set; }
        public uint InfoData { get; set; }

        /// <summary>
        /// 12 characters, as the firmware transfer sends a version.
        /// </summary>
        public string FirmwareVersion { get; set; } = "ACT-01.20NAA";
        public byte Line { get; set; } = 0x01;

        /// <summary>
        /// Battery voltages in mV: actual, low, full; type CR123A, two of them.
        /// </summary>
        public ushort[] Battery { get; set; } = { 3000, 2400, 3200 };
        public byte BatteryType { get; set; } = 0x08;
        public byte BatteryQuantity { get; set; } = 2;
        public short UtcOffset { get; set; }

        /// <summary>
        /// Daylight saving time block: mode (0 none, 1 rule, 2 fixed) and 16 bytes of rules or times.
        /// </summary>
        public byte[] DaylightSavingTime { get; set; } = new byte[17];

        /// <summary>
        /// The configuration file it runs on (.BMC), null until one is exported to it.
        /// </summary>
        public byte[] Configuration { get; set; }

        /// <summary>
        /// Its trace-back file (.BMT), null while it has none.
        /// </summary>
        public byte[] TraceBack { get; set; }

        /// <summary>
        /// ZigBee radio: join status (0 standalone, 3 commissioned), the channel of a network within
        /// reach (null: none) and the link to it.
        /// </summary>
        public byte ZigBeeStatus { get; set; }
        public byte? NetworkChannel { get; set; } = 15;
        public sbyte Rssi { get; set; } = -60;
        public byte Lqi { get; set; } = 200;
        public byte[] ZigBeeSerial { get; set; } = { 0x00, 0x0D, 0x6F, 0x00, 0x01, 0x46, 0x00, 0x01 };

        /// <summary>
        /// Seconds since 2000-01-01; null until it is set, then it runs on.
        /// </summary>
        public uint? Clock
        {
            get { return _clockRunning.IsRunning ? _clockBase + (uint)_clockRunning.Elapsed.TotalSeconds : (uint?)null; }
            set { _clockBase = value ?? 0; if (value == null) _clockRunning.Reset(); else _clockRunning.Restart(); }
        }
    }

    public partial class Pd1460Device
    {
        public StandInActuator Actuator { get; } = new StandInActuator();

        private void AnswerRemoteActuator(TcpClient client, byte op, byte[] request)
        {
            const byte sapi = 0x2B;
            var actuator = Actuator;
            switch (op)
            {
                case 0x00:
                    actuator.IsConnected = actuator.IsInRange;
                    Send(client, sapi, 0x01, actuator.IsConnected ? (byte)0x00 : (byte)0x02);
                    return;
                case 0x02:
                    actuator.IsConnected = false;
                    Send(client, sapi, 0x03, 0x00);
                    return;
            }
            // Final answers: info, export, import, trace-back import, clock, ZigBee info, join, leave.
            byte answer = op == 0x08 ? (byte)0x0A : op == 0x0B ? (byte)0x0D : op == 0x0E ? (byte)0x12 : (byte)(op + 1);
            if (!actuator.IsConnected || !actuator.IsInRange)
            {
                Send(client, sapi, answer, 0x02);
                return;
            }
            switch (op)
            {
                case 0x06:
                    Send(client, sapi, Concat(answer, 0x00, actuator.DeviceId, actuator.Battery[0], actuator.Battery[1], actuator.Battery[2],
                        0x01, actuator.Clock == null ? 0x00 : 0x01, (ushort)actuator.UtcOffset, actuator.DaylightSavingTime, actuator.Clock ?? 0u, Clock,
                        Fixed(actuator.FirmwareVersion, 13), actuator.SerialNumber, Fixed(actuator.Name, 32), Fixed(actuator.KeyPlanName, 13),
                        actuator.Guid.ToByteArray(), (uint)actuator.ConfigurationHash, actuator.AccessLevel, actuator.ProgrammingMasterUid,
                        actuator.KeyPlanId, actuator.ActuatorId, actuator.InfoData, actuator.BatteryType, actuator.BatteryQuantity));
                    break;
                case 0x08:
                    {
                        // The programmer sends the key plan's configuration file of that actuator id.
                        ushort keyPlanId = ReadUInt16(request, 1), actuatorId = ReadUInt16(request, 3);
                        var file = FileSystem.Resolve(string.Format("/KEYPLAN/{0:X4}/{1:X4}.BMC", keyPlanId, actuatorId));
                        if (file == null || file.IsDirectory)
                        {
                            Send(client, sapi, answer, 0x06);
                            break;
                        }
                        actuator.Configuration = (byte[])file.Data.Clone();
                        var header = HeaderOf(file.Data);
                        actuator.Name = header.Name ?? string.Empty;
                        actuator.KeyPlanName = header.KeyPlanName ?? string.Empty;
                        actuator.Guid = header.Guid ?? Guid.Empty;
                        actuator.ConfigurationHash = header.ConfigurationHash;
                        actuator.KeyPlanId = keyPlanId;
                        actuator.ActuatorId = actuatorId;
                        Transfer(client, sapi, new byte[] { 0x09 }, answer);
                    }
                    break;
                case 0x0B:
                case 0x0E:
                    {
                        // The programmer stores the actuator's file in its key plan directory.
                        var data = op == 0x0B ? actuator.Configuration : actuator.TraceBack;
                        if (data == null)
                        {
                            Send(client, sapi, answer, op == 0x0B ? (byte)0x06 : (byte)0x09);
                            break;
                        }
                        string directory = string.Format("/KEYPLAN/{0:X4}", actuator.KeyPlanId);
                        FileSystem.CreateDirectory("/KEYPLAN");
                        FileSystem.CreateDirectory(directory);
                        FileSystem.CreateFile(string.Format("{0}/{1:X4}.{2}", directory, actuator.ActuatorId, op == 0x0B ? "BMC" : "BMT"), (byte[])data.Clone());
                        Transfer(client, sapi, new[] { (byte)(op + 1) }, answer);
                    }
                    break;
                case 0x10:
                    // The actuator takes the programmer's clock; the flag tells whether it keeps daylight saving time.
                    actuator.Clock = Clock;
                    Send(client, sapi, answer, 0x00, actuator.DaylightSavingTime[0] == 0 ? (byte)0x00 : (byte)0x01);
                    break;
                case 0x13:
                    {
                        bool joined = actuator.ZigBeeStatus != 0;
                        Send(client, sapi, Concat(answer, 0x00, 0x05, (ushort)8, 0x00, actuator.ZigBeeSerial, actuator.ZigBeeStatus,
                            joined ? actuator.NetworkChannel ?? 0 : 0, joined ? (byte)actuator.Rssi : 0, joined ? actuator.Lqi : 0));
                    }
                    break;
                case 0x15:
                    if (actuator.NetworkChannel == null)
                    {
                        Send(client, sapi, answer, 0x13);
                        break;
                    }
                    actuator.ZigBeeStatus = 0x03;
                    Send(client, sapi, answer, 0x00);
                    break;
                case 0x17:
                    actuator.ZigBeeStatus = 0x00;
                    Send(client, sapi, answer, 0x00);
                    break;
            }
        }

        /// <summary>
        /// The programmer passes a firmware version (12 ASCII bytes) for an actuator line on to the
        /// actuator within its reach.
        /// </summary>
        private void UpdateActuatorFirmware(TcpClient client, byte[] request)
        {
            var actuator = Actuator;
            byte result = !actuator.IsInRange ? (byte)0x05 : request[13] != actuator.Line ? (byte)0x04
                : actuator.Battery[0] <= actuator.Battery[1] ? (byte)0x03 : (byte)0x00;
            if (result != 0)
            {
                Send(client, 0x10, 19, result);
                return;
            }
            actuator.FirmwareVersion = Encoding.ASCII.GetString(request, 1, 12).TrimEnd('\0');
            Transfer(client, 0x10, new byte[] { 20, 0, 0 }, 19);
        }

        /// <summary>
        /// A transfer to or from the actuator: progress frames (the prefix and a percentage), then
        /// the final answer.
        /// </summary>
        private void Transfer(TcpClient client, byte sapi, byte[] progress, byte answer)
        {
            Send(client, sapi, Concat(progress, 50));
            Send(client, sapi, Concat(progress, 100));
            Send(client, sapi, answer, 0x00);
        }

        /// <summary>
        /// A zero-terminated text in a field of fixed length.
        /// </summary>
        private static byte[] Fixed(string text, int length)
        {
            var field = new byte[length];
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, length - 1), field, 0);
            return field;
        }
    }
}
