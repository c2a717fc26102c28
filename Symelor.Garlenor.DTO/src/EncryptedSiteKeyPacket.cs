/*
 * Holds one encrypted site key record and converts it to and from a flat little-endian byte
 * layout. The layout is an 8-byte salt at offset 0, a 4-byte time stamp at 8, a one-byte data
 * length at 12, the encrypted data from 13, and a 4-byte CRC right after the data.
 * EncryptedSitekeyPacket builds these bytes from the properties, and the byte-array constructor
 * parses them back with the same offsets. Every constructor sets the salt through the Salt setter,
 * so an instance can only be built with exactly SaltByteNb salt bytes.
 */
using System;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;


namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class EncryptedSiteKeyPacket
    {
        /// <summary>
        /// Salt length that the Salt setter enforces. The parsing constructor also uses it to
        /// compute its offsets, and the packet getter can copy a literal 8 bytes because of it.
        /// </summary>
        public const int SaltByteNb = 0x8;

        private byte[] _EncryptedData;
        private uint _Crc;
        private TimeStamp _SiteKeyTimeStamp;

        private byte[] _Salt;

        /// <summary>
        /// Time stamp of the encrypted site key when origin was defined.
        /// </summary>
        public TimeStamp SiteKeyTimeStamp
        {
            get { return _SiteKeyTimeStamp; }
            set { _SiteKeyTimeStamp = value; }
        }

        /// <summary>
        /// Crc value.
        /// </summary>
        public uint Crc
        {
            get { return _Crc; }
            set { _Crc = value; }
        }

        /// <summary>
        /// The encrypted data providing the site key information.
        /// </summary>
        public byte[] EncryptedData
        {
            get { return _EncryptedData; }
            set { _EncryptedData = value; }
        }

        /// <summary>
        /// The 8 byte salt value used for encryption.
        /// </summary>
        public byte[] Salt
        {
            get { return _Salt; }
            set
            {
                // A null salt or any length other than SaltByteNb is rejected here, so the packet
                // getter never has to check the salt.
                if ((value == null) || (value.Length != SaltByteNb))
                {
                    throw new ArgumentException("Number of salt bytes is invalid");
                }
                _Salt = value;
            }
        }

        /// <summary>
        /// The whole packet containing Salt [8 bytes] + encrypted site keys TimeStamp [4 bytes] + encrypted site keys value count[1 byte] + 
        /// encrypted site keys values [encrypted site keys value count bytes] + crc [4 bytes]
        /// </summary>
        public byte[] EncryptedSitekeyPacket
        {
            get
            {
                // The total size is 17 plus the data length; for example, 16 data bytes give a
                // 33-byte packet.
                var createdSitekeyPacket = new byte[_Salt.Length +
                                                    4 +
                                                    1 +
                                                    _EncryptedData.Length +
                                                    4];

                Array.Copy(Salt, createdSitekeyPacket, 8);
                Array.Copy(SiteKeyTimeStamp.TotalSeconds.ToByteArrayLittleEndian(), 0, createdSitekeyPacket, 8, 4);
                // Only the first, lowest byte of the little-endian length is copied into the
                // one-byte count field at offset 12.
                Array.Copy(EncryptedData.Length.ToByteArrayLittleEndian(), 0, createdSitekeyPacket, 12, 1);
                Array.Copy(EncryptedData, 0, createdSitekeyPacket, 13, EncryptedData.Length);

                // The CRC follows the data directly; with 16 data bytes it starts at offset 29.
                int crcOffset = 13 + EncryptedData.Length;
                Array.Copy(Crc.ToByteArrayLittleEndian(), 0, createdSitekeyPacket, crcOffset, 4);

                return createdSitekeyPacket;
            }
        }

        /// <summary>
        /// Default packet: an all-zero 8-byte salt, CRC 0, the current time, and one zero data
        /// byte.
        /// </summary>
        public EncryptedSiteKeyPacket()
            : this(new byte[8], 0, new TimeStamp(DateTime.Now), new byte[1])
        {
        }

        public EncryptedSiteKeyPacket(byte[] salt,
                                      uint crc,
                                      TimeStamp timeStamp,
                                      byte[] encryptedData)
        {
            Salt = salt;
            Crc = crc;
            SiteKeyTimeStamp = timeStamp;
            EncryptedData = encryptedData;
        }

        /// <summary>
        /// Byte 12 of the input gives the data length N. The input must then hold at least 17 + N
        /// bytes, otherwise the indexer or Array.Copy throws. For example, if byte 12 is 3, the
        /// data is bytes 13 to 15 and the CRC is bytes 16 to 19.
        /// </summary>
        public EncryptedSiteKeyPacket(byte[] encryptedDataPacket)
        {
            // 4 [Site Key TimeStamp] + 8 [salt] + 1 [Site key value byte length] + 4 [Crc]
            var tempSiteKeyTimeStamp = new byte[4];
            var tempSalt = new byte[EncryptedSiteKeyPacket.SaltByteNb];
            var tempEncryptedData = new byte[encryptedDataPacket[EncryptedSiteKeyPacket.SaltByteNb + 4]];
            var tempCrcBytes = new byte[4];

            Array.Copy(encryptedDataPacket, 0, tempSalt, 0, EncryptedSiteKeyPacket.SaltByteNb);
            Salt = tempSalt;

            Array.Copy(encryptedDataPacket, 8, tempSiteKeyTimeStamp, 0, 4);
            // Reads the four time stamp bytes as a little-endian seconds value, which mirrors
            // TotalSeconds in the packet getter.
            SiteKeyTimeStamp = new TimeStamp(tempSiteKeyTimeStamp.ToUInt32LittleEndian());

            Array.Copy(encryptedDataPacket,
                       EncryptedSiteKeyPacket.SaltByteNb + 4 + 1,
                       tempEncryptedData, 0, encryptedDataPacket[EncryptedSiteKeyPacket.SaltByteNb + 4]);
            EncryptedData = tempEncryptedData;

            // get crc
            int crcOffset = EncryptedSiteKeyPacket.SaltByteNb + 4 + 1 + EncryptedData.Length;
            Array.Copy(encryptedDataPacket, crcOffset, tempCrcBytes, 0, 4);
            Crc = tempCrcBytes.ToUInt32LittleEndian();
        }

        /// <summary>
        /// Returns a fixed label and includes none of the packet's contents.
        /// </summary>
        public override string ToString()
        {
        	return "SiteKey Packet";
        }
    }
}
