using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Search entry
    /// </summary>
    /// <remarks>
    /// S008.R001: "Identification application configuration"
    /// </remarks>
    [Serializable]
    public class ActuatorMifareSearchEntry
    {
        /// <summary>
        /// Index of the configured application. 
        /// </summary>
        public ushort ApplicationIndex
        {
            // Index into the configured applications, separate from the DESFire and Classic
            // application IDs below.
            get { return _ApplicationIndex; }
            set { _ApplicationIndex = value; }
        }
        private ushort _ApplicationIndex;

        /// <summary>
        /// Identification number of the configured DESFire application 
        /// </summary>
        public uint DesFireApplicationId
        {
            get { return _DesFireApplicationId; }
            set { _DesFireApplicationId = value; }
        }
        private uint _DesFireApplicationId;
        /// <summary>
        /// Identifier of the configured DESFire file inside the 
        /// configured DESFire application id 
        /// </summary>
        public byte DesFireFileId
        {
            get { return _DesFireFileId; }
            set { _DesFireFileId = value; }
        }
        private byte _DesFireFileId;
        /// <summary>
        /// Identification number of the configured classic MIFARE application
        /// </summary>
        public ushort ClassicApplicationId
        {
            get { return _ClassicApplicationId; }
            set { _ClassicApplicationId = value; }
        }
        private ushort _ClassicApplicationId;
        /// <summary>
        /// Generic sectors in the configured classic Mifare application,
        /// the bit coding places the user defined site key in the respective 
        /// sector. The amount of bits set to "1" in this array determines 
        /// the amount of used site keys
        /// </summary>
        public byte[] ClassicMadLessBitField
        {
            // Each set bit puts the site key in that sector, so the number of set bits is the
            // number of site keys used.
            get { return _ClassicMadLessBitField; }
            set { _ClassicMadLessBitField = value; }
        }
        private byte[] _ClassicMadLessBitField;
        /// <summary>
        /// Identification File Type
        /// </summary>
        /// <remarks>
        /// (locking device 3series only) ==    0x00: Identification file is a data file option==0x01: 
        /// Identification file is a value file
        /// </remarks>
        /// <value>
        /// Null is allowed to indicate, that identification file type is not present in the ActuatorMifareSearchEntry
        /// </value>
        public IdentificationFileKindMifare? IdentificationFileType
        {
            // Null means the entry has no file type, which differs from a data file type.
            get { return _IdentificationFileType; }
            set { _IdentificationFileType = value; }
        }
        private IdentificationFileKindMifare? _IdentificationFileType;
        /// <summary>
        /// Shared DESFire file access parameters
        /// </summary>
        /// <value>
        /// Null is allowed, if  file access parameter are not present
        /// </value>
        public ActuatorDesFireFileParam DesFireFileParam
        {
            // Null is allowed when the entry has no DESFire file access parameters.
            get { return _DesFireFileParam; }
            set { _DesFireFileParam = value; }
        }
        private ActuatorDesFireFileParam _DesFireFileParam;
    }
}
