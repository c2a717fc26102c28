/*
 * Chooses the UID byte order for a transponder based on its media technology. LEGIC keeps bytes 0
 * and 2 and swaps bytes 1 and 3. A listed group returns the UID as stored. Every other technology,
 * listed or not, gets the bytes fully reversed.
 */
using System.Linq;

using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public static class TransponderExtensions
    {
        public static UID GetEffectiveUid(this Transponder value)
        {
            switch (value.Technology)
            {
                case MediaTechnology.Legic:
                    byte uidByte1 = value.Uid.Value[1];
                    byte uidByte3 = value.Uid.Value[3];
                    // {A, B, C, D} becomes {A, D, C, B}. At least four bytes are required, and any
                    // bytes beyond four are dropped.
                    return new UID(new[] { value.Uid.Value[0], uidByte3, value.Uid.Value[2], uidByte1 });

                case MediaTechnology.Hitag1AB:
                case MediaTechnology.Hitag1C:
                case MediaTechnology.Hitag2:
                case MediaTechnology.Ntag:
                case MediaTechnology.MifareEvDual:
                case MediaTechnology.MifareEv1:
                case MediaTechnology.MifareEvDualMessage:
                case MediaTechnology.Mixed:
                    // These technologies use the UID exactly as stored.
                    return value.Uid;

                case MediaTechnology.Iso14443A:
                case MediaTechnology.Iso14443A1:
                case MediaTechnology.Iso14443A2:
                case MediaTechnology.Iso14443B:
                case MediaTechnology.Iso14443B2:
                case MediaTechnology.Iso14443B3:
                case MediaTechnology.Iso14443B4:
                case MediaTechnology.Iso15693:
                case MediaTechnology.Iso15693Kasys:
                default:
                    // A new reversed array is built and the source is left untouched: {01, 02, 03,
                    // 04} gives {04, 03, 02, 01}.
                    return new UID(value.Uid.Value.Reverse().ToArray());
            }
        }
    }
}
