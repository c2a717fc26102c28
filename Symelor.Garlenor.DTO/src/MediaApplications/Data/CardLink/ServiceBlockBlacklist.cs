using System;
using System.Linq;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Service block to cancel a given user media.
    /// </summary>
    /// <remarks>
    /// The length of the UID must be between 1 and 10 bytes in length when using data structure type 0x42.
    /// </remarks>
    [Serializable]
    public class ServiceBlockBlacklist : ServiceBlock
    {
        #region Properties / Indexer

        /// <summary>
        /// Returns the corresponding Service-Function for this service block.
        /// </summary>
        public override ServiceFunction ServiceFunction
        {
            get { return ServiceFunction.Blacklist; }
        }

        /// <summary>
        /// Gets the media unique identifier (uid).
        /// </summary>
        public UID MediaUid
        {
            get; private set;
        }

        /// <summary>
        /// Gets the type of the validation.
        /// </summary>
        public ValidationType ValidationType
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the type of the uid of the media.
        /// </summary>
        public ApplyingKeyType MediaApplyingKeyType
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialized a new instance of the <see cref="ServiceBlockBlacklist" /> class.
        /// </summary>
        /// <param name="mediaUid">The user media unique identifier (uid).</param>
        /// <param name="validationType">Type of the validation.</param>
        /// <exception cref="System.ArgumentNullException">The media uid cannot be null!</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The length of the UID must be between 1 and 10!
        /// or
        /// The value is not defined in the enum ValidationType!</exception>
        public ServiceBlockBlacklist(UID mediaUid, ValidationType validationType) :
            this(mediaUid, ApplyingKeyType.UserMediaKeyIndex0, validationType)
        { }


        /// <summary>
        /// Initialized a new instance of the <see cref="ServiceBlockBlacklist" /> class.
        /// </summary>
        /// <param name="mediaUid">The media unique identifier (uid).</param>
        /// <param name="mediaApplyingKeyType">Type of the media uid.</param>
        /// <param name="validationType">Type of the validation.</param>
        /// <exception cref="System.ArgumentNullException">The media uid cannot be null!</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The length of the UID must be between 1 and 10!
        /// or
        /// The value is not defined in the enum ValidationType!</exception>
        public ServiceBlockBlacklist(UID mediaUid, ApplyingKeyType mediaApplyingKeyType, ValidationType validationType)
        {
            if (mediaUid == null)
            {
                throw new ArgumentNullException("mediaUid");
            }
            if (mediaUid.Length < 1 || mediaUid.Length > 10)
            {
                throw new ArgumentOutOfRangeException("mediaUid", "The length of the UID must be between 1 and 10!");
            }
            if (!Enum.IsDefined(typeof(ApplyingKeyType), mediaApplyingKeyType))
            {
                throw new ArgumentOutOfRangeException("mediaApplyingKeyType", "The value is not defined in the enum 'ApplyingKeyType'!");
            }
            if (!Enum.IsDefined(typeof(ValidationType), validationType))
            {
                throw new ArgumentOutOfRangeException("validationType", "The value is not defined in the enum 'ValidationType'!");
            }
            this.MediaUid = mediaUid;
            this.MediaApplyingKeyType = mediaApplyingKeyType;
            this.ValidationType = validationType;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Serializes the service block.
        /// </summary>
        /// <param name="dataStructureType">Type of the data structure according to the card type</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentOutOfRangeException">The uid length should not be bigger than 4 for given 'DataStructureType'!</exception>
        public override byte[] Serialize(DataStructureType dataStructureType)
        {
            // Blocks are one length byte, one function byte, an extra key-type byte for ART only,
            // the UID bytes, and a trailing validation byte. That is 3 fixed bytes, or 4 for ART,
            // around the UID.
            const int defaultLength = 3;
            const int mfrLength = 4;

            // FM1 blocks only take UIDs of up to 4 bytes. The constructor allows up to 10, so
            // longer UIDs are rejected here, before any bytes are written.
            if (dataStructureType == DataStructureType.CardLinkServiceFM1 &&
                MediaUid != null && MediaUid.Value != null && MediaUid.Value.Length > mfrLength)
            {
                throw new ArgumentOutOfRangeException("dataStructureType", "The uid length should not be bigger than 4 for given 'DataStructureType'!");
            }
            var mediaUidLength = MediaUid.Value.Length;
            var blockLengthWithoutUid = dataStructureType == DataStructureType.CardLinkServiceART ? mfrLength : defaultLength;
            // For example, a 7-byte UID in an ART block gives 7 + 4 = 11 bytes, and a 4-byte UID
            // in an FM1 block gives 4 + 3 = 7 bytes.
            var blockLength = mediaUidLength + blockLengthWithoutUid;
            var byteArray = new byte[blockLength];
            // The first byte holds the total block length, including itself. TryDeserialize
            // rejects any block where this byte does not match the array length.
            byteArray[0] = Convert.ToByte(blockLength);
            if (this.ServiceFunction == ServiceFunction.Blacklist)
            {
                if (dataStructureType == DataStructureType.CardLinkServiceART)
                {
                    byteArray[1] = 0x1;
                }
                else if (dataStructureType == DataStructureType.CardLinkServiceFM1)
                {
                    byteArray[1] = 0x0;
                }
            }
            if (dataStructureType == DataStructureType.CardLinkServiceART)
            {
                byteArray[2] = Convert.ToByte(this.MediaApplyingKeyType);
            }
            // The validation byte is always the last one, at index blockLength - 1. For example,
            // with a 7-byte UID in an ART block it sits at index 10.
            byteArray[mediaUidLength + (blockLengthWithoutUid - 1)] = Convert.ToByte(this.ValidationType);
            var mediaUid = MediaUid.Value;
            // FM1 stores the UID in reverse byte order. The bytes are reversed in a copy so that
            // the UID held by MediaUid is left untouched.
            if (dataStructureType == DataStructureType.CardLinkServiceFM1)
            {
                var uidCopy = new byte[mediaUid.Length];
                Array.Copy(mediaUid, uidCopy, mediaUid.Length);
                Array.Reverse(uidCopy);
                mediaUid = uidCopy;
            }
            // The UID starts right after the header, at index 2 for FM1 and index 3 for ART, and
            // ends just before the validation byte.
            Array.Copy(mediaUid, 0, byteArray, blockLengthWithoutUid - 1, mediaUidLength);
            return byteArray;
        }

        /// <summary>
        /// Tries the deserialize object from the given byte array.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="dataStructureType">Type of the data structure according to the card type</param>
        /// <param name="result">The deserialized object</param>
        /// <returns>True if service block could be deserialized; otherwise false is returned.</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, DataStructureType dataStructureType, out ServiceBlock result)
        {
            // Malformed or unsupported input is reported through the returned status and never
            // throws, apart from what the constructor throws at the end.
            if (byteArray == null || byteArray.Length < 2)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }

            const int defaultLength = 3;
            const int mfrLength = 4;
            const int maxMediaUidLength = 10;
            var blockLengthWithoutUid = dataStructureType == DataStructureType.CardLinkServiceART ? mfrLength : defaultLength;
            // The block must contain at least one UID byte and at most 10, and its length byte
            // must equal the array length. The upper bound matches the constructor's limit
            // of 10.
            if (byteArray.Length < blockLengthWithoutUid + 1 ||
                byteArray.Length > blockLengthWithoutUid + maxMediaUidLength ||
                byteArray[0] != byteArray.Length)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }
            if (dataStructureType != DataStructureType.CardLinkServiceART &&
                dataStructureType != DataStructureType.CardLinkServiceFM1)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }
            // FM1 blocks carry no key-type byte, so they decode with SiteKeyIndex0. The one-UID
            // constructor uses UserMediaKeyIndex0 instead, so an FM1 round trip changes
            // MediaApplyingKeyType.
            var mediaUidType = ApplyingKeyType.SiteKeyIndex0;
            if (dataStructureType == DataStructureType.CardLinkServiceART)
            {
                // read media uid type
                mediaUidType = (ApplyingKeyType)byteArray[2];
                if (!Enum.IsDefined(typeof(ApplyingKeyType), mediaUidType))
                {
                    result = null;
                    return DeserializeInfo.UnknownEnumValue;
                }
            }
            // read validation type
            var validationType = (ValidationType)(byteArray[byteArray.Length - 1] & 0x7);
            // read media uid
            var mediaUidBytes = new byte[byteArray.Length - blockLengthWithoutUid];
            Array.Copy(byteArray, blockLengthWithoutUid - 1, mediaUidBytes, 0, byteArray.Length - blockLengthWithoutUid);
            UID mediaUid;
            // FM1 UIDs are reversed back, mirroring Serialize, so the stored UID comes out in the
            // same byte order it went in.
            if (dataStructureType == DataStructureType.CardLinkServiceFM1)
            {
                var uidCopy = new byte[mediaUidBytes.Length];
                Array.Copy(mediaUidBytes, uidCopy, mediaUidBytes.Length);
                Array.Reverse(uidCopy);
                mediaUid = new UID(uidCopy);
            }
            else
            {
                mediaUid = new UID(mediaUidBytes);
            }
            result = new ServiceBlockBlacklist(mediaUid, mediaUidType, validationType);
            return DeserializeInfo.OK;
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns>
        /// A string that represents the value of this instance.
        /// </returns>
        public override string ToString()
        {
            return String.Format("Blacklist => Uid: {0}, Uid Type: {1}, Validation Type: {2}", MediaUid, MediaApplyingKeyType,ValidationType);
        }

        #endregion

    }
}
