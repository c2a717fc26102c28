/*
 * Defines the MasterT files of a DesFire card. The base type accepts only the MasterTPrimary and
 * MasterTSecundary applications, takes its application id from that value, uses the default file
 * id and starts the size at 64 bytes. Two subtypes differ in their specification entry and
 * applying key: T1's public constructor sets KCA, while T2 defaults to any site key index or takes
 * one from the caller. Each subtype's private copy constructor accepts any MasterT file, and its
 * CreateCopy returns its own type.
 */
using System;
using Symelor.Shared.Common;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.MasterFiles
{
    [Serializable]
    public class DesFireMasterT1File : DesFireMasterTFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireMasterT1File)];

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        /// <summary>
        /// Takes any DesFireMasterTFile as its source. CreateCopy is overridden here, so
        /// copying an instance of this type produces a DesFireMasterT1File.
        /// </summary>
        private DesFireMasterT1File(DesFireMasterTFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }

        /// <summary>
        /// The base validation runs first, so an unsupported application throws before the key is
        /// set.
        /// </summary>
        public DesFireMasterT1File(SymelorApplication applicationType) : base(applicationType)
        {
            ApplyingSiteKey = Enumerations.ApplyingKeyType.KCA;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireMasterT1File(this);
        }
    }

    [Serializable]
    public class DesFireMasterT2File : DesFireMasterTFile
    {
        /// <summary>
        /// T2 looks up its own entry by its type, and its InstanceSpecifications override returns
        /// that entry instead of the base one.
        /// </summary>
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireMasterT2File)];

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        /// <summary>
        /// The base copy constructor already copies these three values, so the assignments here
        /// give the same results.
        /// </summary>
        private DesFireMasterT2File(DesFireMasterTFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }
        
        public DesFireMasterT2File(SymelorApplication applicationType) : base(applicationType)
        {
            ApplyingSiteKey = Enumerations.ApplyingKeyType.AnySiteKeyIndex;
        }
        
        /// <summary>
        /// Lets the caller choose the applying key instead of the any-site-key default.
        /// </summary>
        public DesFireMasterT2File(SymelorApplication applicationType, Enumerations.ApplyingKeyType index) : base(applicationType)
        {
            ApplyingSiteKey = index;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireMasterT2File(this);
        }
    }

    /// <summary>
    /// Base class for the MasterT files. The application id comes from the SymelorApplication
    /// value, and the size starts at 64 bytes.
    /// </summary>
    [Serializable]
    public class DesFireMasterTFile : DesFireDataFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireMasterT1File)];

        /// <summary>
        /// Protected so the subtype copy constructors can assign it, since ApplicationId has no
        /// setter.
        /// </summary>
        protected uint _ApplicationId;

        protected DesFireMasterTFile(DesFireMasterTFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;    
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        /// <summary>
        /// The setter accepts any value; 64 is only the starting size.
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

        public override UInt32 ApplicationId
        {
            get
            {
                return _ApplicationId;
            }
        }

        /// <summary>
        /// Sets no applying key; the T1 and T2 constructors set one right after this runs.
        /// </summary>
        public DesFireMasterTFile(SymelorApplication applicationType)
        {
            if (applicationType != SymelorApplication.MasterTPrimary && applicationType != SymelorApplication.MasterTSecundary)
            {
                throw new ArgumentException("Only KMA applications are supported for this file type.", "applicationType");
            }
            // The id is the enum value itself, cast to uint.
            _ApplicationId = (uint)applicationType;
            FileId = DefaultFileId;
        }

        /// <summary>
        /// Creates the base type; the T1 and T2 files override this to keep their subtype.
        /// </summary>
        internal override DesFireFile CreateCopy()
        {
            return new DesFireMasterTFile(this);
        }
    }
}
