/*
 * Describes the free selection file of a classic card. It is a ClassicFile subclass that returns
 * its entry from the shared specification table and keeps a settable size starting at 48 bytes.
 * CreateCopy duplicates it through the private copy constructor.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicFreeSelectionFile : ClassicFile
    {
        public static ClassicFileSpecification Specifications = ClassicFileSpecification.FileSpecifications[typeof(ClassicFreeSelectionFile)];

        protected override ClassicFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        /// <summary>
        /// The setter stores any value without checking it against a range or against the block
        /// size.
        /// </summary>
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

        private ClassicFreeSelectionFile(ClassicFreeSelectionFile source) : base(source)
        {
        }

        public ClassicFreeSelectionFile()
        {
        }

        internal override ClassicFile CreateCopy()
        {
            return new ClassicFreeSelectionFile(this);
        }
    }
}
