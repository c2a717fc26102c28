/*
 * Describes the parent info data file of a DesFire card for the MasterA, MasterB or MasterC
 * application. The size starts at 64 bytes, and the application id is the enum value cast to uint
 * with no setter. KCA is the applying key, and the default file id is used. CreateCopy passes
 * through the private copy constructor, which carries the id, the key and the file id.
 */
using System;
using Symelor.Shared.Common;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.MasterFiles
{
    [Serializable]
    public class DesFireParentInfoFile : DesFireDataFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireParentInfoFile)];

        private uint _ApplicationId;

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        /// <summary>
        /// Not a constructor parameter; change it through the Size setter, which checks nothing.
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

        private DesFireParentInfoFile(DesFireParentInfoFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;    
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }

        public DesFireParentInfoFile(SymelorApplication applicationType)
        {
            // Any other application, including the MasterT ones, throws ArgumentException before
            // any field is set.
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
            return new DesFireParentInfoFile(this);
        }
    }
}
