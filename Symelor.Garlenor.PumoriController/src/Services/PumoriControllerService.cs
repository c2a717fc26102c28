/*
 * Routes received command frames to the commands waiting for them. ServiceManager, a lazily
 * created singleton, subscribes to CommunicationManager and maps each SAPI to a Service, and each
 * Service tracks the commands now executing on it. An intact frame goes only to the service whose
 * SAPI it carries, then to every executing command of that service, and each command filters by
 * opcode. A failed reception goes to every registered service and so to every executing command.
 */
using System;
using System.Collections.Generic;

using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Communication;

using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services
{
    internal abstract class Service
    {
        /// <summary>
        /// Command.Execute adds to this list and CommandExecuted removes from it; all access locks
        /// on the list.
        /// </summary>
        private List<Command> _ExecutingCommands;

        private List<Command> ExecutingCommands
        {
            get
            {
                return _ExecutingCommands;
            }
        }

        internal abstract byte Sapi
        { 
            get; 
        }

        protected Service()
        {
            _ExecutingCommands = new List<Command>();
        }

        internal void AddCommand(Command command)
        {
            lock (ExecutingCommands)
            {
                ExecutingCommands.Add(command);
            }
        }

        internal void RemoveCommand(Command command)
        {
            lock (ExecutingCommands)
            {
                ExecutingCommands.Remove(command);
            }
        }

        internal virtual void OnCommandFrameReceived(object sender, CommandFrameReceivedEventArgs args)
        {
            Command[] executingCommands;
            lock (ExecutingCommands)
            {
                // Dispatching from a copy lets a command remove itself inside its handler without
                // altering the list being enumerated. It also keeps the lock released while
                // command code runs.
                executingCommands = new Command[ExecutingCommands.Count];
                ExecutingCommands.CopyTo(executingCommands);
            }

            foreach (Command command in executingCommands)
            {
                command.OnCommandFrameReceived(sender, args);
            }
        }
    }

    [Serializable]
    public class ServiceManager
    {
        #region Properties

        private static ServiceManager _Instance;

        private Dictionary<byte, Service> _Services;
        private Dictionary<byte, Service> Services
        {
            get
            {
                return _Services;
            }
        }

        public static ServiceManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ServiceManager();
                }
                return _Instance;
            }
        }

        public StringEncoding ActiveStringEncoding
        {
            get;
            internal set;
        }

        public FirmwareVersion FirmwareVersion
        {
            get;
            internal set;
        }
        #endregion

        private readonly object _ServicesLockObject = new object();

        private ServiceManager()
        {
            _Services = new Dictionary<byte, Service>();
            CommunicationManager.Instance.CommandFrameReceived += new CommandFrameReceivedEventHandler(OnCommandFrameReceived);
        }

        private void OnCommandFrameReceived(object sender, CommandFrameReceivedEventArgs args)
        {
            if (args.Result == 0)
            {
                lock (_ServicesLockObject)
                {
                    // Frames for a SAPI that no created service has registered are dropped.
                    if (Services.ContainsKey(args.ReceivedFrame.Sapi))
                    {
                        Services[args.ReceivedFrame.Sapi].OnCommandFrameReceived(sender, args);
                    }
                }
            }
            else
            {
                lock (_ServicesLockObject)
                {
                    foreach (Service service in Services.Values)
                    {
                        service.OnCommandFrameReceived(sender, args);
                    }
                }
            }
        }

        internal void AddService(Service service, byte sapi)
        {
            lock (_ServicesLockObject)
            {
                // Dictionary.Add throws ArgumentException for a SAPI already present, so each
                // service must register exactly once, as the singleton getters do.
                Services.Add(sapi, service);
            }
        }
    }
}
