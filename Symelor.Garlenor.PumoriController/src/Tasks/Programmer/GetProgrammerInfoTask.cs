/*
 * Collects basic device facts into a single ProgrammerInfo object by running four queries in
 * order: firmware checksum, firmware version, battery level and drive usage. CommandExecuted
 * matches each finished command by its position in that queue and copies its result into the
 * matching property.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using Symelor.Garlenor.PumoriController.Services.Firmware.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
	/// <summary>
	/// Provides a task to query the info of the programmer.
	/// </summary>
	public class GetProgrammerInfoTask : Task
	{
		/// <summary>
		/// Gets the programmer info.
		/// </summary>
		public ProgrammerInfo ProgrammerInfo { get; private set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="GetProgrammerInfoTask"/> class.
		/// </summary>
		public GetProgrammerInfoTask()
		{
			// Created up front so the properties can be filled one by one as results arrive and
			// callers never read a null object.
			ProgrammerInfo = new ProgrammerInfo();

			AddCommand(new GetChecksumCommand());
			AddCommand(new GetFirmwareVersionCommand());
			AddCommand(new GetBatteryLevelCommand());
			AddCommand(new DriveInfoCommand());

			TotalSteps = 4;
		}


		/// <summary>
		/// Reaction to the result of the executed command.
		/// </summary>
		protected override bool CommandExecuted(object executedCommand, ResultCodes.CommandResult result)
		{
			if (result == ResultCodes.CommandResult.Successful)
			{
				// Each case casts with "as" and checks for null, so a result of an unexpected
				// command type leaves that property untouched instead of throwing.
				switch (NumberOfExecutedCommands)
				{
					case 1:
						var getChecksumCommand = executedCommand as GetChecksumCommand;
						if (getChecksumCommand != null)
						{
							ProgrammerInfo.FirmwareChecksum = getChecksumCommand.Checksum;
						}
						break;
					case 2:
						var getFirmwareVersionCommand = executedCommand as GetFirmwareVersionCommand;
						if (getFirmwareVersionCommand != null)
						{
							// Only the version string as reported by the device is kept, not the
							// parsed version object.
							ProgrammerInfo.FirmwareVersion = getFirmwareVersionCommand.FirmwareVersion.OriginalVersionString;
						}
						break;
					case 3:
						var getBatteryLevelCommand = executedCommand as GetBatteryLevelCommand;
						if (getBatteryLevelCommand != null)
						{
							ProgrammerInfo.BatteryLevel = getBatteryLevelCommand.BatteryLevel;
						}
						break;
					case 4:
						var driveInfoCommand = executedCommand as DriveInfoCommand;
						if (driveInfoCommand != null)
						{
							// Drive sizes are converted to ulong for storage in ProgrammerInfo.
							ProgrammerInfo.TotalMemorySize = (ulong)driveInfoCommand.TotalSize;
							ProgrammerInfo.UsedMemorySize = (ulong)driveInfoCommand.UsedSize;
						}
						break;
					default:
						break;
				}

				return true;
			}

			// Reached for any non-successful result; nothing is stored for that step.
			return false;
		}
	}
}
