/*
 * Reads a list of programmer files and turns each into a typed object. One ReadFileCommand is
 * queued per requested header in list order. Both callbacks map the running command back to its
 * header through NumberOfExecutedCommands, so the command queue and RequestedFiles must stay
 * aligned. CommandExecuting reports per-file progress, while CommandExecuted deserializes the
 * returned bytes by the header's FileKind and appends an UploadInfo that pairs the result with its
 * header.
 */
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Programmer.Parameter;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using Symelor.Shared.Common;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
	/// <summary>
	/// Reads the requested files from the programmer and deserializes them.
	/// </summary>
	public sealed class UploadFileTask : Task, IParentKeyPlan
	{
		/// <summary>
		/// <see cref="Task.IsCurrentKeyPlanRequired" />
		/// </summary>
		internal override bool IsCurrentKeyPlanRequired
		{
			get { return true; }
		}

		public ProgrammerKeyPlan ParentKeyPlan { get; private set; }

		/// <summary>
		/// FileHeaders of files to invoke upload for.
		/// </summary>
		public List<ProgrammerFileHeader> RequestedFiles { get; private set; }

		/// <summary>
		/// FileHeaders of files that have been uploaded.
		/// </summary>
		public List<UploadInfo> UploadedFiles { get; private set; }

		/// <summary>
		/// requestedFiles must hold at least one header, because the parent key plan is taken from
		/// the first header's KeyPlanName and an empty list makes that index throw.
		/// </summary>
		public UploadFileTask(List<ProgrammerFileHeader> requestedFiles)
		{
			this.UploadedFiles = new List<Garlenor.DTO.Programmer.Parameter.UploadInfo>();
			this.RequestedFiles = requestedFiles;
			this.ParentKeyPlan = VirtualProgrammer.Instance.GetExistingKeyPlan(requestedFiles[0].KeyPlanName);
			foreach (ProgrammerFileHeader file in requestedFiles)
			{
				AddCommand(new ReadFileCommand(file.FileName));
			}
		}

		/// <summary>
		/// <see cref="Task.CommandExecuting(Symelor.Garlenor.PumoriController.Services.ICommand, int, int)" />
		/// </summary>
		protected override void CommandExecuting(ICommand executingCommand, int totalSteps, int currentStep)
		{
			if (this.RequestedFiles.Count > NumberOfExecutedCommands)
			{
				// Progress is the share of finished files plus a proportional share of the running
				// file. Example: with 3 files and the second running at step 5 of 10, 100*1/3 =
				// 33, 100/3 = 33 and 33*5/10 = 16, so 49 percent is reported.
				int percentageBaseValue = (100 * NumberOfExecutedCommands) / RequestedFiles.Count;
				int percentagePerCommand = 100 / RequestedFiles.Count;
				int currentPercentage = 0;
				// With more than 50 files the per-file share drops to 1 or 0, so only the base
				// value is reported; a totalSteps of 0 also skips this and avoids a division by
				// zero.
				if (percentagePerCommand > 1 && totalSteps > 0)
				{
					currentPercentage = (percentagePerCommand * currentStep) / totalSteps;
				}

				FireFileTransferingEvent(percentageBaseValue + currentPercentage, RequestedFiles[NumberOfExecutedCommands], RequestedFiles.Count, NumberOfExecutedCommands + 1);
			}
		}

		/// <summary>
		/// <see cref="Task.CommandExecuted(object, Symelor.Garlenor.PumoriController.ResultCodes.CommandResult)" />
		/// </summary>
		protected override bool CommandExecuted(object executedCommand, CommandResult result)
		{
			if (result == CommandResult.Successful)
			{
				ReadFileCommand command = executedCommand as ReadFileCommand;
				if (command != null)
				{
					// Once the last read is done, a closing event reports 100 percent for the
					// final file.
					if (NumberOfRemainingCommands == 0)
					{
						FireFileTransferingEvent(100, RequestedFiles[NumberOfExecutedCommands - 1], RequestedFiles.Count, RequestedFiles.Count);
					}
					// Minus one because the counter already includes the command just finished.
					ProgrammerFileHeader programmerFile = RequestedFiles[NumberOfExecutedCommands - 1];
					// Kinds other than the three below add no UploadInfo but still count as
					// success.
					switch (programmerFile.FileKind)
					{
						case ProgrammerFileKind.ActuatorConfiguration:
							ActuatorFile confFile;
							SymelorFileHandler.TryDeserialize(command.FileData, out confFile);
							UploadedFiles.Add(new UploadInfo()
							{
								UploadedActuatorConfigurationFile = confFile,
								RequestedProgrammerFile = programmerFile
							});
							break;
						case ProgrammerFileKind.ActuatorTracebackConfiguration:
							ActuatorTraceback traceBackFile;
							SymelorFileHandler.TryDeserialize(command.FileData, out traceBackFile);
							UploadedFiles.Add(new UploadInfo()
							{
								UploadedTraceBackFile = traceBackFile,
								RequestedProgrammerFile = programmerFile
							});
							break;
						case ProgrammerFileKind.ActuatorFeedback:
							ActuatorFeedback feedbackFile;
							SymelorFileHandler.TryDeserialize(command.FileData, out feedbackFile);

							UploadedFiles.Add(new UploadInfo()
							{
								UploadedFeedbackFile = feedbackFile,
								RequestedProgrammerFile = programmerFile
							});
							break;
						default:
							break;
					}
					return true;
				}
				// A successful command that is not a ReadFileCommand is treated as a failure.
				return false;
			}

			return false;
		}
	}
}
