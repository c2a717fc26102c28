/*
 * Describes the locker lock file of a classic card. It returns its entry from the shared
 * specification table, keeps a settable size starting at 48 bytes, and copies itself through
 * CreateCopy and the private copy constructor.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicLockerLockFile : ClassicFile
    {
        /// <summary>
        /// Keyed by this type in the shared table, so all locker lock files return one
        /// specification instance.
        /// </summary>
        public static ClassicFileSpecification Specifications = ClassicFileSpecification.FileSpecifications[typeof(ClassicLockerLockFile)];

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

        private ClassicLockerLockFile(ClassicLockerLockFile source) : base(source)
        {
        }

        public ClassicLockerLockFile()
        {
        }

        internal override ClassicFile CreateCopy()
        {
            return new ClassicLockerLockFile(this);
        }
    }
}
