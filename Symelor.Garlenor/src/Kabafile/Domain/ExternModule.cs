using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// External Extern Module (Reed contact interface) Module for Cylinder
    /// </summary>
    public class ExternModule
    {
        private ExternModuleAction _Action;
        private ExternModuleMode _Mode;
        private TimeSpan? _DelayTime;

        /// <summary>
        /// Action for the ExternalModule
        /// </summary>
        public enum ExternModuleAction
        {
            /// <summary>
            /// ModulePortOut is always high unless ModulePortIn is active
            /// </summary>
            AlwaysOpen = 0,
            /// <summary>
            /// ModulePortOut is always low and ModulePortIn is ignored
            /// </summary>
            AlwaysClosed = 1,
            /// <summary>
            /// ModulePortOut is high while ModulePortIn is active
            /// </summary>
            EveryMediaOpens = 2,
            /// <summary>
            /// ModulePortOut is high while ModulePortIn is active and the actuator is active
            /// </summary>
            MediaOpensOnlyWhenActive = 3
        }

        /// <summary>
        /// Mode for the ExternalModule
        /// </summary>
        public enum ExternModuleMode
        {
            /// <summary>
            /// ExternModule deactivated
            /// </summary>
            Off = 0,
            /// <summary>
            /// ExternModule activated when SwitchPressed permanently
            /// </summary>
            WhileSwitchPressed = 1,
            /// <summary>
            /// ExternModule activated on SwitchPressed and deactivated after Delay after Release
            /// </summary>
            AfterSwitchPressed = 2,
            /// <summary>
            /// ExternModule is activated inversely triggered on SwitchPressed
            /// </summary>
            Toggeling = 3,
            /// <summary>
            /// ExternModule deactivated (same as Off)
            /// </summary>
            Inactive = 4
        }

        /// <summary>
        /// Action Default with alwaysClosed setting
        /// </summary>
        public ExternModuleAction Action
        {
            get { return _Action; }
            set { _Action = value; }
        }

        /// <summary>
        /// Mode Default with inactive setting
        /// </summary>
        public ExternModuleMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        /// <summary>
        /// after the delay the ExternModule is automatically deactivated if defined. If no DelayTime set in Mode AfterSwitchPressed 1 Minute is used.
        /// </summary>
        public TimeSpan? DelayTime
        {
            get
            {
                return _DelayTime;
            }
            set
            {
                _DelayTime = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternModule" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="action">The action.</param>
        /// <param name="delay">The delay.</param>
        public ExternModule(ExternModuleMode mode, ExternModuleAction action, TimeSpan? delay)
        {
            // AfterSwitchPressed without a delay falls back to one minute. For other modes a null
            // delay is kept, and a delay is stored even where the mode does not use it.
            if (mode == ExternModuleMode.AfterSwitchPressed && !delay.HasValue)
            {
                _DelayTime = new TimeSpan(0, 1, 0);
            }
            else
            {
                _DelayTime = delay;
            }
            _Mode = mode;
            _Action = action;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternModule" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="action">The action.</param>
        public ExternModule(ExternModuleMode mode, ExternModuleAction action)
            : this(mode, action, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternModule"/> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public ExternModule(ExternModuleMode mode)
            : this(mode, ExternModuleAction.AlwaysClosed)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternModule"/> class.
        /// </summary>
        public ExternModule()
            : this(ExternModuleMode.Inactive)
        {
        }
    }
}
