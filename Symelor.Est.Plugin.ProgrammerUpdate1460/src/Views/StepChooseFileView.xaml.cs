/*
 * Code-behind for the choose-file view. The browse button opens a file dialog in the folder of the
 * path already in the text box when that folder exists, and otherwise in the user firmware folder.
 * The selected file is written back to the text box.
 */
using Symelor.Est.Configuration;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Globalization.Translation;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460.Views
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
         // At the first time take the standard directory, after another open open the path of the last selected file
         string initialDirectory = Paths.UserFirmwareDevicesPath;
         try
         {
            if (!string.IsNullOrWhiteSpace(fullFileNameTextBox.Text))
            {
               // For example, a text of D:\Updates\BPD_a.zip gives D:\Updates. If this call
               // throws, the exception is logged and the default folder stays in place.
               string path = System.IO.Path.GetDirectoryName(fullFileNameTextBox.Text)!;
               if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
               {
                  initialDirectory = path;
               }
            }
         }
         catch (Exception ex)
         {
            if (Logger.IsOn)
            {
               Logger.LogCatch(MethodBase.GetCurrentMethod()!, ex);
            }
         }

         openFileDialog.InitialDirectory = initialDirectory;
         openFileDialog.Title = TranslationManager.Translate("WizardPdFwChooseFileOpenDialogTitle");
         openFileDialog.Filter = TranslationManager.Translate("WizardPdFwChooseFileFileExtensionFilter");
         // ShowDialog returns null or false when the user cancels, and the text box then keeps its
         // old value.
         if (openFileDialog.ShowDialog() ?? false)
         {
            fullFileNameTextBox.Text = openFileDialog.FileName;
         }
      }
   }
}
