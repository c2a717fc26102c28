/*
 * Holds one shared table of default settings per DESfire file class, filled once by the static
 * constructor through Add and keyed by the file's runtime type. Each file class reads its own
 * entry into its static Specifications field, and the DesFireFile getters fall back to that entry
 * whenever an instance has not set its own value. For example, a new DesFireBasicFile reports
 * ReadAccessKeyIndex 0x0E and Encryption Full3Des from its entry until a caller assigns them. The
 * table is filled before any file class can read it, because that read is what first runs this
 * class's static initialization.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.DealerFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.MasterFiles;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    /// <summary>
    /// Represents the specifications for all file types.
    /// </summary>
    [Serializable]
    public class DesFireFileSpecification
    {
        #region Read Only Properties

        /// <summary>
        /// The key length of all DESfire key types.
        /// </summary>
        public static readonly byte DesFireKeyLength = 16;

        #endregion

        #region Private Static Methods
        /// <summary>
        /// Field initializers run before the static constructor body, so the dictionary exists
        /// before the first Add call. A file class whose type has no entry here fails its own
        /// static initialization, because the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        internal static readonly Dictionary<Type, DesFireFileSpecification> FileSpecifications = new Dictionary<Type, DesFireFileSpecification>();

        /// <summary>
        /// Arguments to Add are, in order: read, write, read-write and change-access-rights key
        /// indexes, application index, default file id, maximum number of files, the
        /// create/delete-without-authentication flag, file type, encryption and application. Each
        /// type may be added only once, since Dictionary.Add throws on a repeated key.
        /// </summary>
        static DesFireFileSpecification()
        {
            // CommonFiles
            Add(typeof(DesFireBasicFile), 0x0E, 0x00, 0x00, 0x00,
                44524, 0x00, 0x01, false,
                DesFireFileType.Data, EncryptionType.Full3Des, SymelorApplication.Common);

            // This type is registered here, but its class is not among the files shown.
            Add(typeof(DesFireModificationsFile), 0x01, 0x00, 0x00, 0x00,
                44524, 0x01, 0x01, false,
                DesFireFileType.Data, EncryptionType.Macing, SymelorApplication.Common);
            
            // AccessFiles
            Add(typeof(DesFireCardLinkDataFile), 0x01, 0x00, 0x00, 0x00,
                0, 0x02, 0x10, false,
                DesFireFileType.Data, EncryptionType.Macing, SymelorApplication.Access);

            // Backup file type with Plain encryption; DefaultFileId 0x03 is read only through
            // DefaultFileId, since this class's constructors do not assign FileId.
            Add(typeof(DesFireActuatorStatusFile), 0x0E, 0x00, 0x00, 0x00,
                0, 0x03, 0x01, false,
                DesFireFileType.Backup, EncryptionType.Plain, SymelorApplication.Access);

            Add(typeof(DesFireIdentificationFile), 0x01, 0x00, 0x00, 0x00,
                0, 0x00, 0x01, false,
                DesFireFileType.Data, EncryptionType.Macing, SymelorApplication.Access);

            // The CyclicRecord file type goes with a DesFireRecordFile subclass; its size comes
            // from RecordSize and NumberOfRecords rather than Size.
            Add(typeof(DesFireTraceBackFile), 0x01, 0x00, 0x00, 0x00,
                0, 0x01, 0x01, false,
                DesFireFileType.CyclicRecord, EncryptionType.Plain, SymelorApplication.Access);

            // This entry and the next use the same default file id 0x04 and maximum of 8 files
            // under the same application.
            Add(typeof(DesFireLockerLockFile), 0x0E, 0x00, 0x00, 0x00,
                0, 0x04, 0x08, false,
                DesFireFileType.Backup, EncryptionType.Plain, SymelorApplication.Access);           
            
            Add(typeof(DesFireFreeSelectionFile), 0x0E, 0x00, 0x00, 0x00,
                0, 0x04, 0x08, false,
                DesFireFileType.Backup, EncryptionType.Plain, SymelorApplication.Access);

            // OSS
            Add(typeof(DesFireOSSInfoFile), 0x01, 0x01, 0x01, 0x00,
                0, 0x00, 0x01, true,
                DesFireFileType.Data, EncryptionType.Full3Des, SymelorApplication.Access);

            // The OSS entries share read, write and read-write key index 0x01 and set
            // CreateDeleteFilesWithoutAuthentication to true. Their constructors assign
            // ApplicationId explicitly, so the Access value stored here is returned only when that
            // assignment is absent.
            Add(typeof(DesFireOSSDataFile), 0x01, 0x01, 0x01, 0x00,
                0, 0x01, 0x01, true,
                DesFireFileType.Backup, EncryptionType.Full3Des, SymelorApplication.Access);

            Add(typeof(DesFireOSSEventFile), 0x01, 0x01, 0x01, 0x00,
                 0, 0x02, 0x01, true,
                 DesFireFileType.Backup, EncryptionType.Full3Des, SymelorApplication.Access);

            Add(typeof(DesFireOSSBlacklistFile), 0x01, 0x01, 0x01, 0x00,
                 0, 0x03, 0x01, true,
                 DesFireFileType.Backup, EncryptionType.Full3Des, SymelorApplication.Access);

            // Default file ids for the five OSS entries run from 0x00 to 0x04 in the order they
            // are registered.
            Add(typeof(DesFireOSSCustExtensionsFile), 0x01, 0x01, 0x01, 0x00,
                 0, 0x04, 0x01, true,
                 DesFireFileType.Backup, EncryptionType.Full3Des, SymelorApplication.Access);

            // BiometricFiles
            Add(typeof(DesFireBiometricFile), 0x01, 0x00, 0x00, 0x00,
                1, 0x00, 0x10, false,
                DesFireFileType.Data, EncryptionType.Full3Des, SymelorApplication.Biometric);

            // MasterAFiles
            Add(typeof(DesFireSiteKeyPacketFile), 0x01, 0x00, 0x00, 0x00,
                44521, 0x00, 0x08, false,
                DesFireFileType.Data, EncryptionType.Full3Des, SymelorApplication.MasterA);

            // This entry and the three after it use the same application index 44521 and read key
            // index 0x0E, differing only in default file id.
            Add(typeof(DesFireSiteKeyFingerprintsFile), 0x0E, 0x00, 0x00, 0x00,
                44521, 0x08, 0x01, false,
                DesFireFileType.Data, EncryptionType.Plain, SymelorApplication.MasterA);

            Add(typeof(DesFireParentInfoFile), 0x0E, 0x00, 0x00, 0x00,
                44521, 0x09, 0x01, false,
                DesFireFileType.Data, EncryptionType.Plain, SymelorApplication.MasterA);

            Add(typeof(DesFireCardConfigurationFile), 0x0E, 0x00, 0x00, 0x00,
                44521, 0x0A, 0x01, false,
                DesFireFileType.Data, EncryptionType.Plain, SymelorApplication.MasterA);

            // Uses application index 44521 like the MasterA entries, while its ApplicationId comes
            // from SymelorApplication.MasterC.
            Add(typeof(DesFireManagerSealFile), 0x0E, 0x00, 0x00, 0x00,
                44521, 0x0E, 0x01, false,
                DesFireFileType.Data, EncryptionType.Plain, SymelorApplication.MasterC);

            // DealerFiles
            Add(typeof(DesFireDealerCodeFile), 0x0E, 0x00, 0x00, 0x00,
                19571, 0x0F, 0x01, false,
                DesFireFileType.Data, EncryptionType.Plain, SymelorApplication.DealerCode);

            // The two MasterT entries differ only in application index and application.
            Add(typeof(DesFireMasterT1File), 0x01, 0x00, 0x00, 0x00,
                27456, 0x00, 0x01, false,
                DesFireFileType.Data, EncryptionType.Full3Des, SymelorApplication.MasterTPrimary);

            Add(typeof(DesFireMasterT2File), 0x01, 0x00, 0x00, 0x00,
                62330, 0x00, 0x01, false,
                DesFireFileType.Data, EncryptionType.Full3Des, SymelorApplication.MasterTSecundary);

        }

        /// <summary>
        /// Being private, this constructor lets only Add create instances, so every specification
        /// comes from the static table.
        /// </summary>
        private DesFireFileSpecification() { }

        /// <summary>
        /// Copies each argument into the matching property and stores the result under the given
        /// type.
        /// </summary>
        private static void Add(Type type, int readAccessKeyIndex, int writeAccessKeyIndex, int readWriteAccessKeyIndex, int changeAccessRightsKeyIndex, ushort applicationIndex, int defaultFileId, int maxNumberOfFiles, bool createDeleteFilesWithoutAuthentication, DesFireFileType fileType, EncryptionType encryption, SymelorApplication applicationType)
        {
            DesFireFileSpecification newFileSpecification = new DesFireFileSpecification();
            newFileSpecification.ReadAccessKeyIndex = readAccessKeyIndex;
            newFileSpecification.WriteAccessKeyIndex = writeAccessKeyIndex;
            newFileSpecification.ReadWriteAccessKeyIndex = readWriteAccessKeyIndex;
            newFileSpecification.ChangeAccessRightsKeyIndex = changeAccessRightsKeyIndex;
            newFileSpecification.FileType = fileType;
            newFileSpecification.Encryption = encryption;
            newFileSpecification.DefaultFileId = defaultFileId;
            // The enum value is cast straight to uint, so ApplicationId holds the numeric value of
            // the SymelorApplication member. DesFireDealerCodeFile overrides ApplicationId and
            // does not read this value.
            newFileSpecification.ApplicationId = (uint)applicationType;
            newFileSpecification.MaxNumberOfFiles = maxNumberOfFiles;
            // DesFireDealerCodeFile also overrides ApplicationIndex, returning 19571 or 44521 from
            // its own ApplicationId instead of this value.
            newFileSpecification.ApplicationIndex = applicationIndex;
            newFileSpecification.CreateDeleteFilesWithoutAuthentication = createDeleteFilesWithoutAuthentication;

            // The stored instance is shared by all files of this type. Encryption has a public
            // setter, so changing it on the shared instance changes the fallback for every file of
            // that type that has no Encryption of its own.
            FileSpecifications.Add(type, newFileSpecification);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The standard read access key index to use for this file type.
        /// </summary>
        public int ReadAccessKeyIndex { get; private set; }

        /// <summary>
        /// The standard write access key index to use for this file type.
        /// </summary>
        public int WriteAccessKeyIndex { get; private set; }

        /// <summary>
        /// The standard read and write access key index to use for this file type.
        /// </summary>
        public int ReadWriteAccessKeyIndex { get; private set; }

        /// <summary>
        /// The standard change access rights key index to use for this file type.
        /// </summary>
        public int ChangeAccessRightsKeyIndex { get; private set; }

        /// <summary>
        /// The standard file type of this file type.
        /// </summary>
        public DesFireFileType FileType { get; private set; }

        /// <summary>
        /// The standard encryption type of this file type.
        /// </summary>
        public EncryptionType Encryption { get; set; }

        /// <summary>
        /// The standard default file index of this file type.
        /// </summary>
        public int DefaultFileId { get; private set; }

        /// <summary>
        /// The standard application Id this file type belongs to.
        /// </summary>
        public uint ApplicationId { get; private set; }

        /// <summary>
        /// The standard application index this file type belongs to.
        /// </summary>
        public ushort ApplicationIndex { get; private set; }

        /// <summary>
        /// Indicates that this file is able to format the chip without authentication.
        /// </summary>
        public bool CreateDeleteFilesWithoutAuthentication { get; private set; }

        /// <summary>
        /// The standard maximum number of files of this type.
        /// </summary>
        public int MaxNumberOfFiles { get; private set; }

        #endregion
    }
}
