/*
 * Describes a site key packet data file of a DesFire card for MasterA, MasterB or MasterC. Unlike
 * its sibling master files, the caller picks the file id, from 0 to 7, instead of using the
 * default one. The size starts at 96 bytes, the application id is the enum value cast to uint, and
 * KCA is the applying key. CreateCopy carries the id, the key and the file id.
 */
using System;
using Symelor.Shared.Common;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.MasterFiles
{
    [Serializable]
    public class DesFireSiteKeyPacketFile : DesFireDataFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireSiteKeyPacketFile)];

        private uint _ApplicationId;

        protected override DesFireFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        private int _Size = 96;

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

        private DesFireSiteKeyPacketFile(DesFireSiteKeyPacketFile source) : base(source)
        {
            _ApplicationId = source.ApplicationId;    
            ApplyingSiteKey = source.ApplyingSiteKey;
            FileId = source.FileId;
        }


        public DesFireSiteKeyPacketFile(SymelorApplication applicationType, int fileId)
        {
            // The application is checked first, so a call with both arguments wrong throws
            // ArgumentException, not the range exception.
            if (applicationType != SymelorApplication.MasterA && applicationType != SymelorApplication.MasterB && applicationType != SymelorApplication.MasterC)
            {
                throw new ArgumentException("Only KMA applications are supported for this file type.", "applicationType");
            }
            // The range is inclusive: 0x07 is 7, so 0 to 7 pass and 8 throws, with the bad value
            // reported in the exception.
            if (fileId < 0 || fileId > 0x07)
            {
                throw new ArgumentOutOfRangeException("fileId", fileId, "The value must be from 0 to 7.");
            }
            _ApplicationId = (uint)applicationType;
            ApplyingSiteKey = Enumerations.ApplyingKeyType.KCA;
            FileId = fileId;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireSiteKeyPacketFile(this);
        }
    }
}
