using System;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// A single right is active at any date, the only parameter is the group number.
    /// Additional amount of data: 3 bytes
    /// </summary>
    [Serializable]
    public class SingleRight : BaseRight
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="groupOrDoorNumber">The group number (0 ... 511) or door number (32767...65534) for assigning the service</param>
        /// <param name="timeProfileNumber">The time profile number to assign the autorisation</param>
        /// <param name="isOfficeIndividualActive">Office Individual Flag</param>
        /// <param name="isPrivacyOverwriteActive">Privacy Overwrite Flag</param>
        public SingleRight(int groupOrDoorNumber, int timeProfileNumber, bool isOfficeIndividualActive, bool isPrivacyOverwriteActive)
            : base(groupOrDoorNumber, timeProfileNumber, isOfficeIndividualActive, isPrivacyOverwriteActive)
        {
        }

        #region Serialization

        /// <summary>
        /// Serialize data
        /// </summary>
        /// <returns>Serialized portion for single right</returns>
        public byte[] Serialize()
        {
            // Copy the output and return.
            return this.SerializeBase();
        }

        /// <summary>
        /// Try to deserialize the byte array to a single right object.
        /// </summary>
        /// <param name="byteArray">Byte array containing serialized data</param>
        /// <param name="result">Resulting Single Right</param>
        /// <returns>Result info</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out SingleRight result)
        {
            // A single right is exactly the three base bytes, with no extra data.
            if (byteArray == null || byteArray.Length != 3)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }

            // 16 Bit Group Number starting at bit position 0 of byte 0
            int groupNumber = byteArray[0] + byteArray[1] * 256;

            // mask out upper 4 Bits (Time Profile values)
            int timeProfileNumber = byteArray[2] & 15;

            // bit 2^15
            bool isOfficeIndividualActive = (byteArray[2] & 128) != 0;

            // bit 2^14
            bool isPrivacyOverwriteActive = (byteArray[2] & 64) != 0;

            // The number is passed on unchecked here, so any 16-bit value from the card reaches
            // the base constructor.
            result = new SingleRight(groupNumber, timeProfileNumber, isOfficeIndividualActive, isPrivacyOverwriteActive);

            return DeserializeInfo.OK;
        }

        #endregion

        /// <summary>
        /// Update the WebUI instance of this class when this members are changed.
        /// </summary>
        public override String ToString()
        {
            return String.Format((GroupOrDoorNumber <= CardLinkAccess.MaxGroupNumber ? "Group Number" : "Door Number ") + ": {0:d5}, Time Profile Number: {1:d2}, Office Individual: {2}, Privacy Overwrite: {3}",
                GroupOrDoorNumber, TimeProfileNumber, IsOfficeIndividualActive, IsPrivacyOverwriteActive);
        }
    }
}
