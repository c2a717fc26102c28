/*
 * Transponder info that reads the inherited UID as a manufacturer byte at index 0 followed by a
 * three-byte serial number at indexes 1 to 3. Both properties read and write those bytes in place
 * and create a UID when none exists. Crc is a separate stored byte.
 */
using Symelor.Garlenor.DTO;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class LegicPrimeMimTxpInfo : TxpInfo
    {
        public byte ManufacturerCode
        {
            get
            {
                // With no UID the code reads as 0.
                if (UID != null)
                {
                    return UID.Value[0];
                }

                return 0;
            }
            set
            {
                if (UID != null)
                {
                    UID.Value[0] = value;
                }
                else
                {
                    // With no UID, setting the code creates a one-byte UID. A later SerialNumber
                    // read then fails because GetRange needs four bytes.
                    UID = new UID( new byte[] { value});
                }
            }
        }

        public List<byte> SerialNumber
        {
            get
            {
                if (UID != null)
                {
                    var list = new List<byte>(UID.Value);
                    // Returns a copy of bytes 1 to 3, so changing the list does not change the
                    // UID; the result must be assigned back through the setter.
                    return list.GetRange(1, 3);
                }

                return null;
            }
            set
            {
                // The value needs at least three elements. Any elements beyond three are ignored.
                if (UID != null && UID.Value.Length >= 4)
                {
                    byte Manufacturer = UID.Value[0];
                    UID.Value[0] = Manufacturer;
                    UID.Value[1] = value[0];
                    UID.Value[2] = value[1];
                    UID.Value[3] = value[2];
                }
                else
                {
                    // A missing or short UID is rebuilt with four bytes, keeping the manufacturer code
                    // (0 when there was no UID).
                    UID = new UID( new byte[] { ManufacturerCode, value[0], value[1], value[2] });
                }
            }
        }

        /// <summary>
        /// Stored independently and not computed from the UID.
        /// </summary>
        public byte Crc { get; set; }
    }
}
