/*
 * Composite job that reads the device date and time and the pool time zone through two sub-jobs,
 * exposes their results, and raises progress as each sub-job finishes.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    public class JobPdGetDateTimeAndTimeZone : JobPd
    {
        JobParamGetDateTime _JobGetTime;
        JobParamGetUshort _JobTimeZone;
        int _JobsNb;

        /// <summary>
        /// These properties read the sub-jobs created in Build, so they can only be used after
        /// Build has run.
        /// </summary>
        public System.DateTime ReadLocalDateTime { get { return _JobGetTime.ReadDateTime; } }
        public System.DateTime ReadUtcDateTime { get { return _JobGetTime.ReadUtcDateTime; } }
        public int PdTimezone { get { return _JobTimeZone.ReadUshort; } }

        public JobPdGetDateTimeAndTimeZone() : base()
        {
        }

        internal override void Build(int instance)
        {
            base.Build(instance);

            _JobGetTime = new JobParamGetDateTime();
            _JobGetTime.Finished += new FinishedEventDelegate(_JobGetTime_Finished);

            _JobTimeZone = new JobParamGetUshort(JobParam.SourceType.GeneralParameterPool,
                JobParam.UshortParam.PoolTimeZone);
            _JobTimeZone.Finished += new FinishedEventDelegate(_JobTimeZone_Finished);

            AddSubJob(_JobGetTime);
            AddSubJob(_JobTimeZone);

            // The sub-job count is the divisor for the progress steps; with two sub-jobs the
            // handlers report 100 / 2 = 50 and 200 / 2 = 100.
            _JobsNb = _SubJobsList.Count;
        }

        private void _JobGetTime_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent(100 / _JobsNb);
        }

        private void _JobTimeZone_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent(200 / _JobsNb);
        }

        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            // Replies are offered to the sub-jobs first; anything they do not take is logged and
            // still reported as consumed.
            if (HandleReceivedSignalInSubJobs(command, frame))
                return true; // Signal has been processed by sub job.

            _Log.WriteError("Unhandled signal received: " + command.ToString());
            return true;
        }
    }
}
