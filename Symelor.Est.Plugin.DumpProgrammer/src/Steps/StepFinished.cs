/*
 * Last page of the wizard: on activation it copies the result stored by the reading step and
 * chooses a translated message, exposing both as bindable properties. There are separate messages
 * for success and for a file-write error.
 */
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.DumpProgrammer.Steps
{
	public class StepFinished : WizardStepBase<DumpProgrammerData>
	{
		#region Private Fields
		
		private string _InfoText;

		private CommandResult _Result;

		#endregion

		#region Public Properties

		public string InfoText
		{
			get { return _InfoText; }
			set { _InfoText = value; Notify("InfoText"); }
		}

		public CommandResult Result
		{
			get { return _Result; }
			set { _Result = value; Notify("Result"); }
		}

		#endregion

		#region Constructor

		public StepFinished() : base(false, false, false, true)
		{
		}

		#endregion

		#region Protected Methods

		protected override void OnActivated()
		{
			Result = DataContext.Result;
			// Any result other than the two listed cases, whatever the error, gets the generic
			// error text.
			switch (Result)
			{
				case CommandResult.Success:
					InfoText = TranslationManager.Translate("WizardDumpPdFinishedDescriptionSuccessful");
					break;
				case CommandResult.Pd1460WriteFileError:
					InfoText = TranslationManager.Translate("WizardDumpPdFinishedDescriptionErrorWritingFile");
					break;
				default:
					InfoText = TranslationManager.Translate("WizardDumpPdFinishedDescriptionErrorAny");
					break;
			}
		}
		
		#endregion
	}
}
