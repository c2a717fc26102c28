/*
 * Defines a command whose payload is the single identifier byte 20 and which allows 1000 ms for a
 * response.
 */
namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    class PingCommand : BaseActuatorCommand
    {
        public override int Timeout
        {
            get
            {
                return 1000;
            }
        }

        internal PingCommand()
            : base(20)
        {
        }
    }
}
