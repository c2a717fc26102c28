/*
 * Holds an actuator's traceback list and fills it while the file's data blocks are loaded. Both
 * constructors start with an empty collection and pick a media technology from the object's exact
 * runtime type. When the configuration block arrives, the loader parses it with that technology
 * and swaps in the parsed list. Every other tag is passed to the base loader.
 */
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

namespace Symelor.Garlenor.Kabafile
{
    public abstract class FileActuatorTraceback : FileBase
    {

        PdTracebackCollection _TracebackList;

        Media.MediaTechnology _Technology;

        public override uint CalculatedConfigurationHash
        {
            get { return 0; }
        }

        public PdTracebackCollection Traceback
        {
            get { return _TracebackList; }
        }

        public FileActuatorTraceback(DeviceId deviceId, enumFILETYPE type)
            : base(deviceId, 1, type)
        {
            _TracebackList = new PdTracebackCollection();
            this.SetTechnology();
        }
        public FileActuatorTraceback(enumFILETYPE type)
            : base(DeviceId.Undefined_Actuator, 1, type)
        {
            _TracebackList = new PdTracebackCollection();
            this.SetTechnology();
        }

        /// <summary>
        /// Compares exact runtime types, so any class derived from either traceback type falls back
        /// to Unkown. It is called from the constructors, and GetType already returns the concrete
        /// subclass there.
        /// </summary>
        private void SetTechnology()
        {
            if ( this.GetType() == typeof(FileActuatorElolegicTraceback )) {
                this._Technology = Media.MediaTechnology.LegicPrime;
            }
            else if (this.GetType() == typeof(FileActuatorElostarTraceback)) {
                this._Technology = Media.MediaTechnology.Elostar;
            }
            else
            {
                this._Technology = Media.MediaTechnology.Unkown;
            }
        }

        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            if (tag == (ushort)ActTracebackControl.Tags.ActTracebackConfigurationBlock) {
                BlockActTraceback block = new BlockActTraceback(data, this._Technology);
                // The list is replaced rather than appended to, so a second configuration block
                // discards the list from the first.
                this._TracebackList = block.Traceback;
            }
            else
            {
                base.HandleLoadedData(tag, data);
            }

        }

    }
}
