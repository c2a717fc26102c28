/*
 * Persists the last firmware path per user. The wizard's constructor reads it, and OnWizardClosed
 * writes it back with Save.
 */
using System.Configuration;

namespace Symelor.Est.Plugin.BelreTixUpdate
{
    public class UserSettings : ApplicationSettingsBase
    {
        [UserScopedSetting()]
        public string FirmwareUpdateBelreTixFullFileName
        {
            get
            {
                return (string)(this["FirmwareUpdateBelreTixFullFileName"]);
            }
            set
            {
                this["FirmwareUpdateBelreTixFullFileName"] = value;
            }
        }
    }
}
