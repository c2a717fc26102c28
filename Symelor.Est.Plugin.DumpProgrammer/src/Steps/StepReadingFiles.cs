/*
 * Runs the memory dump. On activation it starts a job with a DumpMemoryTask that writes to the
 * shared data's full file name. The job's file-transfer events become bindable updates of stage,
 * percentage and text. When the job reports completion, the handler moves to the UI dispatcher if
 * needed, stores the result in the shared data and switches to StepFinished.
 */
using System;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Tasks.Analyzing;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.DumpProgrammer.Steps
{
	public class StepReadingFiles : WizardStepBase<DumpProgrammerData>
	{
		#region Private Fields

		private ProgressStep _Step;

		/// <summary>
		/// Percentage of files read, from 0 to 100.
		/// </summary>
		private int _Progress;

		private string _InfoText;

		#endregion

		#region Private Properties

		/// <summary>
		/// Format string that receives the file name, the current file number and the total count.
		/// </summary>
		private string ReadingInfoText { get; set; }

		private bool HasFilesRead { get; set; }

		#endregion

		#region Public Properties

		public ProgressStep Step
		{
			get
			{
				return _Step;
			}
			set
			{
				if (_Step != value)
				{
					_Step = value;
					Notify("Step");
				}
			}
		}

		public int Progress
		{
			get
			{
				return _Progress;
			}
			set
			{
				if (_Progress != value)
				{
					_Progress = value;
					Notify("Progress");
				}
			}
		}

		public string InfoText
		{
			get
			{
				return _InfoText;
			}
			set
			{
				if (_InfoText != value)
				{
					_InfoText = value;
					Notify("InfoText");
				}
			}
		}

		#endregion

		#region Public Enums

		public enum ProgressStep
		{
			Analyzing = 0,
			Reading = 1,
			CreatingZipFile = 2
		}

		#endregion

		#region Constructor

		public StepReadingFiles() : base(false, false, false, false)
		{
		}

		#endregion

		#region Private Methods

		private void OnFileTransfering(object sender, SimpleFileTransferingEventArgs args)
		{
			// An event whose current number is below the total counts as reading; any other event,
			// for example file 5 of 5, is shown as zip creation.
			if (!HasFilesRead && args.NumberOfCurrentFile < args.NumberOfTotalFiles)
			{
				// Reading file step
				Progress = 100 * args.NumberOfCurrentFile / args.NumberOfTotalFiles;
				Step = ProgressStep.Reading;
				InfoText = string.Format(ReadingInfoText, args.TransferingFile.Name, args.NumberOfCurrentFile, args.NumberOfTotalFiles);
				HasFilesRead = args.NumberOfCurrentFile == args.NumberOfTotalFiles;
			}
			else
			{
				// Creating zip file step
				Step = ProgressStep.CreatingZipFile;
				InfoText = TranslationManager.Translate("WizardDumpPdReadingDescriptionCreatingZip");
			}
		}

		/// <summary>
		/// the job has executed the task, switch page to the summary
		/// </summary>
		private void OnDumpMemoryTaskExecuted(object sender, JobExecutedEventArgs args)
		{
			// The event can arrive off the UI thread; it re-invokes itself synchronously on the
			// dispatcher so that the data change and page switch happen there.
			if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
			{
				System.Windows.Application.Current.Dispatcher.Invoke(new JobExecutedEventHandler(OnDumpMemoryTaskExecuted), sender, args);
				return;
			}

			DataContext.Result = args.Result;
			WizardContext.SetCurrentStep(WizardContext.GetStep<StepFinished>());
		}

		#endregion

		#region Protected Methods

		protected override void OnActivated()
		{
			InfoText = TranslationManager.Translate("WizardDumpPdReadingDescriptionAnalyzing");
			ReadingInfoText = TranslationManager.Translate("WizardDumpPdReadingDescriptionReading");

			// Reset so that a re-activated step starts again in the reading stage.
			HasFilesRead = false;

			// FullFileName adds no extension; the name already ends in ".zip" because
			// StepSetFileName's setter adds it before copying the name into the data.
			var task = new DumpMemoryTask(DataContext.FullFileName, DataContext.IncludeFirmwareDirectory);

			var job = new Job(task);
			job.SimpleFileTransfering += OnFileTransfering;
			job.Executed += OnDumpMemoryTaskExecuted;
			// Both handlers are attached before Execute so that no early event is missed.
			job.Execute();
		}

		protected override IWizardStep GetNextStep()
		{
			return WizardContext.GetStep<StepFinished>();
		}

		#endregion
	}
}
