/*
 * Reads a configuration or traceback file out of a connected remote actuator and records its
 * header. Commands are added in stages. Connect and info are queued first, and the import plus a
 * second info command are appended once Programmer access is confirmed. CurrentInternalStep
 * advances by one per successful command to tell the stages apart. TaskExecuted builds a header
 * from the second ActuatorInfo and then either creates a key plan for it, updates an existing
 * header, or adds the new header to an existing plan.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands;
using Symelor.Shared.Communication;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.PumoriController.Tasks.RemoteActuator
{
	/// <summary>
	/// Connects to a remote actuator and retrieves ActuarInfo, FirmWareData and LogEntry.<br />
	/// Requires the following parameters:<br />
	/// <see cref="Services.Parameter.ParameterId">AccessLevel</see>
	/// </summary>
	public class RemoteImportTask : Task
	{
		/// <summary>
		/// The values follow the order in which commands finish; Step0Initial = 0 lets the
		/// pre-increment in CommandExecuted land on Step1Connect after the first command.
		/// </summary>
		private enum Step
		{
			Step0Initial = 0, Step1Connect, Step2GetActuatorInfo, Step3Import, Step4GetActuatorInfo, Step5Disconnect
		}

		public ActuatorInfo ActuatorInfo { get; private set; }

		public ProgrammerFileHeader FileHeader { get; private set; }

		private Step CurrentInternalStep { get; set; }

		private ProgrammerFileKind FileKindToImport { get; set; }

		public RemoteImportTask(ProgrammerFileKind fileKind)
		{
			FileKindToImport = fileKind;
			AddCommand(new ConnectActuatorCommand());
			AddCommand(new GetActuatorInfoCommand());
			CurrentInternalStep = Step.Step0Initial;
		}

		/// <summary>
		/// <see cref="Task.CommandExecuted(EventArguments.CommandExecutedEventArgs)" />
		/// </summary>
		protected override bool CommandExecuted(CommandExecutedEventArgs args)
		{
			if (args.Result != CommandResult.Successful)
				return false;

			// Failed commands return before this increment, so the counter only advances on
			// success and stays aligned with the queue.
			switch (++CurrentInternalStep)
			{
				case Step.Step2GetActuatorInfo:
					GetActuatorInfoCommand command = args.ExecutedCommand as GetActuatorInfoCommand;
					if (command != null && command.ActuatorInfo.AccessLevel == Symelor.Garlenor.DTO.Enumerations.ActuatorAccessLevel.Programmer)
					{
						// A flag test: any kind carrying the ActuatorConfiguration bit imports the
						// configuration, and every kind without that bit imports the traceback.
						if ((FileKindToImport & ProgrammerFileKind.ActuatorConfiguration) != 0)
							AddCommand(new ImportActuatorCommand());
						else
							AddCommand(new ImportTraceBackCommand());

						// This second info read supplies the ActuatorInfo that TaskExecuted uses
						// to build the header.
						AddCommand(new GetActuatorInfoCommand());
					}
					else
					{
						args.Result = CommandResult.RemoteActuatorNotLoggedIn;
						return false;
					}
					break;

				case Step.Step4GetActuatorInfo:
					command = args.ExecutedCommand as GetActuatorInfoCommand;
					if (command != null)
						ActuatorInfo = command.ActuatorInfo;
					break;

				case Step.Step1Connect:
					//No action necessary
					break;
				case Step.Step5Disconnect:
					//No action necessary
					break;
			}

			return true;
		}

		/// <summary>
		/// <see cref="Task.TaskExecuted(Symelor.Garlenor.PumoriController.ResultCodes.CommandResult)" />
		/// </summary>
		protected override void TaskExecuted(CommandResult result)
		{
			if (result == CommandResult.Successful)
			{
				FileType fileType = FileType.ActuatorConfiguration;

				string fileNameFormat = string.Empty;
				switch (FileKindToImport)
				{
					case ProgrammerFileKind.ActuatorConfiguration:
						fileType = FileType.ActuatorConfiguration;
						// The actuator id is written as four upper-case hex digits, for example id
						// 418 (0x1A2) gives 01A2.BMC.
						fileNameFormat = "{0:X4}.BMC";
						break;
					case ProgrammerFileKind.ActuatorTracebackConfiguration:
						fileType = FileType.TracebackConfiguration;
						fileNameFormat = "{0:X4}.BMT";
						break;
					case ProgrammerFileKind.ActuatorFeedback:
						fileType = FileType.Feedback;
						fileNameFormat = "{0:X4}.BMF";
						break;
				}

				// The header is built before any key plan is touched, so FileHeader is set on
				// every successful run.
				ProgrammerFileHeader tmpFileHeader = new ProgrammerFileHeader
				{
					FileId = ActuatorInfo.ActuatorId,
					KeyPlanName = ActuatorInfo.KeyPlanName,
					FileName = string.Format(fileNameFormat, ActuatorInfo.ActuatorId),
					DeviceId = ActuatorInfo.DeviceId,
					SerialNumber = ActuatorInfo.SerialNumber,
					Guid = ActuatorInfo.Guid,
					ConfigurationHash = ActuatorInfo.ConfigurationHash,
					BatteryLevel = ActuatorInfo.BatteryInfo.BatteryLevel,
					FileStatus = Symelor.Garlenor.DTO.Actuator.FileStatus.Stored,
					InfoData = ActuatorInfo.InfoData,
					Name = ActuatorInfo.Name,
					ProgrammingMasterUid = (UID)ActuatorInfo.ProgrammingMasterUid,
					FileType = fileType,
					FileKind = FileKindToImport,
					FirmwareVersion = ActuatorInfo.FirmwareVersion
				};

				FileHeader = tmpFileHeader;

				// Without a key plan list, the header is only returned through FileHeader and
				// nothing is stored.
				if (VirtualProgrammer.Instance.KeyPlansInternal == null)
					return;

				var keyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(ActuatorInfo.KeyPlanName);

				if (keyPlanInternal == null)
				{
					//We need to create a KeyPlanInternal for this programmer file...
					var tmpKeyPlan = new ProgrammerKeyPlanInternal(ActuatorInfo.KeyPlanName, ActuatorInfo.KeyPlanId, 0, true);
					// A plan not yet known locally is created from the actuator's key plan name
					// and id, marked Unknown and given empty header lists before the new header is
					// added to it.
					tmpKeyPlan.KeyPlan.Status = Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlanStatus.Unknown;
					tmpKeyPlan.ActuatorHeaderFilesInternal = new List<ProgrammerFileHeader>();
					tmpKeyPlan.TraceBackHeaderFilesInternal = new List<ProgrammerFileHeader>();

					tmpKeyPlan.AddOrUpdateProgrammerFileHeader(tmpFileHeader);
					VirtualProgrammer.Instance.KeyPlansInternal.Add(tmpKeyPlan);

					return;
				}

				if (keyPlanInternal.ActuatorHeaderFilesInternal == null)
					return;

				// The lookup goes by actuator id, with the flag separating configuration from
				// other file types. A match is updated in place and marked Exported; otherwise the
				// new header, marked Stored, is added.
				var programmerFileHeader = keyPlanInternal.GetProgrammerFileHeader(ActuatorInfo.ActuatorId, (fileType == FileType.ActuatorConfiguration));
				if (programmerFileHeader != null)
				{
					programmerFileHeader.FileStatus = Symelor.Garlenor.DTO.Actuator.FileStatus.Exported;
					programmerFileHeader.SerialNumber = ActuatorInfo.SerialNumber;
					programmerFileHeader.BatteryLevel = ActuatorInfo.BatteryInfo.BatteryLevel;

					// FileHeader then points at the key plan's stored instance instead of the
					// freshly built one.
					FileHeader = programmerFileHeader;
				}
				else
				{
					keyPlanInternal.AddOrUpdateProgrammerFileHeader(tmpFileHeader);
				}
			}
		}
	}
}
