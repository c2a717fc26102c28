/*
 * Keeps the last chosen firmware package path as a per-user setting, read when the wizard opens
 * and saved when it closes.
 */
using System.Configuration;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364 {
    public class UserSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        public string FirmwareUpdateProgrammer1364FullFileName
        {
            get
            {
                return ((string)(this["FirmwareUpdateProgrammer1364FullFileName"]));
            }
            set
            {
                this["FirmwareUpdateProgrammer1364FullFileName"] = value;
            }
        }
    }

}
