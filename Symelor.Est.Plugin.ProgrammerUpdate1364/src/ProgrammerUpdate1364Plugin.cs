using Symelor.Shared.Components.TaskPerformer.Service;
using Symelor.Shared.Globalization.Translation;
using System;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364
{
    /// <summary>
    /// Implements the programmer 1364 update
    /// </summary>
    [Export(typeof(ITaskWizardPlugin))]
    class ProgrammerUpdate1364Plugin : ITaskWizardPlugin
    {
        #region ITaskPlugin implementation

        /// <summary>
        /// Gets the sort Number
        /// </summary>
        public int SortNumber                   { get { return 0; } }

        /// <summary>
        /// Gets the wizard type
        /// </summary>
        public Type WizardType                  { get { return typeof(Programmer1364UpdateWizard); } }

        /// <summary>
        /// Gets the key
        /// </summary>
        public string Key                       { get { return "FirmwareUpdateProgrammer1364"; } }

        /// <summary>
        /// Gets the group key
        /// </summary>
        public string GroupKey                  { get { return "FirmwareUpdate"; } }

        /// <summary>
        /// Gets the group key translation key
        /// </summary>
        public string GroupKeyTranslationKey    { get { return "TaskGroupUpdates"; } }
        #endregion

        #region ITaskBasePlugin implementation

        /// <summary>
        /// Gets the image
        /// </summary>
        public ImageSource Image
        {
            // Each call decodes the embedded PNG again. It returns null when the resource name no
            // longer matches the embedded file's namespace path.
            get
            {
                var assembly = GetType().Assembly;
                var stream = assembly.GetManifestResourceStream("Symelor.Est.Plugin.ProgrammerUpdate1364.Images.UpdateProgrammerFirmware.png");
                if (stream != null)
                {
                    var decoder = new PngBitmapDecoder(stream,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.Default);
                    // A PNG holds a single frame, so the first frame is the whole image.
                    return decoder.Frames[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the default name
        /// </summary>
        public string DefaultName               { get { return TranslationManager.Translate("TaskItemFirmwareUpdateProgrammer1364"); } }

        /// <summary>
        /// Gets the name translation key
        /// </summary>
        public string TranslationKey            { get { return "TaskItemFirmwareUpdateProgrammer1364"; } }

        /// <summary>
        /// Gets the plugin version
        /// </summary>
        public string PluginVersion
        {
            get
            {
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Gets the tag
        /// </summary>
        public object Tag                      { get { return null; } }

        #endregion

        #region Cleanup

        /// <summary>
        /// Cleanup
        /// </summary>
        public void CleanUp()
        {
        }

        #endregion

        /// <summary>
        /// Function to call.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The result.</returns>
        /// <remarks>This is a way to call from outside into this object without knowing its type</remarks>
        public object Function(params object[] parameters)
        {
            // No external calls are supported; callers always get null.
            return null;
        }
    }
}
