/*
 * First page, where the user chooses the directory and file name. The values are copied from the
 * shared data on activation and written back on deactivation. Every change re-runs Verify to
 * enable or disable Next. Pressing Next makes three checks: the directory can be listed, the user
 * agrees to overwrite an existing file, and the programmer is connected. The step returns null to
 * stay on the page if any check fails.
 */
using System;
using System.IO;
using Symelor.Garlenor.PumoriController.Device;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.DumpProgrammer.Steps
{
	public class StepSetFileName : WizardStepBase<DumpProgrammerData>
	{
		private string _DirectoryName;

		private string _FileName;

		public string DirectoryName
		{
			get
			{
				return _DirectoryName;
			}
			set
			{
				if (_DirectoryName != value)
				{
					_DirectoryName = value;
					Notify("DirectoryName");
					Verify();
				}
			}
		}

		public string FileName
		{
			get
			{
				return _FileName;
			}
			set
			{
				if (_FileName != value)
				{
					// Appends ".zip" unless the name already ends with it in any letter case:
					// "dump" becomes "dump.zip". Null or empty is stored unchanged, which keeps
					// Next disabled.
					if (!string.IsNullOrEmpty(value) && !value.EndsWith(".zip", true, System.Globalization.CultureInfo.InvariantCulture))
					{
						_FileName = value + ".zip";
					}
					else
					{
						_FileName = value;
					}
					
					Notify("FileName");
					Verify();
				}
			}
		}

		public StepSetFileName() : base(false, false, true, false)
		{
		}

		/// <summary>
		/// Next is allowed only when the directory is non-empty and exists and the file name is
		/// non-empty.
		/// </summary>
		private void Verify()
		{
			if(!string.IsNullOrEmpty(DirectoryName) && System.IO.Directory.Exists(DirectoryName) && !string.IsNullOrEmpty(FileName))
			{
				CanNext = true;
			}
			else
			{
				CanNext = false;
			}
		}

		protected override void OnActivated()
		{
			// Turns on auto-connect so the programmer can connect while the user fills in the
			// form; closing the wizard turns it off.
			Pd1460DeviceManager.Instance.AutoConnect = true;

			DirectoryName = DataContext.DirectoryName;
			FileName = DataContext.FileName;
		}

		protected override void OnDeactivated()
		{
			DataContext.DirectoryName = DirectoryName;
			DataContext.FileName = FileName;
		}

		protected override IWizardStep OnNext()
		{
			var fullFileName = DumpProgrammerData.CreateFullFileName(DirectoryName, FileName);

			try
			{
				// The listing itself is discarded; the call only proves the directory is readable,
				// and any exception shows a message and keeps the page.
				System.IO.Directory.GetFiles(DirectoryName);
			}
			catch (Exception e)
			{
				Logger.LogCatch(System.Reflection.MethodBase.GetCurrentMethod(), e);
				System.Windows.MessageBox.Show(
					string.Format(TranslationManager.Translate("FolderPathNotAvailableMessage"), DirectoryName),
					TranslationManager.Translate("MainWindowApplicationName"),
					System.Windows.MessageBoxButton.OK,
					System.Windows.MessageBoxImage.Hand);

				return null;
			}

			// Asks only when the file already exists. No stays on the page; Yes continues with
			// that same path.
			if (File.Exists(fullFileName) &&
				System.Windows.MessageBox.Show(
					string.Format(TranslationManager.Translate("WizardDumpPdSetFileExistsMsg"), fullFileName),
					TranslationManager.Translate("MainWindowApplicationName"),
					System.Windows.MessageBoxButton.YesNo,
					System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
			{
				return null;
			}

			// Checked last, so a missing programmer is reported only after the path problems are
			// settled.
			if (!Pd1460DeviceManager.Instance.IsProgrammerConnected)
			{
				System.Windows.MessageBox.Show(
					TranslationManager.Translate("WizardPdFwChooseFileNoneProgrammerMsg"),
					TranslationManager.Translate("MainWindowApplicationName"),
					System.Windows.MessageBoxButton.OK,
					System.Windows.MessageBoxImage.Asterisk);
				
				return null;
			}
			
			return WizardContext.GetStep<StepReadingFiles>();
		}

		protected override IWizardStep GetNextStep()
		{
			return WizardContext.GetStep<StepReadingFiles>();
		}
	}
}
