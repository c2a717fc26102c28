/*
 * Describes a DesFire data file whose size is a plain settable value starting at 64, and exposes
 * its per-type specification entry through the InstanceSpecifications override; CreateCopy
 * duplicates it through the private copy constructor.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    [Serializable]
    public class DesFireFreeSelectionFile : DesFireDataFile
    {
        /// <summary>
        /// Looked up once from the shared table keyed by this class's Type.
        /// </summary>
        public static DesFireFileSpecification Specifications
            = DesFireFileSpecification.FileSpecifications[typeof(DesFireFreeSelectionFile)];

        protected override DesFireFileSpecification InstanceSpecifications => Specifications;

        public override int Size
        {
            get => _Size;
            set => _Size = value;
        }

        private int _Size = 64;

        private DesFireFreeSelectionFile(DesFireFreeSelectionFile source)
            : base(source)
        {
        }

        public DesFireFreeSelectionFile()
        {
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireFreeSelectionFile(this);
        }
    }
}
