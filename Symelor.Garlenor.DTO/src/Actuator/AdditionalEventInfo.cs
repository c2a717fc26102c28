/*
 * Byte flag set with one bit per extra event attribute, from 0x01 through 0x80, so all eight bits
 * are used. The last four members are aliases of earlier bits and add no new bits.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Serializable]
    [Flags]
    [PD1460Compatible]
    public enum AdditionalEventInfo : byte
    {
        MultiOutputReaderEvent = 0x01,
        WithPin = 0x02,
        PinPadBatteryLow = 0x04,
        Online = 0x08,
        HallSensorState = 0x10,
        ActuatorBatteryLow = 0x20,
        ClockError = 0x40,
        BoltOpen = 0x80,
        PinRequired = WithPin,
        ExternalDeviceBatteryLow = PinPadBatteryLow,
        BatteryLow = ActuatorBatteryLow,
        ADD_INFO_AND_SUB_EVENT_CODE = MultiOutputReaderEvent,
    }
}
