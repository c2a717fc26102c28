using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings
{
    /// <summary>
    /// Key information holder. Each key container holds an index which points to the user key.
    /// </summary>
    [Serializable]
    public class KeyContainer
    {
        #region Properties

        private ushort _Version;
        /// <summary>
        /// This field is valid only for index 1 to 14.<br/>
        /// Key version (255 = invalid key, 0 = default key)
        /// </summary>
        /// <value>The version.</value>
        public ushort Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        private List<byte> _Stamp;
        /// <summary>
        /// This field is valid only for index 1 to 14.<br/>
        /// 12 byte key stamp
        /// </summary>
        /// <value>The stamp.</value>
        public List<byte> Stamp
        {
            get { return _Stamp; }
            set { _Stamp = value; }
        }

        private KeyOption _KeyOption;
        /// <summary>
        /// This field is valid only for index 0.<br/>
        /// Mask for master key encryption methods offering the possibility to disable weak algorithms. 
        /// User keys can be combined with the following algorithms:<br/>
        /// - AES-128<br/>
        /// - TDEA no Backup Keys (double/triple DES)<br/>
        /// - Mifare Standard/Plus Crypto1 (native and SL3AES)
        /// </summary>
        /// <value>The key option.</value>
        public KeyOption KeyOption
        {
            get { return _KeyOption; }
            set { _KeyOption = value; }
        }

        private List<byte> _UserKey;
        /// <summary>
        /// This field is valid only for index 0 and 1 to 14.<br/>
        /// User key.
        /// </summary>
        /// <value>The user key.</value>
        public List<byte> UserKey
        {
            get { return _UserKey; }
            set { _UserKey = value; }
        }
        #endregion
    }

    [Serializable]
    public class LegicSecuritySettings
    {
        #region Properties
        private ushort _Version;
        /// <summary>
        /// Format Version number <br/><br/>
        /// This fiel is valid only for Index 0 to 15.
        /// </summary>
        /// <value>The version.</value>
        public ushort Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        private Settings _Settings;
        /// <summary>
        /// <b>Security_Settings</b><br/>
        /// This fiel is valid only for Index 0 and 1 to 14.
        /// </summary>
        /// <value>The settings.</value>
        public Settings Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }

        private SortedDictionary<ushort, KeyContainer> _Keys;
        /// <summary>
        /// Key information holder. Each key container holds an index which points to the user key. This implementation can contain the following keys:<br/>
        /// Master key (Once)<br/>
        /// Master key (Any number of times)<br/>
        /// User key 1 (Once)<br/>
        /// User key 1 (Any number of times)<br/>
        /// ...<br/>
        /// User key 14 (Once)<br/>
        /// User key 14 (Any number of times)
        /// </summary>
        /// <value>The keys.</value>
        public SortedDictionary<ushort, KeyContainer> Keys
        {
            get { return _Keys; }
            set { _Keys = value; }
        }
        #endregion

        #region Methods

        public byte[] Serialize()
        {
            return Serialize(0);
        }

        /// <summary>
        /// The block is fixed at 754 bytes, and a larger length pads it. Key index k is expected to
        /// be at least 1, and its version goes to byte k+1.
        /// </summary>
        public byte[] Serialize(int length)
        {
            int totalLength = 754;
            if (length > totalLength)
                totalLength = length;

            byte[] byteArray = new byte[totalLength];
            byteArray[0] = (byte)Version;
            byteArray[1] = (byte)this.Settings;

            if (Keys != null)
            {
                foreach (KeyValuePair<ushort, KeyContainer> key in Keys)
                {
                    byteArray[key.Key + 1] = (byte)key.Value.Version;
                    // Each key record is 47 bytes: a stamp length byte, 12 stamp bytes, an option
                    // byte and a 32-byte user key area. It starts at 17 + k + (k-1)*46, so key 1
                    // starts at byte 18 and key 2 at byte 65.
                    int offset = 17 + key.Key + (key.Key - 1) * 46;
                    byteArray[offset] = (byte)key.Value.Stamp.Count;
                    Array.Copy(key.Value.Stamp.ToArray(), 0, byteArray, offset + 1, key.Value.Stamp.Count);
                    byteArray[offset + 13] = (byte)key.Value.KeyOption;
                    Array.Copy(key.Value.UserKey.ToArray(), 0, byteArray, offset + 14, key.Value.UserKey.Count);
                }
            }

            return byteArray;
        }

        public static LegicSecuritySettings Deserialize(byte[] byteArray)
        {
            LegicSecuritySettings legicSecuritySettings;
            DeserializeInfo result = TryDeserialize(byteArray, out legicSecuritySettings);
            return (result == DeserializeInfo.OK ? legicSecuritySettings : null);
        }

        public static DeserializeInfo TryDeserialize(byte[] byteArray, out LegicSecuritySettings legicSecuritySettings)
        {
            legicSecuritySettings = null;

            if ((byteArray == null) || (byteArray.Length < 754))
                return DeserializeInfo.InvalidDataStructure;

            legicSecuritySettings = new LegicSecuritySettings();
            legicSecuritySettings.Version = byteArray[0];
            legicSecuritySettings.Settings = (Settings)byteArray[1];
            legicSecuritySettings.Keys = new SortedDictionary<ushort, KeyContainer>();

            // Bytes 2 to 17 hold the versions for key indexes 1 to 16. A version of 0 means no key
            // is read for that index.
            for (int i = 2; i < 18; i++)
            {
                if (byteArray[i] > 0)
                    legicSecuritySettings.Keys.Add((ushort)(i - 1), new KeyContainer() { Version = byteArray[i] });
            }

            foreach (KeyValuePair<ushort, KeyContainer> key in legicSecuritySettings.Keys)
            {
                int offset = 17 + key.Key + (key.Key - 1) * 46;
                int stampLength = byteArray[offset];
                if (offset + 1 + stampLength > byteArray.Length)
                    return DeserializeInfo.InvalidDataStructure;
                byte[] stamp = new byte[stampLength];
                Array.Copy(byteArray, offset + 1, stamp, 0, stampLength);
                key.Value.Stamp = new List<byte>(stamp);
                key.Value.KeyOption = (KeyOption)byteArray[offset + 13];

                int userKeyLength = 0;
                // The user key length is chosen from the KeyOption type code, without the two flags:
                // 16 bytes, or 32 for Aes256.
                KeyOption keyType = key.Value.KeyOption & ~(KeyOption.FingerprintEnabled | KeyOption.KeyIsDerivedFromUid);
                if (keyType == KeyOption.Aes128 || keyType == KeyOption.TripleDes || keyType == KeyOption.MifareCrypto1)
                    userKeyLength = 16;
                if (keyType == KeyOption.Aes256)
                    userKeyLength = 32;

                if (offset + 14 + userKeyLength > byteArray.Length)
                    return DeserializeInfo.InvalidDataStructure;
                byte[] userKey = new byte[userKeyLength];
                Array.Copy(byteArray, offset + 14, userKey, 0, userKeyLength);
                key.Value.UserKey = new List<byte>(userKey);
            }

            return DeserializeInfo.OK;
        }

        #endregion
    }

}
