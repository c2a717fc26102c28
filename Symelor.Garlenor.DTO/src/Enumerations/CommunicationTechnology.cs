/*
 * Bit flags naming card and input technologies. None is 0 and every other member holds a single
 * distinct bit, so values combine with | and are tested with &.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum CommunicationTechnology
    {
        None = 0x0,
        /// <summary>
        /// The bits rise from 0x1 to 0x800 in member order, so Iso14443A | Iso15693 gives 0x14.
        /// </summary>
        Dallas = 0x00001,
        LegicPrime = 0x00002,
        Iso14443A = 0x00004,
        Iso14443B = 0x00008,
        Iso15693 = 0x00010,

        BluetoothLowEnergy = 0x00020,
        NearFieldCommunication = 0x00040,

        // Manuelle Eingabe kann allgemein erfolgen (UID_MEDIA_UNKNOWN)
        // oder personalisiert (UID_MEDIA_UNKNOWN_CODECARD).
        ManualInputGeneral = 0x00080,
        ManualInputPersonal = 0x00100,
        Legic65ByteTransponder = 0x00200,
        Dual1kProtocolTransponder = 0x00400,
        Legic4kAdvisTransponder = 0x00800
    }
}
