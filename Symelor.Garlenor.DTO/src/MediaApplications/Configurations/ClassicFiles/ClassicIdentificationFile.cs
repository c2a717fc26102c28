/*
 * Describes the identification file of a classic card. It returns its registered entry from the
 * shared specification table, holds a size that starts at 48 bytes, and copies itself through
 * CreateCopy.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicIdentificationFile : ClassicFile
    {
        public static ClassicFileSpecification Specifications = ClassicFileSpecification.FileSpecifications[typeof(ClassicIdentificationFile)];

        protected override ClassicFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        private int _Size = 48;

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
        
        /// <summary>
        /// This constructor sets nothing itself, so the copy starts from the 48-byte field
        /// initializer plus whatever the base copy constructor carries over.
        /// </summary>
        private ClassicIdentificationFile(ClassicIdentificationFile source) : base(source)
        {
        }

        public ClassicIdentificationFile()
        {
        }

        internal override ClassicFile CreateCopy()
        {
            return new ClassicIdentificationFile(this);
        }
    }
}
