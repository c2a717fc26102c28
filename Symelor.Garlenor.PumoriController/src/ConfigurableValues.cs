using Symelor.Shared.Common.ApplicationConfiguration;

namespace Symelor.Garlenor.PumoriController
{
    /// <summary>
    /// All values are in milliseconds. The key string, not the property name, is what the
    /// configuration must contain, so renaming a property leaves its key unchanged. No range check
    /// is made here, so zero or negative configured values are passed on as they are.
    /// </summary>
    public static class ConfigurableValues
    {
        #region PumoriCommandTimeoutFrame       
        /// <summary>
        /// Default value is 1000 ms.
        /// </summary>
        public static int PumoriCommandTimeoutFrame
        {
            get
            {
                // The helper is called on every access and nothing is stored here, so a changed
                // setting reaches only callers that read the property again.
                return ConfigurationManagerHelper.GetInt32Value("PumoriCommandTimeoutFrame", 1000);
            }
        }
        /// <summary>
        /// Default value is 60000 ms (1 minute).
        /// </summary>
        public static int PumoriGetActuatorListCommandTimeoutFrame
        {
            get
            {
                // Listing actuators has a frame sixty times the general one: 60000 ms against 1000
                // ms.
                return ConfigurationManagerHelper.GetInt32Value("PumoriGetActuatorListCommandTimeoutFrame", 60000);
            }
        }
        /// <summary>
        /// Default value is 60000 ms (1 minute).
        /// </summary>
        public static int PumoriGetNumberOfElementsCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriGetNumberOfElementsCommandTimeoutFrame", 60000);
            }
        }
        /// <summary>
        /// Default value is 60000 ms (1 minute).
        /// </summary>
        public static int PumoriDeleteFileCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriDeleteFileCommandTimeoutFrame", 60000);
            }
        }
        /// <summary>
        /// Default value is 200 ms.
        /// </summary>
        public static int PumoriStartFirmwareUpdateCommandTimeoutFrame
        {
            get
            {
                // This is the shortest frame in the class, a fifth of the general 1000 ms frame.
                // Raising the general value does not raise this one.
                return ConfigurationManagerHelper.GetInt32Value("PumoriStartFirmwareUpdateCommandTimeoutFrame", 200);
            }
        }
        /// <summary>
        /// Default value is 10000 ms (10 seconds).
        /// </summary>
        public static int PumoriConnectActuatorCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriConnectActuatorCommandTimeoutFrame", 10000);
            }
        }
        /// <summary>
        /// Default value is 2000 ms (2 seconds).
        /// </summary>
        public static int PumoriDisconnectActuatorCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriDisconnectActuatorCommandTimeoutFrame", 2000);
            }
        }
        /// <summary>
        /// Default value is 5000 ms (5 seconds).
        /// </summary>
        public static int PumoriExportActuatorCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriExportActuatorCommandTimeoutFrame", 5000);
            }
        }
        /// <summary>
        /// Default value is 5000 ms (5 seconds).
        /// </summary>
        public static int PumoriGetActuatorInfoCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriGetActuatorInfoCommandTimeoutFrame", 5000);
            }
        }
        /// <summary>
        /// Default value is 5000 ms (5 seconds).
        /// </summary>
        public static int PumoriImportActuatorCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriImportActuatorCommandTimeoutFrame", 5000);
            }
        }
        /// <summary>
        /// Default value is 5000 ms (5 seconds).
        /// </summary>
        public static int PumoriImportTraceBackTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriImportTraceBackTimeoutFrame", 5000);
            }
        }
        /// <summary>
        /// Default value is 3000 ms (3 seconds).
        /// </summary>
        public static int PumoriSetActuatorClockCommandTimeoutFrame
        {
            get
            {
                return ConfigurationManagerHelper.GetInt32Value("PumoriSetActuatorClockCommandTimeoutFrame", 3000);
            }
        }
        #endregion

        #region BoardComputer functions
        /// <summary>
        /// Default value is 500 ms
        /// </summary>
        public static int PumoriPayloadCommandTimeoutFrame
        {
            get
            {
                // A payload frame is half the general frame: 500 ms against 1000 ms.
                return ConfigurationManagerHelper.GetInt32Value("PumoriPayloadCommandTimeoutFrame", 500);
            }
        }
        #endregion

        #region AirLinkActivation functions
        /// <summary>
        /// Default value is 60000 ms (60 seconds)
        /// </summary>
        public static int PumoriAirLinkCommandsTimeoutFrame
        {
            get
            {
                // One key covers all air link commands, so every one of them shares this frame.
                return ConfigurationManagerHelper.GetInt32Value("PumoriAirLinkCommandsTimeoutFrame", 60000);
            }
        }
        #endregion
    }
}
