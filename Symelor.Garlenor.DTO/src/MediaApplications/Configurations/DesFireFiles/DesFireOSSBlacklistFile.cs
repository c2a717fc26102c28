/*
 * Describes a DesFire data file with size bounds for callers, a settable size starting at 64 and
 * an ApplicationId assigned on construction; copies go through CreateCopy and the private copy
 * constructor.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    [Serializable]
    public class DesFireOSSBlacklistFile : DesFireDataFile
    {
        public static DesFireFileSpecification Specifications
            = DesFireFileSpecification.FileSpecifications[typeof(DesFireOSSBlacklistFile)];

        /// <summary>
        /// Bounds and default exposed for callers to use; the initial _Size value matches
        /// DefaultSize.
        /// </summary>
        public readonly static int MinSize = 32;
        public readonly static int MaxSize = 2048;
        public readonly static int DefaultSize = 64;

        protected override DesFireFileSpecification InstanceSpecifications => Specifications;

        public override int Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        private int _Size = 64;

        private DesFireOSSBlacklistFile(DesFireOSSBlacklistFile source)
            : base(source)
        {
        }

        public DesFireOSSBlacklistFile()
        {
            ApplicationId = 16207872;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireOSSBlacklistFile(this);
        }
    }
}
