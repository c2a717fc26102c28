/*
 * Describes the card configuration data file of a DesFire card for the MasterA, MasterB and
 * MasterC applications. The public constructor checks the application and the size, then fixes the
 * application id, KCA as the applying key and the default file id. The application id can only be
 * read after that. CreateCopy carries the id, size, key and file id into a new instance.
 */
using System;
using Symelor.Shared.Common;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.MasterFiles
{
    [Serializable]
    public class DesFireCardConfigurationFile : DesFireDataFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireCardConfigurationFile)];

        public static readonly int MinSize = 0x20; // 32
        public static readonly int MaxSize = 0x13B0; // 5024
        public static readonly int DefaultSize = 0x9C0; // 2496

        private int _Size;

        /// <summary>
        /// Holds the application enum value itself, cast to uint.
        /// </summary>
        private uint _ApplicationId;

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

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

        private DesFireCardConfigurationFile(DesFireCardConfigurationFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;    
            _Size = source.Size;    
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }

        public DesFireCardConfigurationFile(SymelorApplication applicationType, int size)
        {
            // The application is checked before the size, so a call that fails both throws
            // ArgumentException.
            if (applicationType != SymelorApplication.MasterA && applicationType != SymelorApplication.MasterB && applicationType != SymelorApplication.MasterC)
            {
                throw new ArgumentException("Only KMA applications are supported for this file type.", "applicationType");
            }
            // Accepted sizes run from 32 to 5024 inclusive, and DefaultSize, 2496, lies within
            // them.
            if (size < MinSize || size > MaxSize)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            _ApplicationId = (uint)applicationType;
            _Size = size;
            ApplyingSiteKey = Enumerations.ApplyingKeyType.KCA;
            FileId = DefaultFileId;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireCardConfigurationFile(this);
        }
    }
}
