/*
 * Keeps the actuator firmware folder per user between runs; the wizard reads it on start and saves
 * it on close.
 */
using System.Configuration;

namespace Symelor.Est.Plugin.ActuatorUpdate
{
    public class UserSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        public string ActuatorFwFilesPath
        {
            get
            {
                return (string)this["ActuatorFwFilesPath"];
            }
            set
            {
                this["ActuatorFwFilesPath"] = value;
            }
        }
    }
}
