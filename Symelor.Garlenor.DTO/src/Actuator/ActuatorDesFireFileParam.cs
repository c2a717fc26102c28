using System;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// DesFire specific parameters, that are also encoded into ACT.
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorDesFireFileParam
    {
        /// <summary>
        /// These values are only stored; this class does no range checking of the key number or the
        /// encryption mode.
        /// </summary>
        private Byte _DesFireKeyNumber;
        private MifareCommunicationEncryption _DesFireCommunicationEncryptionMode;
        private Boolean _UseStandardDataFile;

        /// <summary>
        /// The key number is a single byte, so it is limited to 0 to 255.
        /// </summary>
        public Byte DesFireKeyNumber { get => _DesFireKeyNumber; set => _DesFireKeyNumber = value; }

        public MifareCommunicationEncryption DesFireCommunicationEncryptionMode { get => _DesFireCommunicationEncryptionMode; set => _DesFireCommunicationEncryptionMode = value; }
   
        /// <summary>
        /// Hardbooking modules can use the standard DataFile (64kb), 
        /// but other modules need a basic DataFile.
        /// </summary> 
        public Boolean  UseStandardDataFile { get => _UseStandardDataFile; set => _UseStandardDataFile = value; }
    }
}
