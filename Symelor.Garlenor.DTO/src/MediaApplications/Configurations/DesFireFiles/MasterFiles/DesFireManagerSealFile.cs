/*
 * Describes the manager seal data file of a DesFire card, accepted only for the MasterC
 * application. Its size starts at 128 bytes and is not a constructor parameter. The application id
 * is the enum value cast to uint and cannot be changed after construction, and KCA is the applying
 * key. CreateCopy goes through the private copy constructor.
 */
using System;
using Symelor.Shared.Common;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.MasterFiles
{
    [Serializable]
    public class DesFireManagerSealFile : DesFireDataFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireManagerSealFile)];

        private uint _ApplicationId;

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        /// <summary>
        /// No range is enforced here: the constructor leaves this value as it is, and the setter
        /// stores any value.
        /// </summary>
        private int _Size = 128;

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

        /// <summary>
        /// Copy constructor. The source size is copied by the base copy constructor through Size.
        /// </summary>
        private DesFireManagerSealFile(DesFireManagerSealFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;    
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }

        public DesFireManagerSealFile(SymelorApplication applicationType)
        {
            // Unlike the other master files, this one rejects MasterA and MasterB as well.
            if (applicationType != SymelorApplication.MasterC)
            {
                throw new ArgumentException("Only KMA MasterC applications are supported for this file type.", "applicationType");
            }
            _ApplicationId = (uint)applicationType;
            ApplyingSiteKey = Enumerations.ApplyingKeyType.KCA;
            FileId = DefaultFileId;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireManagerSealFile(this);
        }
    }
}
