/*
 * Holds one site's card layout: its DesFire and Classic files, its foreign (third-party)
 * applications and its badge configurations. These are kept in private lists and handed out only
 * as fresh list copies. Files enter through the add methods, which check per-application and
 * per-type limits, choose a DesFire FileId among the 16 slots of the file's application, and stamp
 * the site key onto each file; the delete methods first strip the item from every badge
 * configuration that holds it. ReEnumerateAllFiles gives every file and foreign application a
 * running Id, reusing the Id of a matching badge-configuration entry, and the copy constructor
 * runs it on the source before deep-copying. Constructors build an empty site, a standard layout
 * for one site key, or a copy, and a static property lazily builds one shared default layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;


namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// All changes to the five private lists go through the add, delete and reset methods, which
    /// keep the badge configurations in step with the site lists.
    /// </summary>
    [System.Serializable]
    public class SiteConfiguration
    {
        #region Constants

        /// <summary>
        /// Written into SiteSchemaVersion by the key-index constructor and by the default layout,
        /// while the parameterless constructor starts at 0.
        /// </summary>
        public const ushort SiteConfigurationSchemaVersion = 4;
        /// <summary>
        /// Name given to the Classic badge configuration that the key-index constructor creates
        /// when addBadgeConfiguration is true; the next constant names the DesFire one.
        /// </summary>
        public const string SymelorStandardApplicationSetMc1 = "KSAS1-MIC";
        public const string SymelorStandardApplicationSetMd1 = "KSAS1-MID";

        // Default Files (DesFire and Classic)
        public const string CardIdFileName = "Identification";
        /// <summary>
        /// These names are assigned by the GetStandard factories below. Files built by
        /// DefaultSiteConfiguration do not go through those factories, so they keep whatever Name
        /// their own constructors give them.
        /// </summary>
        public const string CardLinkFileName = "CardLink Data";
        public const string ActuatorStatusFileName = "CardLink Actuator Status";
        public const string TracebackFileName = "Traceback";
        public const string KcaFileName = "KCA";

        // 3rd-Party Files (DesFire Files only)
        public const string BiometricFileName = "Biometric Application";
        public const string FreeSelectionFileName = "FreeSelection Application";
        public const string ThirdPartyFileName = "3rd-Party";

        #endregion

        #region Properties
        public string Name { get; set; }

        /// <summary>
        /// 0 after the parameterless constructor, SiteConfigurationSchemaVersion after the
        /// key-index constructor or the default layout, and the source's value after a copy.
        /// </summary>
        public ushort SiteSchemaVersion
        {
            get; set;
        }

        /// <summary>
        /// Set to the current time by the parameterless and key-index constructors and carried over
        /// by the copy constructor; the add and delete methods here do not touch it.
        /// </summary>
        public TimeStamp Modified
        {
            get; set;
        }

        /// <summary>
        /// Starts at int.MaxValue, and the expiration below starts at TimeStamp.MaxValue, in the
        /// parameterless and key-index constructors; the copy constructor carries both over and no
        /// other method here changes them.
        /// </summary>
        public int CreateApplicationCounter
        {
            get; set;
        }

        public TimeStamp CreateApplicationExpiration
        {
            get; set;
        }

        /// <summary>
        /// Stamped onto every file added through AddDesFireFile and AddClassicFile (Classic KCA
        /// files excepted) and onto foreign applications as a byte; changing it later does not
        /// update items already added.
        /// </summary>
        public ApplyingKeyType SiteKeyIndex { get; set; }

        public bool ShowReadOnlyKey { get; set; }

        public List<byte> MaintenanceKey { get; set; }

        /// <summary>
        /// Each getter builds a new List from a private list, so adding to or removing from the
        /// returned list leaves the configuration unchanged, while the elements are the same
        /// objects and edits to them do take effect.
        /// </summary>
        public List<DesFireFile> DesFireFiles
        {
            get { return new List<DesFireFile>(DesFireFilesInternal); }
        }

        public List<ClassicFile> ClassicFiles
        {
            get { return new List<ClassicFile>(ClassicFilesInternal); }
        }

        public List<DesFireForeignApplication> DesFireForeignApplications
        {
            get { return new List<DesFireForeignApplication>(DesFireForeignApplicationsInternal); }
        }

        public List<ClassicForeignApplication> ClassicForeignApplications
        {
            get { return new List<ClassicForeignApplication>(ClassicForeignApplicationsInternal); }
        }

        public List<BadgeConfiguration> BadgeConfigurations
        {
            get { return new List<BadgeConfiguration>(BadgeConfigurationsInternal); }
        }

        /// <summary>
        /// This is only needed (intern) over the lifetime of a tool session.
        /// Will not be serialized or saved as the name might indicate.
        /// </summary>
        [XmlIgnore]
        public Guid Guid { get; set; }

        /// <summary>
        /// The backing lists; only constructors assign them, so they are not null for the methods
        /// below, and only the add, delete and reset methods change their membership.
        /// </summary>
        private List<DesFireFile> DesFireFilesInternal { get; set; }
        private List<ClassicFile> ClassicFilesInternal { get; set; }
        private List<DesFireForeignApplication> DesFireForeignApplicationsInternal { get; set; }
        private List<ClassicForeignApplication> ClassicForeignApplicationsInternal { get; set; }
        private List<BadgeConfiguration> BadgeConfigurationsInternal { get; set; }
        #endregion


        #region static, readonly object
        /// <summary>
        /// Number of FileId slots in one DesFire application: ids 0 to 15 index the usedFileIds
        /// arrays in the id-assignment methods, and AddDesFireFile refuses a seventeenth file in
        /// the same application.
        /// </summary>
        public static readonly int MaxNumberOfDesFireFilesPerApplication = 16;

        /// <summary>
        /// Built on first access and cached in _DefaultSiteConfiguration, so every caller gets the
        /// same instance and a change made by one caller is seen by all later ones. Files are added
        /// through AddClassicFile and AddDesFireFile, so they pass the type and count checks,
        /// receive the default SiteKeyIndex, and the DesFire files get their FileIds from the
        /// assignment methods.
        /// </summary>
        public static SiteConfiguration DefaultSiteConfiguration
        {
            get
            {
                if (_DefaultSiteConfiguration == null)
                {
                    _DefaultSiteConfiguration = new SiteConfiguration();
                    // Set before any file is added so the cached layout carries the current schema
                    // rather than the 0 left by the parameterless constructor.
                    _DefaultSiteConfiguration.SiteSchemaVersion = SiteConfigurationSchemaVersion;

                    _DefaultSiteConfiguration.AddClassicFile(new ClassicIdentificationFile());

                    // Uses the same 512 door groups and 9 reservation and 9 single rights as the
                    // standard card-link factories.
                    ClassicCardLinkDataFile cardLinkFile =
                        new ClassicCardLinkDataFile(ClassicCardLinkDataFile.DefaultSize);
                    cardLinkFile.NumberOfDoorGroups = 512;
                    cardLinkFile.NumberOfReservationRights = 9;
                    cardLinkFile.NumberOfSingleRights = 9;
                    _DefaultSiteConfiguration.AddClassicFile(cardLinkFile);

                    _DefaultSiteConfiguration.AddClassicFile(new ClassicActuatorStatusFile());
                    _DefaultSiteConfiguration.AddClassicFile(new ClassicLockerLockFile());

                    _DefaultSiteConfiguration.AddDesFireFile(new DesFireIdentificationFile());
                    _DefaultSiteConfiguration.AddDesFireFile(new DesFireTraceBackFile(DesFireTraceBackFile.DefaultNumberOfRecords));

                    DesFireCardLinkDataFile desfireCardLinkFile = 
                        new DesFireCardLinkDataFile(DesFireCardLinkDataFile.DefaultSize);
                    desfireCardLinkFile.NumberOfDoorGroups = 512;
                    desfireCardLinkFile.NumberOfReservationRights = 9;
                    desfireCardLinkFile.NumberOfSingleRights = 9;
                    _DefaultSiteConfiguration.AddDesFireFile(desfireCardLinkFile);

                    _DefaultSiteConfiguration.AddDesFireFile(new DesFireActuatorStatusFile());
                    _DefaultSiteConfiguration.AddDesFireFile(new DesFireFreeSelectionFile());
                    // Sized with MinSize, while the biometric file of the key-index constructor
                    // uses DefaultSize.
                    _DefaultSiteConfiguration.AddDesFireFile(new DesFireBiometricFile(DesFireBiometricFile.MinSize));
                }

                return _DefaultSiteConfiguration;
            }
        }

        /// <summary>
        /// Null until DefaultSiteConfiguration is first read; after that it holds the shared
        /// instance for the life of the process.
        /// </summary>
        private static SiteConfiguration _DefaultSiteConfiguration = null;
        #endregion

        #region Ctor(s)

        /// <summary>
        /// Creates an empty site: all lists empty, a fresh Guid, the current time, an unlimited
        /// counter and expiration, and the default value of SiteKeyIndex.
        /// </summary>
        public SiteConfiguration()
        {
            DesFireFilesInternal = new List<DesFireFile>();
            ClassicFilesInternal = new List<ClassicFile>();
            DesFireForeignApplicationsInternal = new List<DesFireForeignApplication>();
            ClassicForeignApplicationsInternal = new List<ClassicForeignApplication>();
            BadgeConfigurationsInternal = new List<BadgeConfiguration>();
            Guid = Guid.NewGuid();
            Modified = TimeStamp.Now;
            CreateApplicationCounter = int.MaxValue;
            CreateApplicationExpiration = TimeStamp.MaxValue;
            SiteSchemaVersion = 0; // Must be 0 if nothing has been added yet!
            MaintenanceKey = new List<byte>();
        }

        /// <summary>
        /// Builds the standard layout for one site key: three Classic files and five DesFire files,
        /// each made by a factory that names it, stamps the key and builds its key priority. The
        /// files go straight into the private lists, so the checks and FileId assignment of
        /// AddClassicFile and AddDesFireFile do not run; the DesFire factories set FileId to
        /// DefaultFileId themselves, except the biometric one.
        /// </summary>
        public SiteConfiguration(byte siteKeyIndex, bool addBadgeConfiguration)
        {
            // The byte is cast without a range check; the same byte also seeds each file's key
            // priority, so for example 2 gives the order 2,0,1,3,4,5,6,7.
            SiteKeyIndex = (ApplyingKeyType)siteKeyIndex;

            Guid = Guid.NewGuid();
            SiteSchemaVersion = SiteConfigurationSchemaVersion;
            MaintenanceKey = new List<byte>();
            DesFireFilesInternal = new List<DesFireFile>();
            ClassicFilesInternal = new List<ClassicFile>();
            DesFireForeignApplicationsInternal = new List<DesFireForeignApplication>();
            ClassicForeignApplicationsInternal = new List<ClassicForeignApplication>();
            BadgeConfigurationsInternal = new List<BadgeConfiguration>();

            // The order matters: the badge block below takes indexes 0 to 2, which are
            // identification, card link and actuator status in both the Classic and the DesFire
            // list.
            ClassicFilesInternal.Add(GetStandardClassicIdentificationFile(siteKeyIndex));
            ClassicFilesInternal.Add(GetStandardClassicCardLinkFile(siteKeyIndex));
            ClassicFilesInternal.Add(GetStandardClassicActuatorStatusFile(siteKeyIndex));

            DesFireFilesInternal.Add(GetStandardDesFireIdentificationFile(siteKeyIndex));
            DesFireFilesInternal.Add(GetStandardDesFireCardLinkFile(siteKeyIndex));
            DesFireFilesInternal.Add(GetStandardDesFireActuatorStatusFile(siteKeyIndex));
            DesFireFilesInternal.Add(GetStandardDesFireTracebackFile(siteKeyIndex));
            DesFireFilesInternal.Add(GetStandardDesFireBiometricFile(siteKeyIndex));

            // Only the first three files of each list go into the badge configurations; the
            // DesFire traceback and biometric files stay site-only.
            if (addBadgeConfiguration)
            {
                ClassicBadgeConfiguration classicBadgeConfig = new ClassicBadgeConfiguration(this);
                classicBadgeConfig.Name = SymelorStandardApplicationSetMc1;

                DesFireBadgeConfiguration desfireBadgeConfig = new DesFireBadgeConfiguration(this);
                desfireBadgeConfig.Name = SymelorStandardApplicationSetMd1;

                classicBadgeConfig.AddClassicFile(ClassicFilesInternal[0]);
                classicBadgeConfig.AddClassicFile(ClassicFilesInternal[1]);
                classicBadgeConfig.AddClassicFile(ClassicFilesInternal[2]);

                desfireBadgeConfig.AddDesFireFile(DesFireFilesInternal[0]);
                desfireBadgeConfig.AddDesFireFile(DesFireFilesInternal[1]);
                desfireBadgeConfig.AddDesFireFile(DesFireFilesInternal[2]);
            }

            // Set last, after the files exist, so the timestamp covers the finished layout.
            Modified = TimeStamp.Now;
            CreateApplicationCounter = int.MaxValue;
            CreateApplicationExpiration = TimeStamp.MaxValue;
        }

        /// <summary>
        /// Makes a deep copy: each file through CreateCopy, each foreign application through its
        /// copy constructor, and each badge configuration through CreateCopy(this), so the copied
        /// badge configurations refer to the new site. Scalar settings and the Guid are carried
        /// over, so the copy and its source share the same Guid.
        /// </summary>
        public SiteConfiguration(SiteConfiguration siteConfig)
        {
            // Runs first and changes the source: it renumbers Id on every source file and foreign
            // application, so the file copies and the badge-configuration copies made from the
            // same source start from consistent Ids.
            siteConfig.ReEnumerateAllFiles();

            DesFireFilesInternal = new List<DesFireFile>();
            ClassicFilesInternal = new List<ClassicFile>();
            DesFireForeignApplicationsInternal = new List<DesFireForeignApplication>();
            ClassicForeignApplicationsInternal = new List<ClassicForeignApplication>();
            BadgeConfigurationsInternal = new List<BadgeConfiguration>();
            MaintenanceKey = new List<byte>();

            Guid = siteConfig.Guid;
            Name = siteConfig.Name;
            Modified = siteConfig.Modified;
            CreateApplicationCounter = siteConfig.CreateApplicationCounter;
            CreateApplicationExpiration = siteConfig.CreateApplicationExpiration;
            SiteKeyIndex = siteConfig.SiteKeyIndex;
            SiteSchemaVersion = siteConfig.SiteSchemaVersion;
            MaintenanceKey = siteConfig.MaintenanceKey;

            // Copies keep the source order, so later code that relies on list positions sees the
            // same layout.
            foreach (DesFireFile file in siteConfig.DesFireFilesInternal)
            {
                DesFireFilesInternal.Add(file.CreateCopy());
            }

            foreach (DesFireForeignApplication foreignApp in siteConfig.DesFireForeignApplicationsInternal)
            {
                DesFireForeignApplicationsInternal.Add(new DesFireForeignApplication(foreignApp));
            }

            foreach (ClassicFile file in siteConfig.ClassicFilesInternal)
            {
                ClassicFilesInternal.Add(file.CreateCopy());
            }

            foreach (ClassicForeignApplication foreignApp in siteConfig.ClassicForeignApplicationsInternal)
            {
                ClassicForeignApplicationsInternal.Add(new ClassicForeignApplication(foreignApp));
            }

            foreach (BadgeConfiguration badgeConfiguration in siteConfig.BadgeConfigurationsInternal)
            {
                // CreateCopy receives the new site, not the source, so the copied configuration is
                // tied to this object.
                BadgeConfigurationsInternal.Add(badgeConfiguration.CreateCopy(this));
            }
        }
        #endregion


        #region private methods

        /// <summary>
        /// Counts the files already in the site that have exactly the same runtime type and the
        /// same ApplicationId; subclasses count separately. AddDesFireFile compares this count with
        /// the per-type maximum, so with a maximum of 1 a second file of that type is refused in
        /// the same application but allowed in another.
        /// </summary>
        private int GetNumberOfFiles(DesFireFile desFireFile)
        {
            int n = 0;
            foreach (DesFireFile desFireFileAlreadyAdded in DesFireFilesInternal)
            {
                if ((desFireFileAlreadyAdded.GetType() == desFireFile.GetType()) &&
                    (desFireFileAlreadyAdded.ApplicationId == desFireFile.ApplicationId))
                {
                    ++n;
                }
            }

            return n;
        }

        /// <summary>
        /// Chooses a FileId for a standard file in its application. usedFileIds maps each occupied
        /// slot from 0 to 15 to the file holding it. A free DefaultFileId wins. Otherwise a
        /// FreeSelection file tries 5 to 7, then 0 to 3, and failing both displaces a non-backup
        /// file from 5 to 7 (then from 0 to 3) into the first free slot from 8 to 15 and takes its
        /// place; every other type tries 8 to 15, then 5 to 7, then 0 to 4.
        /// </summary>
        private void SetFileIdOfKXA(DesFireFile desFireFile)
        {
            DesFireFile[] usedFileIds = new DesFireFile[MaxNumberOfDesFireFilesPerApplication];

            foreach (DesFireFile desFireFileAlreadyAdded in GetFilesByApplicationId(desFireFile.ApplicationId))
            {
                // Each existing FileId indexes the array directly, so ids must lie within 0 to 15;
                // two files with the same id leave only the later one in the slot.
                usedFileIds[desFireFileAlreadyAdded.FileId] = desFireFileAlreadyAdded;
            }

            // set to default fileId (and don't care about FreeSelection!) if default fileId is free
            if (usedFileIds[desFireFile.DefaultFileId] == null)
            {
                // Example: a default of 1 with slot 1 empty gives FileId 1, even for
                // FreeSelection, without regard to the range rules below.
                desFireFile.FileId = desFireFile.DefaultFileId;
                return;
            }

            // if (desFireFile is FreeSelection)
            if (desFireFile.GetType() == typeof(DesFireFreeSelectionFile))
            {
                // 1. attempt to set next free byte in moveable range [5 to 7]
                if (TrySetFileIdInRange(5, 7, usedFileIds, desFireFile))
                {
                    return;
                }

                // 2. attempt to set next free byte in alternate moveable range [0 to 3]
                if (TrySetFileIdInRange(0, 3, usedFileIds, desFireFile))
                {
                    return;
                }

                // 3. Get next empty field position in non movabled file range [8 to 15]
                int newFilePosition = GetEmptyFilePosition(8, MaxNumberOfDesFireFilesPerApplication - 1, usedFileIds);

                // 4. Move already existing and moveable file to new position,
                // and attempt to add new (FreeSelection) file to it's place
                if (MoveMoveableFile(5, 7, newFilePosition, usedFileIds, desFireFile))
                {
                    // Example: with slots 0 to 7 all taken and 9 the first free slot from 8 to 15,
                    // the first non-backup file in 5 to 7, say at 6, moves to 9 and the new file
                    // gets 6.
                    return;
                }

                //   Move already existing and alternate moveable file to new position,
                // and attempt to add new (FreeSelection) file to it's place 
                MoveMoveableFile(0, 3, newFilePosition, usedFileIds, desFireFile);
            }
            else
            {
                // 1. attempt to set next free byte in non moveable range [8 to 15]
                if (TrySetFileIdInRange(8, MaxNumberOfDesFireFilesPerApplication - 1, usedFileIds, desFireFile))
                {
                    // Standard files other than FreeSelection fill the high slots first and keep 5
                    // to 7 and then 0 to 4 as fallbacks.
                    return;
                }

                // 2. attempt to set next free byte in moveable range [5 to 7]
                if (TrySetFileIdInRange(5, 7, usedFileIds, desFireFile))
                {
                    // The last attempt covers 0 to 4, one slot wider than the FreeSelection
                    // fallback of 0 to 3; if that range is full too, FileId keeps the value it had
                    // on entry.
                    return;
                }

                // 3. attempt to set next free byte in moveable range [0 to 4]
                TrySetFileIdInRange(0, 4, usedFileIds, desFireFile);
            }
        }

        /// <summary>
        /// Used for biometric files: keeps DefaultFileId if that slot is free in the file's
        /// application, otherwise takes the lowest free slot from 0 upward, and leaves FileId
        /// unchanged when all 16 slots are taken. Example: default 0 taken, 1 and 2 taken, 3 free
        /// gives FileId 3.
        /// </summary>
        private void SetFileIdOfKBA(DesFireFile desFireFile)
        {
            DesFireFile[] usedFileIds = new DesFireFile[MaxNumberOfDesFireFilesPerApplication];

            foreach (DesFireFile alreadyAddedFile in GetFilesByApplicationId(desFireFile.ApplicationId))
            {
                usedFileIds[alreadyAddedFile.FileId] = alreadyAddedFile;
            }

            // if default fileId is free
            if (usedFileIds[desFireFile.DefaultFileId] == null)
            {
                // keep the default FileId
                desFireFile.FileId = desFireFile.DefaultFileId;

            }
            else
            {
                // Get next free Byte.
                for (int i = 0; i < MaxNumberOfDesFireFilesPerApplication; ++i)
                {
                    if (usedFileIds[i] == null)
                    {
                        desFireFile.FileId = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as SetFileIdOfKBA for every DesFire type not handled by the other two methods;
        /// it scans DesFireFilesInternal directly instead of calling GetFilesByApplicationId, which
        /// finds the same slots.
        /// </summary>
        private void SetFileIdOfAnyApplication(DesFireFile desFireFile)
        {
            DesFireFile[] usedFileIds = new DesFireFile[MaxNumberOfDesFireFilesPerApplication];

            foreach (DesFireFile desFireFileAlreadyAdded in DesFireFilesInternal)
            {
                if (desFireFileAlreadyAdded.ApplicationId == desFireFile.ApplicationId)
                {
                    usedFileIds[desFireFileAlreadyAdded.FileId] = desFireFileAlreadyAdded;
                }
            }

            if (usedFileIds[desFireFile.DefaultFileId] == null)
            {
                // Default Symelor Files
                desFireFile.FileId = desFireFile.DefaultFileId;
            }
            else
            {
                for (int i = 0; i < MaxNumberOfDesFireFilesPerApplication; ++i)
                {
                    if (usedFileIds[i] == null)
                    {
                        desFireFile.FileId = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gives newFile the first free slot in the inclusive range and returns true; on false the
        /// file's FileId is untouched.
        /// </summary>
        private bool TrySetFileIdInRange(int startIndex, int stopIndex, DesFireFile[] usedFileIds, DesFireFile newFile)
        {
            for (int i = startIndex; i <= stopIndex; ++i)
            {
                if (usedFileIds[i] == null)
                {
                    newFile.FileId = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first free slot in the inclusive range, or -1 when every slot in it is
        /// taken; unlike TrySetFileIdInRange it assigns nothing.
        /// </summary>
        private int GetEmptyFilePosition(int startIndex, int stopIndex, DesFireFile[] usedFileIds)
        {
            for (int i = startIndex; i <= stopIndex; ++i)
            {
                if (usedFileIds[i] == null)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Hands the slot of the first non-backup file in the inclusive range to newFile and moves
        /// that file to newFilePosition. It is reached only after TrySetFileIdInRange found the
        /// same range full, so every entry read here is set. Only the two files' FileId values
        /// change; the usedFiles array is left as it was.
        /// </summary>
        private static bool MoveMoveableFile(int startIndex, int stopIndex, int newFilePosition, DesFireFile[] usedFiles, DesFireFile newFile)
        {
            for (int i = startIndex; i <= stopIndex; ++i)
            {
                // Backup-files are not moveable
                if (usedFiles[i].FileType != DesFireFileType.Backup)
                {
                    // The new file must read the old id before the existing file is given its new
                    // one, otherwise both would end up at newFilePosition.
                    newFile.FileId = usedFiles[i].FileId;
                    usedFiles[i].FileId = newFilePosition;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each standard factory names its file with the matching constant, stamps the site key
        /// cast from the byte, and derives SiteKeyPriority from that same key through
        /// CreateSiteKeyPriority.
        /// </summary>
        private static ClassicIdentificationFile
            GetStandardClassicIdentificationFile(byte siteKeyIndex)
        {
            ClassicIdentificationFile idFile = new ClassicIdentificationFile
                                                   {
                                                       Name = CardIdFileName,
                                                       ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex
                                                   };
            idFile.SiteKeyPriority = CreateSiteKeyPriority(idFile.ApplyingSiteKey);
            return idFile;
        }

        private static ClassicCardLinkDataFile
            GetStandardClassicCardLinkFile(byte siteKeyIndex)
        {
            ClassicCardLinkDataFile cardLinkFile = 
                new ClassicCardLinkDataFile(ClassicCardLinkDataFile.DefaultSize)
                    {
                        Name = CardLinkFileName,
                        NumberOfDoorGroups = 512,
                        NumberOfReservationRights = 9,
                        NumberOfSingleRights = 9,
                        ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex
                    };
            cardLinkFile.SiteKeyPriority = CreateSiteKeyPriority(cardLinkFile.ApplyingSiteKey);
            return cardLinkFile;
        }

        private static ClassicActuatorStatusFile
            GetStandardClassicActuatorStatusFile(byte siteKeyIndex)
        {
            ClassicActuatorStatusFile statusFile = 
                new ClassicActuatorStatusFile
                    { 
                        Name = ActuatorStatusFileName,
                        ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex
                    };
            statusFile.SiteKeyPriority = CreateSiteKeyPriority(statusFile.ApplyingSiteKey);
            return statusFile;
        }

        /// <summary>
        /// KCA files take the fixed KCA key instead of the site key and get no SiteKeyPriority
        /// here, unlike the other factories.
        /// </summary>
        private static ClassicKcaFile GetStandardClassicKcaFile()
        {
            return new ClassicKcaFile()
                {
                    Name = KcaFileName,
                    ApplyingSiteKey = ApplyingKeyType.KCA
                };
        }

        private static ClassicFreeSelectionFile
            GetStandardClassicFreeSelectionFile(byte siteKeyIndex)
        {
            ClassicFreeSelectionFile file = 
                new ClassicFreeSelectionFile()
                    {
                        Name = FreeSelectionFileName,
                        ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex
                    };
            file.SiteKeyPriority = CreateSiteKeyPriority(file.ApplyingSiteKey);
            return file;
        }

        /// <summary>
        /// The DesFire factories other than the biometric one also set FileId to DefaultFileId,
        /// because the key-index constructor adds their files without running the FileId
        /// assignment.
        /// </summary>
        private static DesFireIdentificationFile
            GetStandardDesFireIdentificationFile(byte siteKeyIndex)
        {
            DesFireIdentificationFile idFile = new DesFireIdentificationFile
                                                   {
                                                       Name = CardIdFileName
                                                   };
            {
                idFile.FileId = idFile.DefaultFileId;
                idFile.ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex;
                idFile.SiteKeyPriority = CreateSiteKeyPriority(idFile.ApplyingSiteKey);

            }
            return idFile;
        }

        private static DesFireCardLinkDataFile
            GetStandardDesFireCardLinkFile(byte siteKeyIndex)
        {
            DesFireCardLinkDataFile cardLinkFile = 
                new DesFireCardLinkDataFile(DesFireCardLinkDataFile.DefaultSize)
                    {
                        Name = CardLinkFileName,
                    };

            {
                cardLinkFile.FileId = cardLinkFile.DefaultFileId;
                cardLinkFile.NumberOfDoorGroups = 512;
                cardLinkFile.NumberOfReservationRights = 9;
                cardLinkFile.NumberOfSingleRights = 9;
                cardLinkFile.ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex;
                cardLinkFile.SiteKeyPriority = CreateSiteKeyPriority(cardLinkFile.ApplyingSiteKey);
            }
            return cardLinkFile;
        }

        private static DesFireActuatorStatusFile
            GetStandardDesFireActuatorStatusFile(byte siteKeyIndex)
        {
            DesFireActuatorStatusFile statusFile = 
                new DesFireActuatorStatusFile
                    {
                        Name = ActuatorStatusFileName
                    };
            {
                statusFile.FileId = statusFile.DefaultFileId;
                statusFile.ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex;
                statusFile.SiteKeyPriority = CreateSiteKeyPriority(statusFile.ApplyingSiteKey);
            }
            return statusFile;
        }

        private static DesFireTraceBackFile 
            GetStandardDesFireTracebackFile(byte siteKeyIndex)
        {
            DesFireTraceBackFile tracebackFile = 
                new DesFireTraceBackFile(DesFireTraceBackFile.DefaultNumberOfRecords)
                    {
                        Name = TracebackFileName
                    };
            {
                tracebackFile.FileId = tracebackFile.DefaultFileId;
                tracebackFile.ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex;
                tracebackFile.SiteKeyPriority = CreateSiteKeyPriority(tracebackFile.ApplyingSiteKey);
            }
            return tracebackFile;
        }

        private static DesFireBasicFile GetStandardDesFireKcaFile()
        {
            DesFireBasicFile kcaFile = 
                new DesFireBasicFile
                    {
                        Name = KcaFileName
                    };
            {
                kcaFile.FileId = kcaFile.DefaultFileId;
                kcaFile.ApplyingSiteKey = ApplyingKeyType.KCA;
            }
            return kcaFile;
        }

        /// <summary>
        /// Unlike the other DesFire factories this one leaves FileId as the file's constructor set
        /// it, and it sizes the file with DefaultSize.
        /// </summary>
        private static DesFireBiometricFile
            GetStandardDesFireBiometricFile(byte siteKeyIndex)
        {
            DesFireBiometricFile bioFile = new DesFireBiometricFile(DesFireBiometricFile.DefaultSize)
                                               {
                                                   Name = BiometricFileName,
                                                   ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex
                                               };
            bioFile.SiteKeyPriority = CreateSiteKeyPriority(bioFile.ApplyingSiteKey);
            return bioFile;
        }

        private static DesFireFreeSelectionFile
            GetStandardDesFireFreeSelectionFile(byte siteKeyIndex)
        {
            DesFireFreeSelectionFile freesel =
                new DesFireFreeSelectionFile
                    {
                        Name = FreeSelectionFileName
                    };
            {
                freesel.FileId = freesel.DefaultFileId;
                freesel.ApplyingSiteKey = (ApplyingKeyType)siteKeyIndex;
                freesel.SiteKeyPriority = CreateSiteKeyPriority(freesel.ApplyingSiteKey);
            }
            return freesel;
        }

        /// <summary>
        /// Returns the key indexes 0 to 7 as a priority order with the applying key moved to the
        /// front. Example: key byte 3 gives 3,0,1,2,4,5,6,7, and byte 0 gives 0 to 7 unchanged. For
        /// KCA the plain order 0 to 7 is returned. A byte above 7 is not found by Remove, so the
        /// result then holds nine entries with that byte first.
        /// </summary>
        public static byte[] CreateSiteKeyPriority(ApplyingKeyType applyingSiteKey)
        {
            byte applyingKeyTypeAsByte = (byte) applyingSiteKey;
            List<byte> indexes = new List<byte>();
            for (uint i = 0; i < 8; i++)
            {
                indexes.Add((byte)i);
            }
            if (applyingSiteKey != ApplyingKeyType.KCA)
            {
                indexes.Remove(applyingKeyTypeAsByte);
                indexes.Insert(0, applyingKeyTypeAsByte);
            }
            return indexes.ToArray();
        }
        #endregion


        #region InternalInterface
        /// <summary>
        /// Appends without a duplicate check; apart from the copy constructor, this is the only way
        /// a badge configuration enters the list.
        /// </summary>
        internal void AddBadgeConfiguration(BadgeConfiguration badgeConfiguration)
        {
            BadgeConfigurationsInternal.Add(badgeConfiguration);
        }

        /// <summary>
        /// Needed to be able to update all badge file references if the file order got changed
        /// on DESFire / MIC on the site configuration level.
        /// </summary>
        public void ReEnumerateAllFiles()
        {
            // One counter runs across all four lists in the order DesFire files, Classic files,
            // DesFire foreign applications, Classic foreign applications. Each item first gets the
            // counter value and then takes the Id of a matching badge-configuration entry if there
            // is one; the counter advances either way. Example: three DesFire and two Classic
            // files with no badge matches get 0, 1, 2 and then 3, 4.
            ushort currentId = 0;

            foreach (DesFireFile file in DesFireFilesInternal)
            {
                file.Id = currentId;
                SetIdOfBadgConfigFile(file);
                ++currentId;
            }

            foreach (ClassicFile file in ClassicFilesInternal)
            {
                file.Id = currentId;
                SetIdOfBadgConfigFile(file);
                ++currentId;
            }

            foreach (ForeignApplication foreignDesFireApp in DesFireForeignApplicationsInternal)
            {
                foreignDesFireApp.Id = currentId;
                SetIdOfDesFireForeignBadgConfigFile(foreignDesFireApp);
                ++currentId;
            }
            foreach (ForeignApplication foreignMicApp in ClassicForeignApplicationsInternal)
            {
                foreignMicApp.Id = currentId;
                SetIdOfClassicForeignBadgConfigFile(foreignMicApp);
                ++currentId;
            }
        }

        /// <summary>
        /// Matches on ApplicationId and FileId across every DesFire badge configuration; when
        /// several entries match, the last one visited sets the Id, and with no match the Id stays
        /// as the caller left it.
        /// </summary>
        internal void SetIdOfBadgConfigFile(DesFireFile file)
        {
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is DesFireBadgeConfiguration)
                {
                    foreach (DesFireFile badgConfigFile in ((DesFireBadgeConfiguration)config).DesFireFiles)
                    {
                        if (badgConfigFile.ApplicationId == file.ApplicationId &&
                            badgConfigFile.FileId == file.FileId)
                        {
                            file.Id = badgConfigFile.Id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Foreign applications are matched on Name and SiteKeyIndex instead of ids, so two foreign
        /// applications that share both receive the same Id.
        /// </summary>
        internal void SetIdOfDesFireForeignBadgConfigFile(ForeignApplication file)
        {
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is DesFireBadgeConfiguration)
                {
                    foreach (DesFireForeignApplication badgConfigForeignApp in ((DesFireBadgeConfiguration)config).DesFireForeignApplications)
                    {
                        if (badgConfigForeignApp.Name == file.Name &&
                            badgConfigForeignApp.SiteKeyIndex == file.SiteKeyIndex)
                        {
                            file.Id = badgConfigForeignApp.Id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classic files have no FileId, so the match uses ApplicationId alone; any Classic badge
        /// file with the same ApplicationId supplies its Id, and the last match wins.
        /// </summary>
        internal void SetIdOfBadgConfigFile(ClassicFile file)
        {
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is ClassicBadgeConfiguration)
                {
                    foreach (ClassicFile badgConfigFile in ((ClassicBadgeConfiguration)config).ClassicFiles)
                    {
                        if (badgConfigFile.ApplicationId == file.ApplicationId)
                        {
                            file.Id = badgConfigFile.Id;
                        }
                    }
                }
            }
        }

        internal void SetIdOfClassicForeignBadgConfigFile(ForeignApplication file)
        {
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is ClassicBadgeConfiguration)
                {
                    foreach (ClassicForeignApplication badgConfigForeignApp in ((ClassicBadgeConfiguration)config).ClassicForeignApplications)
                    {
                        if (badgConfigForeignApp.Name == file.Name &&
                            badgConfigForeignApp.SiteKeyIndex == file.SiteKeyIndex)
                        {
                            file.Id = badgConfigForeignApp.Id;
                        }
                    }
                }
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Matches the exact runtime type, so a subclass of fileType is not returned. It gives null
        /// for a null type or when nothing matches, and the first match in list order when several
        /// files share the type.
        /// </summary>
        public DesFireFile GetDesFireFile(Type fileType)
        {
            return fileType == null ? null : DesFireFilesInternal.FirstOrDefault(iDesFireFile => iDesFireFile.GetType() == fileType);
        }

        public ClassicFile GetClassicFile(Type fileType)
        {
            return fileType == null ? null : ClassicFilesInternal.FirstOrDefault(iClassicFile => iClassicFile.GetType() == fileType);
        }

        /// <summary>
        /// Checks every limit before changing anything, so a rejected file leaves the site as it
        /// was: at most 16 files in the file's application, the per-type maximum from
        /// DesFireFileSpecification, and at most 8 backup files per application. It then picks a
        /// FileId by type and stamps SiteKeyIndex on the file, overwriting any key the file
        /// carried.
        /// </summary>
        public void AddDesFireFile(DesFireFile file)
        {
            // A snapshot of the same application's files, reused below for both the total count
            // and the backup count.
            List<DesFireFile> desFireFilesAlreadyAdded = GetFilesByApplicationId(file.ApplicationId);
            Type desFireFileType = file.GetType();
            if (desFireFilesAlreadyAdded.Count >= MaxNumberOfDesFireFilesPerApplication)
            {
                throw new ArgumentException("The max number of total DesFireFile's has been reached.");
            }

            // Looked up by the file's exact runtime type, the same type GetNumberOfFiles counts.
            int maxNumberOfFileType = DesFireFileSpecification.FileSpecifications[desFireFileType].MaxNumberOfFiles;
            if (GetNumberOfFiles(file) >= maxNumberOfFileType)
            {
                throw new ArgumentException(string.Format("Too many files of this type. Only {0} file(s) of this type are supported.", maxNumberOfFileType));
            }

            // Example: with 8 backup files already in the application a ninth is refused, even
            // when the application holds fewer than 16 files.
            if (file.FileType == DesFireFileType.Backup)
            {
                // Only a max of 8 backup files allowed per application
                int nrOfBackupFilesAlreadyAdded = 0;
                foreach (DesFireFile fileAlreadyAdded in desFireFilesAlreadyAdded)
                {
                    if (fileAlreadyAdded.FileType == DesFireFileType.Backup)
                    {
                        ++nrOfBackupFilesAlreadyAdded;
                    }
                }

                if (nrOfBackupFilesAlreadyAdded >= 8)
                {
                    throw new ArgumentException("Too many backup files. Only 8 backup files are supported in the KXA.");
                }
            }

            // The five standard types share the range-based placement of SetFileIdOfKXA; the id is
            // chosen before the add, so the placement sees only the files already present.
            if (desFireFileType == typeof(DesFireCardLinkDataFile)
                || (desFireFileType == typeof(DesFireIdentificationFile))
                || (desFireFileType == typeof(DesFireActuatorStatusFile))
                || (desFireFileType == typeof(DesFireTraceBackFile))
                || (desFireFileType == typeof(DesFireFreeSelectionFile))
                )
            {
                SetFileIdOfKXA(file);
                file.ApplyingSiteKey = SiteKeyIndex;
            }
            else if (file.GetType() == typeof(DesFireBiometricFile))
            {
                SetFileIdOfKBA(file);
                file.ApplyingSiteKey = SiteKeyIndex;
            }
            else
            {
                SetFileIdOfAnyApplication(file);
                file.ApplyingSiteKey = SiteKeyIndex;
            }

            // Appended only after the id is chosen, so the new file never counts against its own
            // slot.
            DesFireFilesInternal.Add(file);
        }

        /// <summary>
        /// Strips the file from every DesFire badge configuration before removing it from the site
        /// list, so no badge configuration keeps it; throws ArgumentException when the site list
        /// does not contain it.
        /// </summary>
        public void DeleteDesFireFile(DesFireFile file)
        {
            // Check BadgConfigs
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is DesFireBadgeConfiguration)
                {
                    ((DesFireBadgeConfiguration)config).DeleteDesFireFile(file);
                }
            }

            if (!DesFireFilesInternal.Remove(file))
            {
                throw new ArgumentException("File not found in list. File not deleted.");
            }
        }

        /// <summary>
        /// Allows one file per exact Classic type; a second file of the same type throws
        /// ArgumentException. KCA files get the KCA key and every other file the current
        /// SiteKeyIndex; no id of any kind is assigned here.
        /// </summary>
        public void AddClassicFile(ClassicFile file)
        {
            foreach (ClassicFile iAlreadyAddedFile in ClassicFilesInternal)
            {
                if (file.GetType() == iAlreadyAddedFile.GetType())
                {
                    throw new ArgumentException("The same classic file type has already been added.");
                }
            }

            if (file is ClassicKcaFile)
            {
                file.ApplyingSiteKey = ApplyingKeyType.KCA;
            }
            else
            {
            file.ApplyingSiteKey = SiteKeyIndex;
            }
            ClassicFilesInternal.Add(file);
        }

        public void DeleteClassicFile(ClassicFile file)
        {
            // Check BadgConfigs
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is ClassicBadgeConfiguration)
                {
                    ((ClassicBadgeConfiguration)config).DeleteClassicFile(file);
                }
            }

            if (!ClassicFilesInternal.Remove(file))
            {
                throw new ArgumentException("File not found in list. File not deleted.");
            }
        }

        /// <summary>
        /// Stamps the site key as a byte and appends, with no duplicate or limit check;
        /// SetIdOfDesFireForeignBadgConfigFile later matches on this same SiteKeyIndex.
        /// </summary>
        public void AddDesFireForeignApplication(DesFireForeignApplication foreignApplication)
        {
            foreignApplication.SiteKeyIndex = (byte)SiteKeyIndex;
            DesFireForeignApplicationsInternal.Add(foreignApplication);
        }

        /// <summary>
        /// Removes the application from every DesFire badge configuration and then from the site
        /// list; unlike DeleteDesFireFile, an application that is not in the list is silently
        /// ignored.
        /// </summary>
        public void DeleteDesFireForeignApplication(DesFireForeignApplication foreignApplication)
        {
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is DesFireBadgeConfiguration)
                {
                    ((DesFireBadgeConfiguration)config).DeleteDesFireForeignApplication(foreignApplication);
                }
            }
            DesFireForeignApplicationsInternal.Remove(foreignApplication);
        }

        public void AddClassicForeignApplication(ClassicForeignApplication foreignApplication)
        {
            foreignApplication.SiteKeyIndex = (byte)SiteKeyIndex;
            ClassicForeignApplicationsInternal.Add(foreignApplication);
        }

        public void DeleteClassicForeignApplication(ClassicForeignApplication foreignApplication)
        {
            foreach (BadgeConfiguration config in BadgeConfigurationsInternal)
            {
                if (config is ClassicBadgeConfiguration)
                {
                    ((ClassicBadgeConfiguration)config).DeleteClassicForeignApplication(foreignApplication);
                }
            }
            ClassicForeignApplicationsInternal.Remove(foreignApplication);
        }

        /// <summary>
        /// Removes the first equal entry if present; the Contains check makes an absent
        /// configuration a no-op.
        /// </summary>
        public void DeleteBadgeConfiguration(BadgeConfiguration badgeConfiguration)
        {
            if (BadgeConfigurationsInternal.Contains(badgeConfiguration))
            {
                BadgeConfigurationsInternal.Remove(badgeConfiguration);
            }
        }

        /// <summary>
        /// Empties the four file and application lists by repeatedly deleting element 0 through the
        /// delete methods, so each item is also stripped from the badge configurations. Each call
        /// removes the item it is given, which ends every loop. Badge configurations, Name, keys,
        /// Guid and timestamps stay as they were.
        /// </summary>
        public void Reset()
        {
            while (ClassicFilesInternal.Count > 0)
            {
                DeleteClassicFile(ClassicFilesInternal[0]);
            }
            while (DesFireFilesInternal.Count > 0)
            {
                DeleteDesFireFile(DesFireFilesInternal[0]);
            }
            while(ClassicForeignApplicationsInternal.Count > 0)
            {
                DeleteClassicForeignApplication(ClassicForeignApplicationsInternal[0]);
            }
            while (DesFireForeignApplicationsInternal.Count > 0)
            {
                DeleteDesFireForeignApplication(DesFireForeignApplicationsInternal[0]);
            }
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Builds a text dump: the schema version, then DesFire files and DesFire foreign
        /// applications with AID, FileId and name, then Classic files and Classic foreign
        /// applications with AID and name but no FileId. A null Name falls back to the runtime type
        /// name, and foreign entries are tagged with (3rdPartyFile).
        /// </summary>
        public override string ToString()
        {
            StringBuilder configurationText = new StringBuilder();
            configurationText.AppendLine("-----------------------------------");
            configurationText.AppendLine("- CONFIGURATION -");
            configurationText.AppendLine("-----------------------------------");

            configurationText.Append("Schemaversion: ");
            configurationText.AppendLine(SiteSchemaVersion.ToString());
            configurationText.AppendLine();

            configurationText.AppendLine("DesFireFiles:");
            configurationText.AppendLine("--------------------");
            foreach (DesFireFile desFireFile in DesFireFiles)
            {
                configurationText.Append("AID: ");
                // The AID is turned into bytes, most significant first, and printed as hex by the
                // shared extension methods.
                configurationText.Append(desFireFile.ApplicationId.ToByteArrayBigEndian().ToHexStringBigEndian());

                configurationText.Append(" , FileID: ");
                configurationText.Append(desFireFile.FileId.ToString());

                configurationText.Append("  ");
                configurationText.AppendLine(desFireFile.Name != null ? desFireFile.Name : desFireFile.GetType().Name);
            }
            foreach (DesFireForeignApplication desFireForeignApplication in DesFireForeignApplications)
            {
                configurationText.Append("AID: ");
                configurationText.Append(desFireForeignApplication.ApplicationId.ToByteArrayBigEndian().ToHexStringBigEndian());

                configurationText.Append(" , FileID: ");
                configurationText.Append(desFireForeignApplication.FileId.ToString());

                configurationText.Append("  ");
                configurationText.Append(desFireForeignApplication.Name != null ? desFireForeignApplication.Name : desFireForeignApplication.GetType().Name);
                configurationText.AppendLine(" (3rdPartyFile)");
            }
            configurationText.AppendLine();

            configurationText.AppendLine("ClassicFiles:");
            configurationText.AppendLine("-------------------");
            foreach (ClassicFile classicFile in ClassicFiles)
            {
                configurationText.Append("AID: ");
                configurationText.Append(classicFile.ApplicationId.ToByteArrayBigEndian().ToHexStringBigEndian());

                configurationText.Append("  ");
                configurationText.AppendLine(classicFile.Name != null ? classicFile.Name : classicFile.GetType().Name);
            }
            foreach (ClassicForeignApplication classicForeignApplication in ClassicForeignApplications)
            {
                configurationText.Append("AID: ");
                configurationText.Append(classicForeignApplication.ApplicationId.ToByteArrayBigEndian().ToHexStringBigEndian());

                configurationText.Append("  ");
                configurationText.Append(classicForeignApplication.Name != null ? classicForeignApplication.Name : classicForeignApplication.GetType().Name);
                configurationText.AppendLine(" (3rdPartyFile)");
            }

            return configurationText.ToString();
        }

        /// <summary>
        /// Returns a new list holding the site's DesFire files with that ApplicationId, in
        /// insertion order and as the same objects held internally; the list is empty when none
        /// match. AddDesFireFile and the id-assignment methods use it to see the occupied slots of
        /// one application.
        /// </summary>
        public List<DesFireFile> GetFilesByApplicationId(uint applicationId)
        {
            List<DesFireFile> files = new List<DesFireFile>();
            foreach (DesFireFile fileToCheck in DesFireFilesInternal)
            {
                if (fileToCheck.ApplicationId == applicationId)
                {
                    files.Add(fileToCheck);
                }
            }
            return files;
        }

        #endregion
    }
}
