namespace Symelor.Est.Plugin.ProgrammerUpdate1460 {
    
    
    public class UserSettings : global::System.Configuration.ApplicationSettingsBase {
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string FirmwareUpdateProgrammer1460FullFileName {
            get {
                return ((string)(this["FirmwareUpdateProgrammer1460FullFileName"]));
            }
            set {
                this["FirmwareUpdateProgrammer1460FullFileName"] = value;
            }
        }
    }
}
