/*
 * Describes the site key fingerprints data file of a DesFire card, limited to the MasterA, MasterB
 * and MasterC applications. The size starts at 64 bytes. The constructor fixes the application id
 * from the enum value, KCA as the applying key and the default file id, and the id has no setter.
 * CreateCopy builds a copy carrying the id, key and file id.
 */
using System;
using Symelor.Shared.Common;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.MasterFiles
{
    [Serializable]
    public class DesFireSiteKeyFingerprintsFile : DesFireDataFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireSiteKeyFingerprintsFile)];

        private uint _ApplicationId;

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        /// <summary>
        /// Fixed at 64 on creation; only the Size setter changes it, and it accepts any value.
        /// </summary>
        private int _Size = 64;

        public override int Size
        {
            get
            {
                return _Size;
            }
            set
            {
                _Size = value;
            }
        }

        public override uint ApplicationId
        {
            get
            {
                return _ApplicationId;
            }
        }

        private DesFireSiteKeyFingerprintsFile(DesFireSiteKeyFingerprintsFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;    
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }

        public DesFireSiteKeyFingerprintsFile(SymelorApplication applicationType)
        {
            // Checked first, so an unsupported application leaves no partly set instance behind.
            if (applicationType != SymelorApplication.MasterA && applicationType != SymelorApplication.MasterB && applicationType != SymelorApplication.MasterC)
            {
                throw new ArgumentException("Only KMA applications are supported for this file type.", "applicationType");
            }
            _ApplicationId = (uint)applicationType;
            ApplyingSiteKey = Enumerations.ApplyingKeyType.KCA;
            FileId = DefaultFileId;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireSiteKeyFingerprintsFile(this);
        }
    }
}
