/*
 * Describes a destination security card for which encrypted site key packets were prepared: its
 * UID, its type, its card configuration and a packet array. The array is treated as filled from
 * the front, and NumberOfFilledSiteKeyPackets counts its leading entries.
 */
namespace Symelor.Garlenor.DTO
{
    using System;
    using Symelor.Garlenor.Common.Enumerations;
    using Symelor.Garlenor.DTO.MediaApplications.Configurations;

    [Serializable]
    public class SecurityCardInfo
    {
        public MifareCardConfiguration CardConfiguration { get; private set; }

        public EncryptedSiteKeyPacket[] EncryptedSiteKeyPackets { get; private set; }

        /// <summary>
        /// Counts non-null packets until the first null, so [p, p, null, p] gives 2. After the
        /// parameterless constructor, the array is null and the foreach throws.
        /// </summary>
        public byte NumberOfFilledSiteKeyPackets
        {
            get
            {
                byte counter = 0;

                foreach (var encryptedSiteKeyPacket in EncryptedSiteKeyPackets)
                {
                    if (encryptedSiteKeyPacket == null)
                    {
                        break;
                    }

                    // The counter is a byte, so more than 255 filled packets wrap around.
                    ++counter;
                }

                return counter;
            }
        }

        public UID DestinationSecurityCardUid { get; private set; }

        public SecurityCardType DestinationSecurityCardType { get; private set; }

        /// <summary>
        /// For sender only (createEncryptedSitekeys )
        /// </summary>
        /// <param name="destinationSecurityCardUid"></param>
        /// <param name="destinationSecurityCardType"></param>
        /// <param name="encryptedSiteKeyPackets"></param>
        /// <param name="cardConfiguration"></param>
        public SecurityCardInfo(UID destinationSecurityCardUid,
                                SecurityCardType destinationSecurityCardType,
                                EncryptedSiteKeyPacket[] encryptedSiteKeyPackets,
                                MifareCardConfiguration cardConfiguration)
        {
            EncryptedSiteKeyPackets = encryptedSiteKeyPackets;
            CardConfiguration = cardConfiguration;

            DestinationSecurityCardUid = destinationSecurityCardUid;
            DestinationSecurityCardType = destinationSecurityCardType;
        }

        /// <summary>
        /// Leaves every property at its default, including a null packet array.
        /// </summary>
        public SecurityCardInfo()
        {
        }
    }
}
