/*
 * Bundles eight ProgrammerFileInfo slots, one per firmware or component image, into one
 * serializable object. Each slot is an independent settable property that may stay null, and
 * binary serialization works because ProgrammerFileInfo is serializable too.
 */
using System;


namespace Symelor.Garlenor.PumoriController.Misc
{
    [Serializable]
    public class ActuatorFirmwareInfo
    {
        public ProgrammerFileInfo ActuatorFirmwareFile { get; set; }

        public ProgrammerFileInfo LegicOsFile { get; set; }

        public ProgrammerFileInfo LegicOsmFile { get; set; }

        public ProgrammerFileInfo LegicOs5File { get; set; }

        public ProgrammerFileInfo BluetoothBootloaderFileInfo { get; set; }

        public ProgrammerFileInfo BluetoothApplicationFileInfo { get; set; }

        public ProgrammerFileInfo EmberFirmwareFile { get; set; }

        public ProgrammerFileInfo ActuatorFirmwareLinkFile { get; set; }
    }
}
