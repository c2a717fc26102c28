/*
 * Code-behind for the file-selection step: it sets the translated checkbox label and lets the user
 * browse for a file whose path is written into the text box.
 */
using System.Windows;
using System.Windows.Controls;
using Symelor.Shared.Globalization.Translation;
using Microsoft.Win32;
using System.IO;
namespace Symelor.Est.Plugin.Bweb9108Update.Views
{
    #region Classes

    public partial class StepChooseFileView : UserControl
    {
        public StepChooseFileView()
        {
            InitializeComponent();
            overrideWarningCheckBox.Content = TranslationManager.Translate("WizardUpdateBWebChooseFileOverrideWarning");
        }


        private void OnChooseFileButtonClick(object sender, RoutedEventArgs e)
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            try
            {
                // Starts the dialog in the folder of the path already typed; a malformed path
                // throws, and the empty catch leaves the dialog at its default folder.
                openFileDialog.InitialDirectory = Path.GetDirectoryName(fullFileNameTextBox.Text);
            }
            catch { }
            
            openFileDialog.Title = TranslationManager.Translate("WizardUpdateBWebChooseFileOpenDialogTitle");
            openFileDialog.Filter = TranslationManager.Translate("WizardUpdateBWebChooseFileFileExtensionFilter");

            // ShowDialog returns a nullable bool; only true updates the text box, so a cancelled
            // dialog keeps the old path.
            if (openFileDialog.ShowDialog() == true)
            {
                fullFileNameTextBox.Text = openFileDialog.FileName;
            }
        }
    }

    #endregion
}
