/*
 * The buttons of the file choice step hand the user's choices to the StepSelectFiles that is this
 * view's DataContext. Choosing a folder loads the computer's packages from it. Add passes the
 * selected computer packages to the step. Remove takes each selected programmer package off the
 * list through that package's own Remove.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware;
using Symelor.Est.Plugin.ActuatorUpdate.Steps;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.ActuatorUpdate.Views
{
    public partial class StepSelectFilesView : UserControl
    {
        public StepSelectFilesView()
        {
            InitializeComponent();
        }

        private StepSelectFiles Step
        {
            // Every handler needs the step as DataContext; otherwise the cast or the call made on
            // its result fails.
            get { return (StepSelectFiles)DataContext; }
        }

        private void OnChooseFolderButtonClick(object sender, RoutedEventArgs e)
        {
            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.Description = TranslationManager.Translate("WizardUpdateActuatorChooseFilesFolderLabel");
                folderBrowserDialog.SelectedPath = Step.LocalFileDirectory;

                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Step.LoadFirmwareFromFolder(folderBrowserDialog.SelectedPath, false);
                }
            }
        }

        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            Step.AddFilesToProgrammer(filesOnComputerListBox.SelectedItems.Cast<ActuatorFirmwareData>().ToList());
        }

        private void OnRemoveButtonClick(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because Remove drops unwritten packages from the
            // bound list, which can change the selection during the loop.
            foreach (ActuatorFirmwareData data in filesOnProgrammerListBox.SelectedItems.Cast<ActuatorFirmwareData>().ToList())
            {
                data.Remove();
            }
        }
    }
}
