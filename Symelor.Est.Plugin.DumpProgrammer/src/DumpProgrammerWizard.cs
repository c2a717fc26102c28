/*
 * Drives the dump wizard through the steps file name, reading and finished, over one shared
 * DumpProgrammerData. The constructor fills that data from the user's saved settings. On close,
 * the wizard saves the chosen directory and file name back to the settings, then turns off the
 * programmer's auto-connect and disconnects it; StepSetFileName is the step that turns
 * auto-connect on.
 */
using Symelor.Est.Configuration;
using Symelor.Est.Plugin.DumpProgrammer.Frame;
using Symelor.Est.Plugin.DumpProgrammer.Steps;
using Symelor.Garlenor.PumoriController.Device;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.DumpProgrammer
{
	public class DumpProgrammerWizard : WizardBase<DumpProgrammerData>
	{
		#region Constructor

		public DumpProgrammerWizard()
		{
			var settings = new UserSettings();

			// With no saved directory, the default diagnostics dump path is used and created, so
			// the first step's Directory.Exists check can pass.
			if (string.IsNullOrWhiteSpace(settings.DumpProgrammer1460DirectoryName))
			{
				DataContext.DirectoryName = Paths.UserDiagnosticsProgrammerDumpPath;
				System.IO.Directory.CreateDirectory(DataContext.DirectoryName);
			}
			else
			{
				DataContext.DirectoryName = settings.DumpProgrammer1460DirectoryName;
			}

			// Falls back to the setting's default name when the user has never saved one.
			DataContext.FileName = settings.DumpProgrammer1460FileName;

			BackText = TranslationManager.Translate("WizardBackButton");
			NextText = TranslationManager.Translate("WizardNextButton");
			FinishText = TranslationManager.Translate("WizardFinishButton");
			CancelText = TranslationManager.Translate("WizardCancelButton");
		}

		#endregion

		#region Protected Methods

		protected override void OnAddSteps()
		{
			AddStep(new StepSetFileName());
			AddStep(new StepReadingFiles());
			AddStep(new StepFinished());
		}

		protected override IWizardStep GetInitialStep()
		{
			return GetStep<StepSetFileName>();
		}

		protected override System.Windows.Window GetWizardWindow()
		{
			return new DumpProgrammerWindow();
		}

		protected override void OnWizardClosed()
		{
			// Saves only when both values are non-empty, so an empty field never overwrites the
			// stored choice.
			if (!string.IsNullOrEmpty(DataContext.DirectoryName) && !string.IsNullOrEmpty(DataContext.FileName))
			{
				var settings = new UserSettings() { DumpProgrammer1460DirectoryName = DataContext.DirectoryName, DumpProgrammer1460FileName = DataContext.FileName };
				settings.Save();
			}

			// Runs whether or not the settings were saved, so the device link is always released
			// when the wizard closes.
			Pd1460DeviceManager.Instance.AutoConnect = false;
			Pd1460DeviceManager.Instance.Disconnect();
		}

		#endregion

	}
}
