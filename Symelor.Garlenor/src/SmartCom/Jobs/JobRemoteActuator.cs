using System;

using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Data;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Common abstract class for remote operations with an actuator.
    /// </summary>
    public abstract class JobRemoteActuator : Job
    {
        #region Delegates

        #region ActuatorTimeShift
        /// <summary>
        /// Even is shot when the connected actuator has a different time than the PD. Normally this happens once at startup of the convert 
        /// and the after the login. IfSetTimeEnabled is true, the PD changes automatically its time to the actuator time. If false,
        /// the Login job stops with the abort reason ActuatorTimeDifferencePrompt
        /// </summary>
        public event ActuatorTimeShiftDelegate ActuatorTimeShift;
        #endregion

        #region MasterRequired
        /// <summary>
        /// Shouted if a login job requires a master which do not belongs to the activation or is not in the prevoius state 'in'.
        /// The application must ask the user to insert this master and to confirm.
        /// </summary>
        public event InsertMediaDelegate MasterRequired;
        #endregion

        #endregion

        public JobRemoteActuator()
        {
        }

        #region Methods

        /// <summary>
        /// Shout the ActuatorTimeShift event if a handler is subscribed.
        /// </summary>
        /// <param name="actuatorTime">Date time from actuator reader in local time.</param>
        protected void ShotActuatorTimeShiftEvent(DateTime actuatorTime)
        {
            // Raising an event with no subscriber is skipped. Build guarantees subscribers for any
            // job that runs.
            if (ActuatorTimeShift != null)
            {
                ActuatorTimeShift(new ActuatorTimeShiftEventArgs(actuatorTime), this);
            }
        }
        /// <summary>
        /// Shout the MasterRequired event if a handler is subscribed.
        /// </summary>
        /// <param name="args"></param>
        protected void ShotMasterRequiredEvent(MediaInsertEventArgs args)
        {
            if (MasterRequired != null)
            {
                MasterRequired(args, this);
            }
        }

        /// <summary>
        /// Response for the actuator time shift event, after showing it to the user. 
        /// If IfSetTimeEnabled is enabled, the pd's time is set to the actuator time.
        /// Set is time true means automatic time shift.
        /// </summary>
        /// <param name="setTime">True to set the time, false to keep the time.</param>
        public virtual void ActuatorTimeShiftResponse(bool setTime)
        {
            // Uses the current local PC time as the time to set.
            ActuatorTimeShiftResponse(setTime, DateTime.Now);
        }

        /// <summary>
        /// Response for the actuator time shift event, after showing it to the user. 
        /// Use this method to set the actuator with a different time than the local pc time
        /// </summary>
        /// <param name="setTime">True to set the time, false to keep the time.</param>
        /// <param name="time">Use this time to set the actuator.</param>
        public virtual void ActuatorTimeShiftResponse(bool setTime, DateTime time)
        {
            // The base class only logs. Subclasses that run a core job forward the answer to it.
            _Log.Write("ActuatorTimeShiftResponse in Base class called");
        }

        #endregion

      
        internal override void Build(int instance)
        {
            base.Build(instance);
            //Check needed events
            if (MasterRequired == null)
            {
                _Log.WriteError("MasterRequired event not subscribed, never ending job stopped.");
                Abort(JobAbortReason.ParameterError);
                return;
            }
            if (ActuatorTimeShift == null)
            {
                _Log.WriteError("ActuatorTimeShift event not subscribed, never ending job stopped.");
                Abort(JobAbortReason.ParameterError);
                return;

            }
        }

    }
}
