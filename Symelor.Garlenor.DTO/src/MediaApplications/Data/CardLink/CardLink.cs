using System;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.Exceptions;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    [Serializable]
    public abstract class CardLink
    {
        #region Fields
        private DataStructureType _DataStructure;
        private byte _AdministrationDomain;
        #endregion

        #region Properties and Indexer

        /// <summary>
        /// Gets or sets the type of the data structure.
        /// </summary>
        public DataStructureType DataStructure
        {
            get
            {
                return this._DataStructure;
            }
            protected internal set
            {
                this._DataStructure = value;
            }
        }

        /// <summary>
        /// Gets or sets the administration domain.
        /// </summary>
        public byte AdministrationDomain
        {
            get
            {
                return this._AdministrationDomain;
            }
            set
            {
                this._AdministrationDomain = value;
            }
        }

        #endregion

        #region Methods

        public abstract Byte[] Serialize();
        public abstract Byte[] Serialize(int length);

        public static CardLink Deserialize(byte[] byteArray)
        {
            CardLink cardLink;
            var state = TryDeserialize(byteArray, out cardLink);
            if (state != DeserializeInfo.OK)
            {
                throw new CardLinkDeserializeException(state);
            }
            return cardLink;
        }

        /// <summary>
        /// The first byte selects which concrete type decodes the data. Each decoder's status is
        /// passed through unchanged, and cardLink is set only when that status is OK.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out CardLink cardLink)
        {
            cardLink = null;
            if (byteArray == null || byteArray.Length < 1)
            {
                return DeserializeInfo.InvalidDataStructure;
            }
            var dataStructureType = (DataStructureType)byteArray[0];
        
            switch (dataStructureType)
            {
                // Both access structure types are decoded by CardLinkAccess.
                case DataStructureType.CardLinkMifareV1:
                case DataStructureType.CardLinkElolegicV1:
                    {
                        CardLinkAccess cardLinkAccess;
                        var state = CardLinkAccess.TryDeserialize(byteArray, out cardLinkAccess);
                        if (state == DeserializeInfo.OK)
                        {
                            cardLink = cardLinkAccess;
                        }
                        return state;
                    }
                // Both service structure types are decoded by CardLinkService, which receives the
                // type byte.
                case DataStructureType.CardLinkServiceFM1:
                case DataStructureType.CardLinkServiceART:
                    {
                        CardLinkService cardLinkService;
                        var state = CardLinkService.TryDeserialize(byteArray, out cardLinkService);
                        if (state == DeserializeInfo.OK)
                        {
                            cardLink = cardLinkService;
                        }
                        return state;
                    }
                case DataStructureType.CardLinkTemporaryMaster:
                    {
                        CardLinkTemporaryMaster cardLinkTemporaryMaster;
                        var state = CardLinkTemporaryMaster.TryDeserialize(byteArray, out cardLinkTemporaryMaster);
                        if (state == DeserializeInfo.OK)
                        {
                            cardLink = cardLinkTemporaryMaster;
                        }
                        return state;
                    }
                // Any unrecognized type byte returns InvalidDataStructureType, and cardLink stays
                // null.
                default:
                    {
                        return DeserializeInfo.InvalidDataStructureType;
                    }
            }
        }
        /// <summary>
        /// Returns information about the object in a string representation. The format
        /// of the string is unspecified but good enough to be used for debugging purposes.
        /// </summary>
        /// <remarks>Returns information about the object in a string representation. The format
        /// of the string is specified and meant to be used for customer information purposes.</remarks>
        /// <returns>A string representation with a readable format of the object.</returns>
        public abstract String GetInfoText();

        #endregion


    }
}
