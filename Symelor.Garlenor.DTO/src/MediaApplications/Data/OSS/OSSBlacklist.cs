using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions;
using Symelor.Garlenor.DTO.Utility;
using System;
using System.Collections.Generic;
using System.Text;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// OSS Blacklist.
    /// </summary>
    [Serializable]
    public class OSSBlacklist
    {
        /// <summary>
        /// The internal variable holding the blacklist entry collection.
        /// </summary>
        private BlacklistCollection _BlacklistInternal;


        /// <summary>
        /// Gets or sets the blacklist count.
        /// </summary>
        /// <value>
        /// The blacklist count.
        /// </value>
        public int BlacklistCount { get; set; }


        /// <summary>
        /// Gets the blacklist collection.
        /// </summary>
        /// <value>
        /// The blacklist collection.
        /// </value>
        public BlacklistCollection Blacklist
        {
            get { return this._BlacklistInternal; }
        }


        /// <summary>
        /// Gets or sets the read byte array.
        /// </summary>
        /// <value>
        /// The read byte array.
        /// </value>
        public byte[] ReadByteArray { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="OSSBlacklist"/> class.
        /// </summary>
        public OSSBlacklist()
        {
            this._BlacklistInternal = new BlacklistCollection();
        }


        /// <summary>
        /// Serializes the specified maximum nr of blacklist.
        /// </summary>
        /// <param name="maxNrOfBlacklist">The maximum nr of blacklist.</param>
        /// <returns></returns>
        public byte[] Serialize(int maxNrOfBlacklist)
        {
            // A maximum of zero or less gives an empty array with no count byte.
            if (maxNrOfBlacklist > 0)
            {
                // Layout is one count byte followed by maxNrOfBlacklist slots of 16 bytes each, so
                // a maximum of 10 gives 161 bytes.
                byte[] serializedBytes = new byte[1 + (maxNrOfBlacklist * 16)];

                // The copy below throws ArgumentException if these bytes exceed maxNrOfBlacklist *
                // 16.
                byte[] BlacklistBytes = this.Blacklist.Serialize(maxNrOfBlacklist);

                // BlacklistCount is stored independently of the collection. Only its low byte is
                // written, so 256 becomes 0.
                serializedBytes[0] = (byte)BlacklistCount;
                Array.Copy(BlacklistBytes, 0, serializedBytes, 1, BlacklistBytes.Length);

                return serializedBytes;
            }
            else
            {
                return new byte[0];
            }
        }


        /// <summary>
        /// Deserializes the specified byte array.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="maxBlacklist">The max number of blacklist entrys.</param>
        /// <returns></returns>
        public static OSSBlacklist Deserialize(byte[] byteArray, int maxBlacklist)
        {
            // The temporary OSS only carries the maximum. Any result other than OK throws
            // OSSDeserializeException.
            OSS oSS = new OSS();
            oSS.oSSInfo.MaxBlacklistNumber = maxBlacklist;

            DeserializeInfo deserialize = TryDeserialize(byteArray, ref oSS);

            if (deserialize == DeserializeInfo.OK)
                return oSS.oSSBlacklist;
            else
                throw new OSSDeserializeException(deserialize);
        }


        /// <summary>
        /// Tries the deserialize.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="oSS">The oSS.</param>
        /// <returns></returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, ref OSS oSS)
        {
            // This replaces the caller's blacklist before any check, so even a failed call leaves
            // a fresh empty blacklist.
            oSS.oSSBlacklist = new OSSBlacklist();

            // Unlike EventCollection.TryDeserialize, empty input is an error here.
            if (byteArray == null || byteArray.Length < 1)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            // With a maximum of zero or less, the count byte is not read and the result is OK with
            // an empty blacklist.
            if (oSS.oSSInfo.MaxBlacklistNumber > 0)
            {
                BlacklistCollection tmpBlacklist = new BlacklistCollection();

                byte[] tmpByteArray = new byte[16 * oSS.oSSInfo.MaxBlacklistNumber];


                // The count is set before the length check, so it is still set when
                // InvalidDataStructure is returned.
                oSS.oSSBlacklist.BlacklistCount = byteArray[0];

                // Bytes beyond 1 + 16 * maximum are ignored.
                if (byteArray.Length < 1 + (16 * oSS.oSSInfo.MaxBlacklistNumber))
                {
                    return DeserializeInfo.InvalidDataStructure;
                }

                Array.Copy(byteArray, 1, tmpByteArray, 0, oSS.oSSInfo.MaxBlacklistNumber * 16);

                BlacklistCollection.TryDeserialize(tmpByteArray, out tmpBlacklist);

                oSS.oSSBlacklist._BlacklistInternal = tmpBlacklist;

            }
            return DeserializeInfo.OK;
        }


        /// <summary>
        /// Get the info text for OSSBlacklist.
        /// </summary>
        /// <param name="text">Report text.</param>
        public void GetInfoText(StringBuilder text)
        {
            List<Object> blacklist = new List<object>();

            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "*** Blacklist ***");
            InfoBuilder.AddInfoLine(text, "-----------------");

            blacklist = new List<object>();
            foreach (Object obj in this.Blacklist)
            {
                blacklist.Add(obj);
            }
            AddBlacklist(text, blacklist);
        }


        /// <summary>
        /// Adds the blacklist to the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="blacklist">The blacklist.</param>
        private void AddBlacklist(StringBuilder text, List<object> blacklist)
        {
            int i = 0;
            // The number printed is the collection size, not BlacklistCount.
            InfoBuilder.AddInfoLine(text, "Number of Blacklist entries : " + blacklist.Count.ToString());

            foreach (object entry in blacklist)
            {
                // The column header is repeated before entries 0, 20, 40 and so on.
                if (i % 20 == 0)
                {
                    InfoBuilder.AddInfoLine(text, "  Media CID            | Expiry time");
                }
                InfoBuilder.AddInfoLine(text, "  " + entry.ToString());
                i++;
            }
        }
    }
}
