using System;
using System.Runtime.Serialization;
using System.Text;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Data that is sent over wireless interface to the ACT to update ACT cardlinks.
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorCardLinkUpdateEntry : IStringBuilderAppendable
    {   
        #region Fields

        /// <summary>
        /// Field order mirrors the printed order: UID, type, hash, then the data bytes.
        /// </summary>
        private UID _Uid;
        private UidType _UidType;
        private Byte[] _CardLinkUpdateDataArray;
        private UInt32 _Hash;

        #endregion

        /// <summary>
        /// UID to be updated.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public UID Uid { get => _Uid; set => _Uid = value; }

        /// <summary>
        /// Updated UID type, can only be set/changed on 
        /// Insert,UpdateAdd and Delete (no multi page transfers supported!)
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public UidType UidType { get => _UidType; set => _UidType = value; }

        /// <summary>
        /// Actuator CardLink payload (special for each ModuleType)
        /// </summary>
        /// <returns></returns>
        [PD1460Compatible]
        [DataMember]
        public Byte[] CardLinkUpdateDataArray { get => _CardLinkUpdateDataArray; set => _CardLinkUpdateDataArray = value; }

        /// <summary>
        /// Hash after this update (similiar to ActuatorDtu)
        /// Uses the DotNet GetHashCode function same as used in the flash.
        /// Check it before transfer, than try to overwrite the ID (eg. edit in PCAPP, takeover)
        /// </summary>  
        [PD1460Compatible]
        [DataMember]
        public UInt32 Hash { get => _Hash; set => _Hash = value; }

        /// <summary>
        /// Prints an info text
        /// </summary>
        /// <returns></returns> 
        public StringBuilder Append(StringBuilder text)
        {
            // Uid is read without a null check, so an entry must carry a UID before it is printed.
            var valueUID = this.Uid.DisplayValue;
            string valueUIDType = this.UidType.ToString();

            // A null payload prints as an empty hex field after the "0x" prefix.
            var hexData = this.CardLinkUpdateDataArray != null ? this.CardLinkUpdateDataArray.ToHexStringDebugBigEndian() : string.Empty;

            string padding = string.Empty;
            // The UID is right-aligned in a 22-character column so entries line up; UIDs of 22
            // characters or more get no padding.
            for (int i = 0; i < 22 - valueUID.Length; i++)
                padding += " ";

            InfoBuilder.AddInfoLine(text, "UID={0}{1}, UidType={2}, Hash: 0x{3}, Data: 0x{4}", padding, valueUID, valueUIDType,
                this.Hash.ToString("X8"), hexData);

            return text;
        }
    }
}
