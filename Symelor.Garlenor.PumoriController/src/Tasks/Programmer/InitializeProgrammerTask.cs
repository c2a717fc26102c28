/*
 * Opens a session with the programmer by reading its code page and firmware version and, when
 * asked, locking its user interface. The code page number is mapped to a string encoding and,
 * together with the firmware version, stored on the shared ServiceManager instance, so these
 * values become process-wide state that other services read. Every result, successful or not, is
 * finally passed to the base task's CommandExecuted, which decides the return value.
 */
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Firmware.Commands;
using Symelor.Garlenor.PumoriController.Services.TextResources.Commands;
using Symelor.Garlenor.PumoriController.Services.UserInterface.Commands;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
	/// <summary>
	/// Provides a task that sets up an initial connection with the programmer to use the functionality of this assembly.
	/// </summary>
	internal class InitializeProgrammerTask : Task
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InitializeProgrammerTask"/> class.
		/// </summary>
		internal InitializeProgrammerTask(bool lockProgrammerUserInterface)
		{
			AddCommand(new GetCodePageCommand());
			AddCommand(new GetFirmwareVersionCommand());
			// The lock command, when added, runs third; its result is not stored and falls through
			// to the default case.
			if (lockProgrammerUserInterface)
			{
				AddCommand(new LockUserInterfaceCommand(true));
			}
		}


		/// <summary>
		/// Reaction to the result of the executed command.
		/// </summary>
		protected override bool CommandExecuted(object executedCommand, ResultCodes.CommandResult result)
		{
			if (result == ResultCodes.CommandResult.Successful)
			{
				// The count includes the command just finished, so case 1 is the code page query
				// and case 2 the firmware version query.
				switch (NumberOfExecutedCommands)
				{
					case 1:
						var getCodePageCommand = executedCommand as GetCodePageCommand;
						if (getCodePageCommand != null)
						{
							// Device code page numbers 1 to 11 and 13 to 16 each select one
							// encoding; 12 and any other value fall back to code page 1252, the
							// same result as 15.
							switch (getCodePageCommand.CodePageNumber)
							{
								case 1:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage437;
									break;
								case 2:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage737;
									break;
								case 3:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage775;
									break;
								case 4:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage850;
									break;
								case 5:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage852;
									break;
								case 6:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage857;
									break;
								case 7:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage860;
									break;
								case 8:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage861;
									break;
								case 9:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage862;
									break;
								case 10:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage863;
									break;
								case 11:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage865;
									break;
								case 13:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage1250;
									break;
								case 14:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage1251;
									break;
								case 15:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage1252;
									break;
								case 16:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage1257;
									break;
								default:
									ServiceManager.Instance.ActiveStringEncoding = StringEncoding.CodePage1252;
									break;
							}
						}
						break;
					case 2:
						var getFirmwareVersionCommand = executedCommand as GetFirmwareVersionCommand;
						if (getFirmwareVersionCommand != null)
						{
							// The full firmware version object is kept on ServiceManager, unlike
							// GetProgrammerInfoTask, which keeps only its original string.
							ServiceManager.Instance.FirmwareVersion = getFirmwareVersionCommand.FirmwareVersion;
						}
						break;
					default:
						break;
				}
			}
			// Success and failure both go through the base implementation, so the return value is
			// decided there rather than here.
			return base.CommandExecuted(executedCommand, result);
		}
	}
}
