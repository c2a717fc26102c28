using System;

using Symelor.Shared.Diagnostics;


using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Data;


namespace Symelor.Garlenor.SmartCom.Jobs
{
   public class JobRemoteExport : JobRemoteActuator
   {

       #region Members
       private Media _LoginMaster;
       private ActuatorName _LogicalName;
       private JobRemoteExportCore _CoreJob;
       private String _Keyplan;
       #endregion

       #region Properties 

       /// <summary>
       /// The login master.
       /// </summary>
       public Media LoginMaster
       {
           get { return _LoginMaster; }
           set { _LoginMaster = value; }
       }

       /// <summary>
       /// The actuator logical name, up to 20 char.
       /// </summary>
       public ActuatorName LogicalName
       {
           get { return _LogicalName; }
           set { _LogicalName = value; }
       }

       /// <summary>
       /// The keyplan name.
       /// </summary>
       public string Keyplan
       {
          get { return _Keyplan; }
          set { _Keyplan = value; }
       }
       #endregion

       /// <summary>
       /// The default constructor uses the default keyplan, the actuator name "none" and an empty
       /// Media.
       /// </summary>
       public JobRemoteExport() : this( PDKeyplanInfo.DefaultKeyplanName, new ActuatorName("none"), new Media())
       { }

       public JobRemoteExport( string keyplan, ActuatorName actuatorName, Media loginMaster) 
	    {
           Keyplan = keyplan;
           LogicalName = actuatorName;
           LoginMaster = loginMaster;
        }


       internal override void Build(int instance)
       {
           base.Build(instance);
           // Raises the link timeouts for the long remote operation. OnFinished restores the
           // defaults.
           ComDataLink.GetInstance(0).ChangeConnectionTimeouts(20,3);
           ShotProgressIndicationEvent(0);
           JobMediaWaitForMaster jobWaitForMaster = new JobMediaWaitForMaster(false);
           jobWaitForMaster.Master = _LoginMaster;
           jobWaitForMaster.MasterRequired += new InsertMediaDelegate(jobWaitForMaster_MasterRequired);
           jobWaitForMaster.Finished += new FinishedEventDelegate(jobWaitForMaster_Finished);
           AddSubJob(jobWaitForMaster);
       }
       /// <summary>
       /// Response for the actuator time shift event, after showing it to the user. 
       /// If IfSetTimeEnabled is enabled, the pd's time is set to the actuator time.
       /// Set is time true means automatic time shift.
       /// </summary>
       /// <param name="setTime">True to set the time, false to keep the time.</param>
       public override void ActuatorTimeShiftResponse(bool setTime, DateTime time)
       {
           // _CoreJob is only created after a master has been found. Calling this earlier throws a
           // NullReferenceException.
           _CoreJob.ActuatorTimeShiftResponse(setTime, time);
       }


       #region Signals
       internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
       {
           if (this.HandleReceivedSignalInSubJobs(command, frame)) return true;
           //else
           _Log.WriteError("Unhandled Signal: " + command.ToString());
           return true;
       }
       #endregion

     


       #region Methods
       public override string ToString()
       {
           return "JobRemoteExport";
       }

       #endregion


       #region Event Handlers
       private void jobWaitForMaster_MasterRequired(MediaInsertEventArgs args, object sender)
       {
           //called, either if we can't login with the login master (nothing inserted or wrong master), or login succeeded but wrong master inserted
           ShotMasterRequiredEvent(args);

       }

       private void jobWaitForMaster_Finished(int channel, Job job)
       {
           JobMediaWaitForMaster jobWaitForMaster = job as JobMediaWaitForMaster;
           if (jobWaitForMaster == null)
           {
               _Log.WriteError("Invalid job in jobWaitForMaster_Finished received: "+ job.GetType().ToString());
               return;
           }
           // A failed or cancelled master wait ends this job with the same reason.
           if (jobWaitForMaster.AbortReason != JobAbortReason.JobNotAborted)
           {
               Abort(jobWaitForMaster.AbortReason);
               return;
           }
           //else we have a matching master currently inserted on the pd, continue with the export
           _Log.Write("Master found, continue with export");
           ShotProgressIndicationEvent(0);
           // The core job is created only after the master check, so a user who never inserts the
           // right master never sends an export request.
           _CoreJob = new JobRemoteExportCore(Keyplan, LogicalName, LoginMaster);
           _CoreJob.ActuatorTimeShift += new ActuatorTimeShiftDelegate(jrec_ActuatorTimeShift);
           _CoreJob.ProgressIndication += new ProgressEventDelegate(jrec_ProgressIndication);
           _CoreJob.MasterRequired += new InsertMediaDelegate(jrec_MasterRequired);
          _CoreJob.Finished += new FinishedEventDelegate(_CoreJob_Finished);
           AddSubJob(_CoreJob);
           
       }

       private void jrec_ActuatorTimeShift(ActuatorTimeShiftEventArgs eventArgs, object sender)
       {
           ShotActuatorTimeShiftEvent(eventArgs.ActuatorTime);
       }

       private void jrec_ProgressIndication(int channel, int percent)
       {
           ShotProgressIndicationEvent(percent);
       }

       /// <summary>
       /// Master requests from the core job are ignored, since the master was already checked here.
       /// </summary>
       private void jrec_MasterRequired(MediaInsertEventArgs args, object sender)
       {

       }

       private void _CoreJob_Finished(int channel, Job job)
       {
           // This job finishes with the core job's reason, including JobNotAborted on success.
           Abort(job.AbortReason);
       }
       #endregion

       public override void OnFinished()
       {
           ComDataLink.GetInstance(0).ChangeConnectionTimeoutsToDefault();
       }

    }
}
