/*
 * Describes the modifications data file of a DesFire card. Its size is chosen at construction,
 * between 32 and 2048 bytes, and it uses the default file id with KCA as its applying site key.
 * CreateCopy builds a new instance through the private copy constructor, which carries the size,
 * the file id and the applying key across.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles
{
    [Serializable]
    public class DesFireModificationsFile : DesFireDataFile
    {
        public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireModificationsFile)];

        public static readonly int MinSize = 0x20; // 32
        public static readonly int MaxSize = 0x800; // 2048

        private int _Size;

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

        private DesFireModificationsFile(DesFireModificationsFile source) : base(source)
        {
            _Size = source.Size;
            FileId = source.FileId;
            ApplyingSiteKey = source.ApplyingSiteKey;
        }

        public DesFireModificationsFile(int size)
        {
            // Both bounds are inclusive, so 32 and 2048 pass while 31 or 2049 throw. The Size
            // setter does no such check.
            if (size < MinSize || size > MaxSize)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            _Size = size;
            FileId = DefaultFileId;
            ApplyingSiteKey = Enumerations.ApplyingKeyType.KCA;
        }

        internal override DesFireFile CreateCopy()
        {
            return new DesFireModificationsFile(this);
        }
    }
}
