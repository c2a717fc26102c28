using System;

namespace Symelor.Garlenor.DTO.Actuator
{
		/// <summary>
		/// Base class for ActuatorUserMedia3 (Actuator) and ActuactorUserMedia4 (Camp).
		/// </summary>
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    public class ActuatorUserMediaBase
    {
        /// <summary>
        /// Unique ID of the user medium.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public UID Uid
        {
            // Shared base for the user media types; the UID is the identity of the medium.
            get { return _Uid; }
            set { _Uid = value; }
        }
        private UID _Uid;

        /// <summary>
        /// Byte array to specify the UidType
        /// </summary>
        [PD1460Compatible]
        public UidType UidType
        {
            get { return _UidType; }
            set { _UidType = value; }
        }
        private UidType _UidType;

        /// <summary>
        /// A masterless user medium has an optional reference to a master medium. 
        /// Normal masterless user media have none, so Null shall be used here.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public byte? MasterMediaIndex
        {
            // Null means no master; index 0 is a real master slot, so it cannot stand for "no
            // master".
            get { return _MasterMediaIndex; }
            set { _MasterMediaIndex = value; }
        }
        private byte? _MasterMediaIndex;
    }
}
