using System;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.KeyPlan
{
    /// <summary>
    /// Provides the file information of the key plan file.
    /// PD1460
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class KeyPlanFile : ISymelorFileSerializable, IStringBuilderAppendable
    {
        /// <summary>
        /// The Number of the Keyplan.
        /// </summary>
        public string KeyPlanNumber { get; set; }

        /// <summary>
        /// The system protection code to protect keyplan usage.
        /// </summary>
        public uint Spc { get; set; }

        /// <summary>
        /// Hash value over the file content for integrity protection.
        /// </summary>
        public byte[] FileHash { get; set; }

        /// <summary>
        /// This class defines all general information need by
        /// an Actuator keyplan managemnet system.
        /// It is the DTO for the keyplan file on programmer level.
        /// </summary>
        public KeyPlanFile()
        {
        }

        /// <summary>
        /// This class defines all general information need by
        /// an Actuator keyplan managemnet system.
        /// It is the DTO for the keyplan file on programmer level.
        /// </summary>
        /// <param name="keyPlanNumber"></param>
        /// <param name="spc"></param>
        public KeyPlanFile(string keyPlanNumber, uint spc)
        {
            // FileHash is not set here and stays null until it is assigned.
            KeyPlanNumber = keyPlanNumber;
            Spc = spc;
        }

        /// <summary>
        /// Writes only KeyPlanNumber and Spc; FileHash is left out of the text.
        /// </summary>
        public StringBuilder Append(StringBuilder stringBuilder)
        {
            InfoBuilder.AddInfoLine(stringBuilder, "KeyPlanNumber: ", KeyPlanNumber);
            // X08 pads the uint to eight hex digits; for example, Spc 255 prints as 0x000000FF.
            InfoBuilder.AddInfoLine(stringBuilder, "Spc          : 0x{0:X08}", Spc);
            return stringBuilder;
        }
    }
}
