namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Symelor.Garlenor.DTO.Enumerations;
    using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.Exceptions;
    using Symelor.Garlenor.DTO.Utility;

    /// <summary>
    /// Stores the cardlink service data.
    /// </summary>
    [Serializable]
    public class CardLinkService : CardLink
    {
        #region Constants

        /// <summary>
        /// Constant definition of the maximum number of service blocks 
        /// allowed per cardlink service data structure.
        /// </summary>
        public const int MaxNumberOfServiceBlocks = 255;

        #endregion

        /// <summary>
        /// Holds the collection of service blocks
        /// </summary>
        private ServiceBlockCollection _ServiceBlocksInternal;

        /// <summary>
        /// Gets the collection of service blocks
        /// </summary>
        private ServiceBlockCollection ServiceBlocksInternal
        {
            get
            {
                return _ServiceBlocksInternal;
            }
        }

        /// <summary>
        /// Gets the collection of service blocks
        /// </summary>
        public ServiceBlockCollection ServiceBlocks
        {
            get
            {
                return ServiceBlocksInternal;
            }
        }

        /// <summary>
        /// Initializes a new instance of the CardLinkService class.
        /// </summary>
        public CardLinkService()
            : this(DataStructureType.CardLinkServiceART)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CardLinkService class.
        /// </summary>
        /// <param name="dataStructureType">The data structure type.</param>
        public CardLinkService(DataStructureType dataStructureType)
        {
            // Only the Legic and ART service types are valid; anything else throws.
            switch (dataStructureType)
            {
                case DataStructureType.CardLinkServiceLegic:
                case DataStructureType.CardLinkServiceART:
                    this.DataStructure = dataStructureType;
                    this.AdministrationDomain = 0;
                    _ServiceBlocksInternal = new ServiceBlockCollection();
                    break;

                default:
                    throw new ArgumentOutOfRangeException("dataStructureType", string.Empty);
            }
        }

        /// <summary>
        /// Adds a service block to the collection.
        /// </summary>
        /// <param name="serviceBlock">The service block.</param>
        public void AddServicBlock(ServiceBlock serviceBlock)
        {
            if (serviceBlock == null)
            {
                throw new ArgumentNullException("serviceBlock");
            }

            // The block count is stored in one header byte, which caps it at 255.
            if (this.ServiceBlocksInternal.Count >= MaxNumberOfServiceBlocks)
            {
                throw new SizeExceededException("The maximum number of 255 service blocks has exceeded!");
            }

            this.ServiceBlocksInternal.Add(serviceBlock);
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>The serialized representation as a byte array.</returns>
        public override byte[] Serialize()
        {
            return this.Serialize(0);
        }

        /// <summary>
        /// Serializes this instance by filling consecutive bytes with 0 at the end. 
        /// This can be useful when reading CardLinks from fixed addresses.
        /// </summary>
        /// <param name="length">The length of the produced serialized representation.</param>
        /// <returns>The serialized representation as a byte array.</returns>
        public override byte[] Serialize(int length)
        {
            List<byte[]> sbReps = new List<byte[]>();
            byte[] sbRep;
            int total = 0;

            foreach (ServiceBlock sb in this.ServiceBlocks)
            {
                // Each block is serialized for the structure type, so the same block may produce
                // different bytes under Legic and ART.
                sbRep = sb.Serialize(this.DataStructure);
                sbReps.Add(sbRep);
                total += sbRep.Length;
            }

            // Three header bytes: structure type, administration domain and block count.
            total += 3;

            // A larger length pads with zeros; a smaller one is ignored.
            if (length > total)
            {
                total = length;
            }

            byte[] returnValue = new byte[total];
            returnValue[0] = (byte)this.DataStructure;
            returnValue[1] = this.AdministrationDomain;
            returnValue[2] = (byte)this.ServiceBlocksInternal.Count;
            int startIndex = 3;

            foreach (byte[] a in sbReps)
            {
                Array.Copy(a, 0, returnValue, startIndex, a.Length);
                startIndex += a.Length;
            }

            return returnValue;
        }

        /// <summary>
        /// Deserializes the specified byte array.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <returns>A CardLinkService data structure.</returns>
        public static CardLinkService Deserialize(byte[] byteArray)
        {
            CardLinkService result = null;
            DeserializeInfo deserializeInfo = TryDeserialize(byteArray, out result);

            if (deserializeInfo == DeserializeInfo.OK)
            {
                return result;
            }

            throw new CardLinkDeserializeException(deserializeInfo);
        }

        /// <summary>
        /// Tries to deserialize the specified byte array.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="result">The result.</param>
        /// <returns>The deserialize info.</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out CardLinkService result)
        {
            result = null;

            if (byteArray == null || byteArray.Length < 3)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            DeserializeInfo deserializeInfo;
            DataStructureType dataStructureType = (DataStructureType)byteArray[0];

            // Byte 0 must be the ART type or zero; a zero byte is cast to the type and handed to
            // the constructor, which throws unless zero is one of its accepted types.
            if (dataStructureType != DataStructureType.CardLinkServiceART && (byte)dataStructureType != 0)
            {
                return DeserializeInfo.InvalidDataStructureType;
            }

            // invoke constructor
            CardLinkService returnValue = new CardLinkService(dataStructureType);
            returnValue.AdministrationDomain = byteArray[1];
            int startIndex = 3;

            // The loop runs the count from byte 2, and each block starts with its own length byte,
            // which includes that byte itself.
            for (int i = 0; i < byteArray[2]; i++)
            {
                // Stops before reading a length byte beyond the array when the count promises more
                // blocks than present.
                if (startIndex >= byteArray.Length)
                {
                    return DeserializeInfo.InvalidDataStructure;
                }

                int currentBlockLength = byteArray[startIndex];

                // A declared block length that runs past the end is rejected before copying.
                if (startIndex + currentBlockLength > byteArray.Length)
                {
                    return DeserializeInfo.InvalidDataStructure;
                }

                byte[] serviceBlockSerialized = new byte[currentBlockLength];
                Array.Copy(byteArray, startIndex, serviceBlockSerialized, 0, currentBlockLength);

                ServiceBlock serviceBlock;
                deserializeInfo = ServiceBlock.TryDeserialize(serviceBlockSerialized, dataStructureType, out serviceBlock);

                if (deserializeInfo != DeserializeInfo.OK)
                {
                    return deserializeInfo;
                }

                // Adding through AddServicBlock keeps the 255 limit; byte 2 can never exceed it
                // anyway.
                returnValue.AddServicBlock(serviceBlock);
                // A block whose length byte is zero does not advance the position, so later blocks
                // reread the same offset.
                startIndex += currentBlockLength;
            } // next service block

            result = returnValue;
            return DeserializeInfo.OK;
        }

        /// <summary>
        /// Gets the info text.
        /// </summary>
        /// <returns>A infotext.</returns>
        public override string GetInfoText()
        {
            StringBuilder builder = new StringBuilder();
            InfoBuilder.AddInfoLine(builder, "*** Misc ***");
            InfoBuilder.AddInfoLine(builder, "------------");
            InfoBuilder.AddInfoLine(builder, "  Type                 : " + Convert.ToInt32(this.DataStructure));
            InfoBuilder.AddInfoLine(builder, "  Administration Domain: " + this.AdministrationDomain);
            InfoBuilder.AddInfoEmptyLine(builder);

            InfoBuilder.AddInfoLine(builder, "*** Service Blocks ***");
            InfoBuilder.AddInfoLine(builder, "----------------------");
            InfoBuilder.AddInfoLine(builder, "Number of Service Blocks: " + this.ServiceBlocksInternal.Count);

            foreach (ServiceBlock c in this.ServiceBlocks)
            {
                InfoBuilder.AddInfoLine(builder, "  " + c);
            }

            return builder.ToString();
        }
    }
}
