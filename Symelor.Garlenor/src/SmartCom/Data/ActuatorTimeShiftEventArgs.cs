/*
 * Carries one actuator clock reading to event handlers. The time is fixed by the internal
 * constructor and exposed read-only, so only code in this assembly can create an instance or set
 * its value.
 */
using System;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Provides the time of an actuator
    /// </summary>
    public class ActuatorTimeShiftEventArgs
    {
        #region Flags

        private DateTime _ActuatorTime;

        #endregion

        #region Properties

        /// <summary>
        /// The time of the actuator
        /// </summary>
        public DateTime ActuatorTime
        {
            get
            {
                return _ActuatorTime;
            }
        }

        #endregion

        #region Constructors and destructors
        /// <summary>
        /// Stores the given time as passed, with no conversion or range check.
        /// </summary>
        internal ActuatorTimeShiftEventArgs(DateTime acutatorTime)
        {
            _ActuatorTime = acutatorTime;
        }

        #endregion
    }
}
