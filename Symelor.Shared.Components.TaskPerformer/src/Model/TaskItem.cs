using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace Symelor.Shared.Components.TaskPerformer.Model
{
    /// <summary>
    /// A task that may be shown and started by the user.
    /// </summary>
    public class TaskItem : INotifyPropertyChanged
    {
        #region Fields

        private string _Name;

        /// <summary>
        /// New tasks are visible and enabled unless told otherwise.
        /// </summary>
        private bool _IsVisible = true;
        private bool _IsEnabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// Notifies when a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// May be null. The delegate to run when <see cref="ShowWizard(Window)"/> is called
        /// and neither a wizard nor an existing executable is set.
        /// </summary>
        public RunDelegate RunMethod { get; set; }

        /// <summary>
        /// May be null. The delegate used for clean up.
        /// May be applied to tasks which do not use a full executable name.
        /// </summary>
        public CleanUpDelegate CleanUpMethod { get; set; }

        /// <summary>
        /// Func typed function to call on execution. May be applied to tasks which do not use a full executable name.
        /// </summary>
        public FunctionDelegate FunctionMethod { get; set; }

        /// <summary>
        /// The key to determine the group.
        /// </summary>
        public string GroupKey { get; set; }

        /// <summary>
        /// The key used for translation of the group.
        /// This one is used, if and only if the <see cref="GroupKey"/> is set.
        /// </summary>
        public string GroupKeyTranslationKey { get; set; }

        /// <summary>
        /// The image of <see cref="ImageFileName"/> 
        /// </summary>
        public ImageSource Image { get; set; }

        /// <summary>
        /// The non translated name.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                PropertyChanged.ChangeAndNotify(ref _Name, value, this, "Name");
            }
        }

        /// <summary>
        /// Use to disable a command.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                PropertyChanged.ChangeAndNotify(ref _IsEnabled, value, this, "IsEnabled");
            }
        }


        /// <summary>
        /// The key for translation. On translation error <see cref="DefaultName"/> is used.
        /// </summary>
        public string TranslationKey { get; set; }


        /// <summary>
        /// The unique key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The number for sorting
        /// </summary>
        public int SortNumber { get; set; }

        /// <summary>
        /// The full path && executable name of the executable
        /// </summary>
        public string FullExecutableName { get; set; }

        /// <summary>
        /// The CommandLineArguments
        /// </summary>
        public string CommandLineArguments { get; set; }

        /// <summary>
        /// The file name of the image
        /// </summary>
        public string ImageFileName { get; set; }

        /// <summary>
        /// The name used by default, if no translation is available.
        /// </summary>
        public string DefaultName { get; set; }

        /// <summary>
        /// The version of the executable to start
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Formats <see cref="Version"/> as translated text
        /// </summary>
        public string VersionAsTranslatedText
        {
            get
            {
                if (!string.IsNullOrEmpty(Version))
                {
                    // The translated label is a format string that receives the version as {0}.
                    // For example, "Version {0}" with Version "2.1" gives "Version 2.1".
                    return string.Format(TranslationManager.Translate("TaskVersionLabel"), Version);
                }
                return null;
            }
        }

        /// <summary>
        /// A custom tag object
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Determines the visibility of the element.
        /// </summary>
        internal bool IsVisible
        {
            // Unlike Name and IsEnabled, changes here raise no PropertyChanged.
            get
            {
                return _IsVisible;
            }
            set
            {
                _IsVisible = value;
            }
        }

        /// <summary>
        /// The wizard type, which must inherit the <see cref="IWizardContext"/> interface to be started.
        /// </summary>
        private Type WizardType { get; set; }

        #endregion

        #region Construction and Destruction

        public TaskItem()
        {

        }

        #endregion

        /// <summary>
        /// Sets a wizard to call, when <see cref="ShowWizard(Window)"/> is called.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void SetWizard<T>() where T : IWizardContext
        {
            SetWizard(typeof(T));
        }

        /// <summary>
        /// Sets a wizard to call, when <see cref="ShowWizard(Window)"/> is called.
        /// </summary>
        /// <param name="wizard"></param>
        public void SetWizard(Type wizard)
        {
            // The type is not checked here. A type that does not implement IWizardContext makes
            // ShowWizard do nothing. Passing null clears the wizard, so the later branches apply
            // again.
            WizardType = wizard;
        }

        /// <summary>
        /// Shows a wizard, if it was set.
        /// </summary>
        public void ShowWizard(Window owner)
        {
            // Precedence is wizard, then existing executable, then RunMethod, then the message.
            // FunctionMethod and CleanUpMethod are not used here.
            if (WizardType != null)
            {
                // A new wizard instance is created on every call. Activator.CreateInstance throws
                // if the type has no public parameterless constructor.
                var wizard = (Activator.CreateInstance(WizardType)) as IWizardContext;

                if (wizard != null)
                {
                    wizard.Start(owner);
                }
            }
            else if (File.Exists(FullExecutableName))
            {
                // File.Exists is false for a null or empty name, so tasks without an executable
                // fall through to RunMethod.
                Process process = new Process();

                // A relative name resolves against the current working directory of this process,
                // not the program's folder.
                process.StartInfo.FileName = Path.GetFullPath(FullExecutableName);
                process.StartInfo.Arguments = CommandLineArguments;
                process.StartInfo.WorkingDirectory = Path.GetFullPath(Path.GetDirectoryName(FullExecutableName));
                // CreateNoWindow only takes effect because UseShellExecute is false. The method
                // returns right after Start without waiting for the process.
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;

                process.Start();
            }
            else if (RunMethod != null)
            {
                RunMethod();
            }
            else
            {
                // FullExecutableName may be null here, in which case it is formatted as empty
                // text.
                MessageBox.Show
                (
                    string.Format(TranslationManager.Translate("CustomizedTaskFileNotFound"), FullExecutableName),
                    TranslationManager.Translate("MainWindowApplicationName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk
                );
            }
        }
    }
}
