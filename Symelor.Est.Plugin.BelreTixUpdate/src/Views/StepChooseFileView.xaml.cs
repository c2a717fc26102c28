/*
 * Code-behind for the file-choosing view: a button opens a file dialog and writes the picked path
 * into the path text box.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.BelreTixUpdate.Views
{
    /// <summary>
    /// Interaction logic for StepChooseFileView.xaml
    /// </summary>
    public partial class StepChooseFileView : UserControl
    {
        public StepChooseFileView()
        {
            InitializeComponent();
        }

        private void OnChooseFileButtonClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            try
            {
                // Text that is not a valid path can make GetDirectoryName throw; the empty catch
                // then leaves the dialog at its default folder.
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(this.fullFileNameTextBox.Text);
            }
            catch
            {
            }
            openFileDialog.Title = TranslationManager.Translate("WizardUpdateBNetChooseFileOpenDialogTitle");
            openFileDialog.Filter = TranslationManager.Translate("WizardUpdateBNetChooseFileFileExtensionFilter");
            bool? ok = openFileDialog.ShowDialog();
            // ShowDialog returns true only on confirmation; cancelling leaves the text box
            // unchanged.
            if (ok == true)
            {
                this.fullFileNameTextBox.Text = openFileDialog.FileName;
            }
        }
    }
}
