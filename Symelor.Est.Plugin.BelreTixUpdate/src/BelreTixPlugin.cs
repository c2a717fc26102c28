using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Shared.Components.TaskPerformer.Service;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.BelreTixUpdate
{
    /// <summary>
    /// Exported through MEF as an ITaskWizardPlugin so the host can discover it; the host opens
    /// BelreTixUpdateWizard for this task.
    /// </summary>
    [Export(typeof(ITaskWizardPlugin))]
    public class BelreTixPlugin : ITaskWizardPlugin
    {
        #region ITaskBasePlugin Members

        public int SortNumber
        {
            // int.MaxValue places this task after every plugin with a lower sort number.
            get { return int.MaxValue; }
        }

        public Type WizardType
        {
            get { return typeof(BelreTixUpdateWizard); }
        }

        public string Key
        {
            get { return "FirmwareUpdateBelreTix"; }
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
                // The resource name is the namespace plus ".Images.UpdateBelreTixFirmware.png", so
                // moving the class to another namespace or renaming the image breaks the icon.
                Stream stream = GetType().Assembly.GetManifestResourceStream(GetType().Namespace + ".Images.UpdateBelreTixFirmware.png");
                if (stream != null)
                {
                    var decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    return decoder.Frames[0];
                }
                // A missing resource gives a task with no image instead of an exception.
                return null;
            }
        }

        public string DefaultName
        {
            get { return TranslationManager.Translate(TranslationKey); }
        }

        public string TranslationKey
        {
            get { return "TaskItemFirmwareUpdateBelreTix"; }
        }

        public string PluginVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        public object Tag
        {
            get { return null; }
        }

        /// <summary>
        /// Disposes the shared connection manager singleton, which affects every other user of
        /// BelreTixConnectionManager.Instance.
        /// </summary>
        public void CleanUp()
        {
            BelreTixConnectionManager.Instance.Dispose();
        }

        public object Function(params object[] parameters)
        {
            return null;
        }
        #endregion
    }

}
