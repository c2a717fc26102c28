/*
 * Reads the PinEntryMode parameter, optionally followed by a CheckPinCommand, and turns that reply
 * into ProgrammerPinModeStatus. The base Task runs the queued commands in order and asks both
 * CommandExecuted overrides whether to go on. A permission-denied reply is treated as an answer
 * rather than a failure: it sets Locked, and the task continues.
 */
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.Security.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.Security
{
    public class CheckPinTask : Task
    {
        public PinProtectionStatus ProgrammerPinModeStatus { get; set; }

        public CheckPinTask(bool showPinEnterDialogOnProgrammer)
        {
            if (showPinEnterDialogOnProgrammer)
            {
                AddCommand(new GetParameterCommand(ParameterId.PinEntryMode));
                AddCommand(new CheckPinCommand());
                TotalSteps = 2;
            }
            else
            {
                AddCommand(new GetParameterCommand(ParameterId.PinEntryMode));
                TotalSteps = 1;
            }
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            var command = executedCommand as GetParameterCommand;
            
            if (command != null)
            {
                if (result == CommandResult.Successful)
                {
                    var returnValue = command.ParameterValue as string;
                    
                    // A four-character string marks pin mode, so "1234" gives
                    // PinProtectedUnlocked; null or any other length, such as "0", gives
                    // NotPinProtected.
                    if (returnValue != null && returnValue.Length == 4) // pin mode
                        ProgrammerPinModeStatus = PinProtectionStatus.PinProtectedUnlocked;
                    else // can only be 0
                        ProgrammerPinModeStatus = PinProtectionStatus.NotPinProtected;
                }
                else if (result == CommandResult.ParameterPermissionDenied)
                {
                    // get pin mode is not accessible without
                    // -> user level role read/write
                    ProgrammerPinModeStatus = PinProtectionStatus.PinProtectedLocked;
                    // Returning true skips the base check, which would return false for this
                    // result and abort the task.
                    return true;
                }
            }

            // CheckPinCommand and other failures go here, where only Successful lets the task
            // proceed.
            return base.CommandExecuted(executedCommand, result);
        }

        protected override bool CommandExecuted(Symelor.Garlenor.PumoriController.EventArguments.CommandExecutedEventArgs args)
        {
            // Runs second in OnCommandExecuted, so it must also pass permission-denied, or the
            // task would stop here.
            if (args.Result == CommandResult.ParameterPermissionDenied)
                return true;

            return base.CommandExecuted(args);
        }
    }
}
