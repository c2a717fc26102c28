/*
 * Checks whether the actuator reports administrator security. It opens the tunnel, reads the
 * security level through a tunneled info command and closes the tunnel, setting IsAuthorized from
 * the second command's reply.
 */
using Symelor.Garlenor.PumoriController.ActuatorAccess.Commands;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Tunneling.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.ActuatorAccess
{
    public class GetActuatorModeTask : Task
    {
        #region Properties

        public bool IsAuthorized
        { 
            get; 
            private set;
        }

        #endregion

        public GetActuatorModeTask()
        {
            AddCommand(new TunnelCommand(true));
            AddCommand(new PayloadCommand(new InfoCommand(ActuatorInfoType.SecurityLevel)));
            AddCommand(new TunnelCommand(false));
            
            TotalSteps = 1 + 1 + 3 + 1;
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            if (result != CommandResult.Successful)
            {
                // Any failed command returns false, and IsAuthorized is not changed by it.
                return false;
            }
            if (NumberOfExecutedCommands == 2) //TunnelingOpen, SecurityLevel
            {
                var payload = executedCommand as PayloadCommand;
                if (payload != null)
                {
                    var info = payload.ActuatorCommand as InfoCommand;
                    if (info != null)
                    {
                        // True only for Administrator; any other level sets it false.
                        IsAuthorized = (info.SecurityLevel == SecurityLevel.Administrator);
                    }
                }
            }
            return true;
        }
    }
}
