using System;
using System.Collections.Generic;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.Biometrics;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock;
using Symelor.Garlenor.DTO.MediaApplications.Data.ManagerSeal;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// Context holding the application data of a media.
    /// </summary>
    [Serializable]
    public class MediaDataContext : ContextBase
    {
        /// <summary>
        /// Only a flag carried for the writer; this class never reads it, so its effect lies with
        /// whoever consumes the context.
        /// </summary>
        private bool _DoOnlyWriteIfExists;

        /// <summary>
        /// CardLink data
        /// </summary>
        private CardLinkAccess _CardLinkAccess;

        /// <summary>
        /// One Step Service data
        /// </summary>
        private OSS _OSS;

        /// <summary>
        /// Identification data
        /// </summary>
        private Identification _Identification;

        /// <summary>
        /// ManagerSeal data
        /// </summary>
        private ManagerSeal _ManagerSeal;

        /// <summary>
        /// Box-Lock Service (ActiveKey)
        /// </summary>
        private CardLinkService _CardLinkService;

        /// <summary>
        /// CardLinkTemporaryMaster
        /// </summary>
        private CardLinkTemporaryMaster _CardLinkTemporaryMaster;

        /// <summary>
        /// ActuatorStatus data
        /// </summary>
        private ActuatorStatus _ActuatorStatus;

        /// <summary>
        /// Traceback data list
        /// </summary>
        private List<TracebackItem> _TracebackItemList;

        /// <summary>
        /// Traceback data
        /// </summary>
        private TracebackItem _TracebackItem;

        /// <summary>
        /// Locker data
        /// </summary>
        private LockerLock _LockerLock;

        /// <summary>
        /// Free Selecction data
        /// </summary>
        private FreeSelection _FreeSelection;

        /// <summary>
        /// Biometric template data for TwinTAC
        /// </summary>
        private Biometric _Biometric;

        /// <summary>
        /// Indicates if the data should be written only when the sector for speciefied  datatype is available
        /// </summary>
        public bool DoOnlyWriteIfExists
        {
            // A plain flag with no validation; false by default, so data is written whether or not
            // the target sector exists unless a caller sets it.
            get { return _DoOnlyWriteIfExists; }
            set { _DoOnlyWriteIfExists = value; }
        }

        
        /// <summary>
        /// CardLink data
        /// </summary>
        public CardLinkAccess CardLinkAccess
        {
            // Every application slot below is null until set; a null slot means that application
            // carries no data in this context.
            get { return _CardLinkAccess; }
            set { _CardLinkAccess = value; }
        }

        /// <summary>
        /// One Step Service data
        /// </summary>
        public OSS OSS
        {
            get { return _OSS; }
            set { _OSS = value; }
        }

        /// <summary>
        /// Identification data
        /// </summary>
        public Identification Identification
        {
            get { return _Identification; }
            set { _Identification = value; }
        }

        /// <summary>
        /// ManagerSeal data
        /// </summary>
        public ManagerSeal ManagerSeal
        {
            get { return _ManagerSeal; }
            set { _ManagerSeal = value; }
        }

        /// <summary>
        /// Box-Lock Service (Activekey)
        /// </summary>
        public CardLinkService CardLinkService
        {
            get { return _CardLinkService; }
            set { _CardLinkService = value; }
        }

        /// <summary>
        /// CardLinkTemporaryMaster
        /// </summary>
        public CardLinkTemporaryMaster CardLinkTemporaryMaster
        {
            get { return _CardLinkTemporaryMaster; }
            set { _CardLinkTemporaryMaster = value; }
        }

        /// <summary>
        /// Actuator status
        /// </summary>
        public ActuatorStatus ActuatorStatus
        {
            get { return _ActuatorStatus; }
            set { _ActuatorStatus = value; }
        }

        /// <summary>
        /// Traceback data
        /// </summary>
        public List<TracebackItem> TracebackItemList
        {
            // No list is created here, so this stays null until assigned; callers must test for
            // null before adding items.
            get { return _TracebackItemList; }
            set { _TracebackItemList = value; }
        }

        /// <summary>
        /// Traceback data
        /// </summary>
        public TracebackItem TracebackItem
        {
            // A single traceback entry kept apart from TracebackItemList; the two are not kept in
            // step by this class.
            get { return _TracebackItem; }
            set { _TracebackItem = value; }
        }

        /// <summary>
        /// Locker data
        /// </summary>
        public LockerLock LockerLock
        {
            get { return _LockerLock; }
            set { _LockerLock = value; }
        }

        /// <summary>
        /// Free Selection data
        /// </summary>
        public FreeSelection FreeSelection
        {
            get { return _FreeSelection; }
            set { _FreeSelection = value; }
        }

        /// <summary>
        /// Biometric template data for TwinTAC
        /// </summary>
        public Biometric Biometric
        {
            get { return _Biometric; }
            set { _Biometric = value; }
        }

       
        /// <summary>
        /// Leaves every application slot null, so a fresh context describes no data at all.
        /// </summary>
        public MediaDataContext() : base()
        {
        }
    }
}
