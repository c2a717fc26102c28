/*
 * Describes the actuator status file of a classic card. It is a ClassicFile subclass that returns
 * its entry from the shared specification table and keeps a settable size that starts at 48 bytes.
 * CreateCopy copies it through the private copy constructor.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicActuatorStatusFile : ClassicFile
    {
        /// <summary>
        /// Taken from the shared table keyed by this type, so every instance returns the same
        /// specification entry.
        /// </summary>
        public static ClassicFileSpecification Specifications = ClassicFileSpecification.FileSpecifications[typeof(ClassicActuatorStatusFile)];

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

        private ClassicActuatorStatusFile(ClassicActuatorStatusFile source) : base(source)
        {

        }

        public ClassicActuatorStatusFile()
        {

        }

        internal override ClassicFile CreateCopy()
        {
            return new ClassicActuatorStatusFile(this);
        }
    }
}
