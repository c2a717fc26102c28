/*
 * Lets the user pick a file through an open-file dialog that starts in the folder taken from the
 * path text box, then writes the chosen path back into that box.
 */
using Microsoft.Win32;
using Symelor.Shared.Globalization.Translation;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Views
{
    public partial class StepChooseFileView : UserControl
    {
        public StepChooseFileView()
        {
            InitializeComponent();
        }

        private void OnChooseFileButtonClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // If the path functions reject the text, the empty catch leaves the dialog at its
            // default folder.
            try
            {
                // The text may name the package or, with no package found, the firmware folder.
                openFileDialog.InitialDirectory = Directory.Exists(zipFullFileNameTextBox.Text) ? zipFullFileNameTextBox.Text : Path.GetDirectoryName(zipFullFileNameTextBox.Text);
            }
            catch { }

            openFileDialog.Title = TranslationManager.Translate("WizardPdFwChooseFileOpenDialogTitle");
            // The translated filter must use the "description|pattern" form, or setting it throws.
            openFileDialog.Filter = TranslationManager.Translate("WizardPdFwChooseFileFileExtensionFilter");
            // ShowDialog returns a nullable bool, and only true means the user confirmed, so
            // cancelling leaves the text unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                zipFullFileNameTextBox.Text = openFileDialog.FileName;
            }
        }
    }
}
