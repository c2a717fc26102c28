/*
 * Registers the firmware-update task with the host through a MEF export of ITaskWizardPlugin. It
 * supplies fixed keys that place the task in the update group, the wizard type to open, a
 * translated display name and an icon from an embedded resource. The plugin version comes from the
 * assembly version, and the interface's methods do nothing.
 */
using System;
using System.ComponentModel.Composition;
using Symelor.Shared.Components.TaskPerformer.Service;
using Symelor.Shared.Globalization.Translation;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;

namespace Symelor.Est.Plugin.Bweb9108Update
{
    [Export(typeof(ITaskWizardPlugin))]
    public class Bweb9108Plugin : ITaskWizardPlugin
    {
        #region Properties (Implementation of Interface 'ITaskWizardPlugin')

        public int SortNumber
        {
            // The largest possible value, so the task sorts after any plugin with a smaller
            // number.
            get { return Int32.MaxValue; }
        }

        public Type WizardType
        {
            get { return typeof(BWeb9108UpdateWizard); }
        }

        public string Key
        {
            get { return "FirmwareUpdateBWeb9108"; }
        }

        public string GroupKey
        {
            get { return "FirmwareUpdate"; }
        }

        public string GroupKeyTranslationKey
        {
            get { return "TaskGroupUpdates"; }
        }

        public ImageSource Image
        {
            get
            {
                // Decodes the embedded PNG on each call and returns its first frame; a missing
                // resource gives null instead of throwing.
                Stream manifestResourceStream = GetType().Assembly.GetManifestResourceStream("Symelor.Est.Plugin.Bweb9108Update.Images.UpdateBWeb9108Firmware.png");
                if (manifestResourceStream != null)
                {
                    return new PngBitmapDecoder(manifestResourceStream, BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.Default).Frames[0];
                }
                return null;
            }
        }

        public string DefaultName
        {
            // Translated anew on every read rather than cached.
            get { return TranslationManager.Translate("TaskItemFirmwareUpdateBWeb9108"); }
        }

        public string TranslationKey
        {
            get { return "TaskItemFirmwareUpdateBWeb9108"; }
        }

        public string PluginVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        public object Tag
        {
            get { return null; }
        }

        #endregion


        #region Methods (Implementation of Interface 'ITaskWizardPlugin')

        public void CleanUp()
        {
            // nothing to do here
        }

        public object Function(params object[] parameters)
        {
            return null;
        }

        #endregion
    }
}
