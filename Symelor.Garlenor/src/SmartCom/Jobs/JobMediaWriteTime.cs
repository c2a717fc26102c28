/*
 * Writes a time to a medium as two sub-jobs run in order. First an OKS job writes the security
 * system protection code, taken from a hex string, together with the AVC and the carrier medium
 * UID. Then an inner job sends the set-clock request. Received frames are passed straight to the
 * sub-jobs. The outer job ends by passing on the abort reason of the OKS job when it fails, or of
 * the time job when it finishes.
 */
namespace Symelor.Garlenor.SmartCom.Jobs
{
    using Symelor.Garlenor.GarlenorSegment.SegmentData;
    using Symelor.Garlenor.GarlenorSegment.SegmentData.OksFctSegment;
    using Symelor.Garlenor.SmartCom.Communication;
    using Symelor.Garlenor.SmartCom.Control;
    using System;

    public class JobMediaWriteTime : Job
    {
        private string _Avc;
        private string _CarrierMediaUid;
        private string _ProtectionCode;
        private JobMediaWriteTimeInternal _TimeJob;

        public JobMediaWriteTime()
        {
            // Default protection code; Build parses it as hexadecimal.
            this._ProtectionCode = "00";
            this._TimeJob = new JobMediaWriteTimeInternal();
            // The default time is taken at construction, not when the job runs; set MediaDateTime
            // to change it.
            this._TimeJob.MediaDateTime = DateTime.Now;
            this._TimeJob.Finished += new FinishedEventDelegate(this._TimeJob_Finished);
        }

        internal override void Build(int instance)
        {
            base.Build(instance);
            uint result = 0;
            try
            {
                // Parsed as base 16, so "1A2B" becomes 0x1A2B, which is 6699. A string that fails
                // to parse aborts with ParameterError, and no sub-jobs are added.
                result = Convert.ToUInt32(this.ProtectionCode, 0x10);
            }
            catch
            {
                base._Log.WriteError("Invalid SPC set");
                base.Abort(JobAbortReason.ParameterError);
                return;
            }
            OksFctFrame frame = new OksFctFrame();
            frame.SetAvc(new LegicPrimeUid(this.Avc));
            byte[] data = new byte[3];
            int offset = 0;
            // Puts the parsed code into the 3-byte array starting at offset 0, for the SPC field
            // of the frame.
            SystemLib.ThreeBytesToArray(data, ref offset, result);
            frame.SetSecSysProtSpc(data);
            frame.SetRequiredMediumUid(new LegicPrimeUid(this.CarrierMediaUid));
            frame.SetJob(OksFctJob.OksFctSeg_WriteSecSysProt);
            JobOks job = new JobOks(frame);
            job.Finished += new FinishedEventDelegate(this.jobSetSpc_Finished);
            job.ProgressIndication += new ProgressEventDelegate(this.jobSetSpc_ProgressIndication);
            // The OKS sub-job is added before the time job; the time job is the second sub-job.
            base.AddSubJob(job);
            base.AddSubJob(this._TimeJob);
        }

        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            // Returns true regardless of how the sub-jobs handle the frame.
            base.HandleReceivedSignalInSubJobs(command, frame);
            return true;
        }

        public override string ToString()
        {
            return "JobMediaWriteTime";
        }

        private void jobSetSpc_Finished(int channel, Job job)
        {
            JobOks jobOks = job as JobOks;
            // Only a failed OKS job aborts the outer job, with the same reason. On success nothing
            // happens, and the time job carries on.
            if (jobOks.StateFunction != Job.JobAbortReason.NoAbort)
            {
                base.Abort(jobOks.StateFunction);
            }
        }

        private void jobSetSpc_ProgressIndication(int channel, int percent)
        {
            // Scales OKS progress into 0 to 80 percent of the whole; 100 maps to 80, and 55 maps
            // to 44 (the cast truncates 44.0).
            base.ShotProgressIndicationEvent((int)(percent * 0.8));
        }

        private void _TimeJob_Finished(int channel, Job job)
        {
            // Ends the outer job with whatever AbortReason the time job reports, so success or
            // failure of the clock write becomes the outer result.
            base.Abort(job.AbortReason);
        }

        public string Avc
        {
            get
            {
                return this._Avc;
            }
            set
            {
                this._Avc = value;
            }
        }

        public string CarrierMediaUid
        {
            get
            {
                return this._CarrierMediaUid;
            }
            set
            {
                this._CarrierMediaUid = value;
            }
        }

        public DateTime MediaDateTime
        {
            // Forwarded to the inner job, which reads the value when its Build creates the
            // set-clock signal.
            get
            {
                return this._TimeJob.MediaDateTime;
            }
            set
            {
                this._TimeJob.MediaDateTime = value;
            }
        }

        public string ProtectionCode
        {
            get
            {
                return this._ProtectionCode;
            }
            set
            {
                this._ProtectionCode = value;
            }
        }
    }
}
