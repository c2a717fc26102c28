using System;
using System.Collections.Generic;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// C#-Object for the cabinet lock appliation of a Symelor SAM
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorCabinetLock : IStringBuilderAppendable
    {
        /// <summary>
        /// Static number used by the cabinet lock
        /// </summary>
        private uint? _LockerNumber;

        /// <summary>
        /// Defines the operation mode of the internal state machine of the cabinet lock 
        /// </summary>
        private CabinetLockOperationMode _OperationMode;

        /// <summary>
        /// Defines if a relocking of the cabinet lock is allowed after an engaged open cycle
        /// </summary>
        private CabinetLockLockBehaviour _LockBehaviour;

        /// <summary>
        /// List of maintenance media which allow a open cycle of the lock regardless of the operation mode (closed or maintenance area only)
        /// </summary>
        private List<ActuatorMaintenanceMedia> _MaintenanceMedias;

        /// <summary>
        /// Optional cabinet lock settings
        /// </summary>
        private CabinetlockSettings? _Settings;


        /// <summary>
        /// Locker number accessor
        /// </summary>
        /// <value>Static number used by the cabinet lock</value>
        [PD1460Compatible]
        public uint? LockerNumber
        {
            // Null means no locker number is set.
            get { return _LockerNumber; }
            set { _LockerNumber = value; }
        }

        /// <summary>
        /// Operation mode of the cabinet lock accessor
        /// </summary>
        /// <value>Defines the operation mode of the internal state machine of the cabinet lock</value> 
        [PD1460Compatible]
        public CabinetLockOperationMode OperationMode
        {
            get { return _OperationMode; }
            set { _OperationMode = value; }
        }

        /// <summary>
        /// Close behaviour accessor
        /// </summary>
        /// <value>Defines if a relocking of the cabinet lock is allowed after an engaged open cycle</value>
        [PD1460Compatible]
        public CabinetLockLockBehaviour LockBehaviour
        {
            get { return _LockBehaviour; }
            set { _LockBehaviour = value; }
        }

        /// <summary>
        /// Maintenance media accessor
        /// </summary>
        /// <value>List of maintenance media which allow a open cycle of the lock regardless of the operation mode (closed or area only)</value>
        [PD1460Compatible]
        public List<ActuatorMaintenanceMedia> MaintenanceMedias
        {
            get { return _MaintenanceMedias; }
            set { _MaintenanceMedias = value; }
        }

        /// <summary>
        /// Cabinet lock settings accessor
        /// </summary>
        /// <value>Optional cabinet lock settings</value>
        [PD1460Compatible]
        public CabinetlockSettings? Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }


        /// <summary>
        /// Sets default values
        /// </summary>
        public ActuatorCabinetLock()
        {
            // Defaults: access-control operation with relocking by authorized media; the other
            // members stay null.
            OperationMode = CabinetLockOperationMode.AccessControl;
            LockBehaviour = CabinetLockLockBehaviour.AuthorizedMedia;
        }


        /// <summary>
        /// Appends ActuatorCabinetLock Value to a StringBuilder for Log file
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // A null list is reported as zero media.
            int nNumberOfMaintenanceMedias = MaintenanceMedias != null ? MaintenanceMedias.Count : 0;

            InfoBuilder.AddInfoLine(text, "OperationMode : {0}", OperationMode);
            InfoBuilder.AddInfoLine(text, "CloseBehaviour: {0}", LockBehaviour);
            // The hex form is added only when a value exists; a null LockerNumber prints through
            // the plain {0}.
            InfoBuilder.AddInfoLine(text, "LockerNumber  : " + (LockerNumber.HasValue ? "{0} (0x{0:X})" : "{0}"), LockerNumber);
            InfoBuilder.AddInfoLine(text, "Settings      : {0}", Settings);

            InfoBuilder.AddInfoLine(text, "Maintenance Medias:");
            InfoBuilder.AddInfoLine(text, "{0}Number of Maintenance Medias: {1}", InfoBuilder.InfoTextIndent1, nNumberOfMaintenanceMedias);

            if (MaintenanceMedias != null)
            {
                foreach (ActuatorMaintenanceMedia maintenanceMedia in MaintenanceMedias)
                {
                    // Each element is appended as is; a null entry in the list would throw here.
                    maintenanceMedia.Append(text);
                }
            }

            return text;
        }
    }
}
