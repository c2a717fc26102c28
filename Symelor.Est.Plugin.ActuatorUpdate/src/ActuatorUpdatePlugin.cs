/*
 * Registers the actuator firmware update as a task for the program's task list. The MEF Export
 * makes the class found as an ITaskWizardPlugin, and its properties give the wizard type to start,
 * the task and group keys, a translated name and an icon. Most members return constants; Image,
 * DefaultName and PluginVersion compute theirs on each read.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Symelor.Shared.Components.TaskPerformer.Service;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.ActuatorUpdate
{
    [Export(typeof(ITaskWizardPlugin))]
    public class ActuatorUpdatePlugin : ITaskWizardPlugin
    {
        public int SortNumber
        {
            get { return int.MaxValue; }
        }

        public object Tag
        {
            get { return null; }
        }

        public Type WizardType
        {
            get { return typeof(ActuatorUpdateWizard); }
        }

        public string Key
        {
            get { return "FirmwareUpdateActuator"; }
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
                // The name is the assembly's default namespace plus the folder path. If the image
                // or its folder is renamed, the stream is null and no icon is returned.
                Stream resource = GetType().Assembly.GetManifestResourceStream(
                    "Symelor.Est.Plugin.ActuatorUpdate.Images.UpdateActuatorFirmware.png");

                if (resource != null)
                {
                    PngBitmapDecoder png = new PngBitmapDecoder(resource,
                        BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    // A new decoder reads the stream on each call; its first frame is the icon.
                    return png.Frames[0];
                }
                return null;
            }
        }

        public string DefaultName
        {
            // Uses the key TranslationKey returns, so the name follows the current language.
            get { return TranslationManager.Translate("TaskItemFirmwareUpdateActuator"); }
        }

        public string TranslationKey
        {
            get { return "TaskItemFirmwareUpdateActuator"; }
        }

        public string PluginVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        public void CleanUp()
        {
        }

        public object Function(params object[] parameters)
        {
            return null;
        }
    }
}
