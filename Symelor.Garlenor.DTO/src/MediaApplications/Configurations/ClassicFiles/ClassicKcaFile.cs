/*
 * Describes the KCA file of a classic card. It returns its entry from the shared specification
 * table, keeps a settable size starting at 48 bytes, and marks KCA as its applying site key when
 * built with the parameterless constructor. CreateCopy goes through the private copy constructor.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicKcaFile : ClassicFile
    {
        public static ClassicFileSpecification Specifications = ClassicFileSpecification.FileSpecifications[typeof(ClassicKcaFile)];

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

        
        private ClassicKcaFile(ClassicKcaFile source) : base(source)
        {
        }

        public ClassicKcaFile()
        {
            // Only this constructor sets KCA; the private copy constructor leaves ApplyingSiteKey
            // to the base copy constructor.
            ApplyingSiteKey = Garlenor.DTO.Enumerations.ApplyingKeyType.KCA;
        }

        internal override ClassicFile CreateCopy()
        {
            return new ClassicKcaFile(this);
        }
    }
}
