using System;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// A service block holds user (or service) specific management data. It's possible to add many different service blocks
    /// to a single DS only containing a limited number of each type.
    /// Additional amount of data: 16 bytes
    /// </summary>
    [Serializable]
    public abstract class ServiceBlock
    {
        #region Properties

        /// <summary>
        /// Get the ServiceFunction of the object, which have to be defined in a derived class
        /// </summary>
        public abstract ServiceFunction ServiceFunction { get; }

        #endregion

        #region Serialization

        /// <summary>
        /// Serialize the object data.
        /// </summary>
        /// <param name="dataStructureType">The used DS</param>
        /// <returns>Serialized data</returns>
        public abstract Byte[] Serialize(DataStructureType dataStructureType);

        /// <summary>
        /// Try to deserialize the byte array to a service block object.
        /// </summary>
        /// <param name="byteArray">Byte array containing serialized data</param>
        /// <param name="dataStructureType">The used DS</param>
        /// <param name="result">Resulting Service Block object</param>
        /// <returns>Result info</returns>
        public static DeserializeInfo TryDeserialize(Byte[] byteArray, DataStructureType dataStructureType, out ServiceBlock result)
        {
            // At least two bytes are needed because byte 1 selects the block type.
            if (byteArray == null || byteArray.Length < 2)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }

            // Blacklist data in ART8 or IATM
            if (dataStructureType == DataStructureType.CardLinkServiceART && (byteArray[1] == 0x01))
            {
                return ServiceBlockBlacklist.TryDeserialize(byteArray, dataStructureType, out result);
            }

            // For structure type zero, byte 1 picks between the blacklist value 0 and the box lock
            // value 1, the reverse of the ART case.
            if ((byte)dataStructureType == 0x00)
            {
                // Distinguish blacklist from box lock
                if (byteArray[1] == 0x00)
                {
                    return ServiceBlockBlacklist.TryDeserialize(byteArray, dataStructureType, out result);
                }
                if (byteArray[1] == 0x01)
                {
                    return ServiceBlockBoxLock.TryDeserialize(byteArray, dataStructureType, out result);
                }
            }

            // Any other structure type or type byte returns the invalid-data result with a null
            // block.
            result = null;
            return DeserializeInfo.InvalidDataStructure;
        }

        #endregion
    }
}
