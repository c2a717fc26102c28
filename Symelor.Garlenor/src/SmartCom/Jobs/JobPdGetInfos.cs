/*
 * Reads a set of device values from the PD by combining eleven parameter-read sub-jobs, each
 * fetching one value from either the general parameter pool or the firmware source. Build creates
 * the sub-jobs, hooks a Finished handler to each and registers them with AddSubJob, and incoming
 * signals are then passed to those sub-jobs. Each Finished handler reports progress as its fixed
 * step number over the sub-job count. The public properties return the values held by these
 * sub-jobs, so they depend on Build having created them first.
 */
using System;

using Symelor.Shared.Drivers;
using Symelor.Shared.Diagnostics;


using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{

    /// <summary>
    /// Get the pd config, name, channel 1 and 2 channel name, the serial number and the time.
    /// </summary>
    public class JobPdGetInfos : JobPd
    {

        /// <summary>
        /// Each field is one sub-job, created in Build. The property that reads it has nothing to
        /// read before Build runs.
        /// </summary>
        private JobParamGetDateTime _JobGetTime;
        private JobParamGetUshort _JobTimeZone;
        private JobParamGetByte _JobActivationElostar;
        private JobParamGetByte _JobActivationElolegic;
        private JobParamGetByte _JobActivationEloMobile;
        private JobParamGetString _JobPdName;
        private JobParamGetString _JobSerialnumber;
        private JobParamGetUint _JobGetBacklightTimeout;
        private JobParamGetUint _JobGetPowerOffTimeout;
        private JobParamGetString _JobGetVersion;
        private JobParamGetUshort _JobGetChecksum;

        /// <summary>
        /// Holds the number of registered sub-jobs and is the divisor for every progress
        /// percentage. It is set at the end of Build, after all eleven sub-jobs are added, so it is
        /// 11 whenever a Finished handler runs.
        /// </summary>
        private int _JobsNb;



        #region Get jobs result methods

        /// <summary>
        /// Get the PD date.
        /// </summary>
        public DateTime PdDateTime
        {
            get { return _JobGetTime.ReadDateTime; }
        }

        /// <summary>
        /// Get the PD timezone.
        /// </summary>
        public int PdTimezone
        {
            // The ushort value is widened to int, so the result is always in the range 0 to 65535.
            get { return _JobTimeZone.ReadUshort; }
        }

        /// <summary>
        /// Get the PD activation normal.
        /// </summary>
        public bool PdActivationElostar
        {
            // Any nonzero byte counts as activated and only 0 counts as not activated. A stored
            // value of 2 still gives true.
            get { return _JobActivationElostar.ReadByte > 0 ? true : false; }
        }

        public bool PdActivationElolegic
        {
            get { return _JobActivationElolegic.ReadByte > 0 ? true : false; }
        }

        public bool PdActivationEloMobile
        {
            get { return _JobActivationEloMobile.ReadByte > 0 ? true : false; }
        }

        /// <summary>
        /// Get the PD name.
        /// </summary>
        public string PdName
        {
            get { return _JobPdName.ReadString; }
        }

        /// <summary>
        /// Get the PD serial number.
        /// </summary>
        public string PdSerialNumber
        {
            get { return _JobSerialnumber.ReadString; }
        }

        /// <summary>
        /// Get the PD Backlight timeout.
        /// </summary>
        public uint PdBacklightTimeout
        {
            get { return _JobGetBacklightTimeout.ReadUint; }
        }

        /// <summary>
        /// Get the PD automatic power off timeout
        /// </summary>
        public uint PdPowerOffTimeout
        {
            get { return _JobGetPowerOffTimeout.ReadUint; }
        }

        /// <summary>
        /// Get the PD fimware version.
        /// </summary>
        public String PdFirmwareVersion
        {
            get { return _JobGetVersion.ReadString; }
        }

        /// <summary>
        /// Get the PD firmware checksum.
        /// </summary>
        public UInt16 PdFirmwareChecksum
        {
            get { return _JobGetChecksum.ReadUshort; }
        }

        #endregion

        /// <summary>
        /// Nothing is set up here. All sub-jobs and handlers are created in Build, so the instance
        /// is not usable until Build is called.
        /// </summary>
        public JobPdGetInfos()
        {
        }


        internal override void Build(int instance)
        {
            // The base Build runs first, so the base job is set up before any sub-jobs are added
            // to it.
            base.Build(instance);

            // Each sub-job is created with its source and parameter key, and its Finished handler
            // is attached before the job is registered. This way no completion is missed.
            _JobGetTime = new JobParamGetDateTime();
            _JobGetTime.Finished += new FinishedEventDelegate(_JobGetTime_Finished);
            _JobTimeZone = new JobParamGetUshort(JobParam.SourceType.GeneralParameterPool, JobParam.UshortParam.PoolTimeZone);
            _JobTimeZone.Finished += new FinishedEventDelegate(_JobTimeZone_Finished);
            _JobActivationElolegic = new JobParamGetByte(JobParam.SourceType.GeneralParameterPool, JobParam.ByteParam.PoolElolegicActivated);
            _JobActivationElolegic.Finished += new FinishedEventDelegate(_JobActivationElolegic_Finished);
            _JobActivationEloMobile = new JobParamGetByte(JobParam.SourceType.GeneralParameterPool, JobParam.ByteParam.PoolElomobileActivated);
            _JobActivationEloMobile.Finished += new FinishedEventDelegate(_JobActivationEloMobile_Finished);
            _JobActivationElostar = new JobParamGetByte(JobParam.SourceType.GeneralParameterPool, JobParam.ByteParam.PoolElostarActivated);
            _JobActivationElostar.Finished += new FinishedEventDelegate(_JobActivationElostar_Finished);
            _JobPdName = new JobParamGetString(JobParam.SourceType.GeneralParameterPool, JobParam.StringParam.PoolPdName);
            _JobPdName.Finished += new FinishedEventDelegate(_JobPdName_Finished);
            _JobSerialnumber = new JobParamGetString(JobParam.SourceType.GeneralParameterPool, JobParam.StringParam.PoolPdSerial);
            _JobSerialnumber.Finished += new FinishedEventDelegate(_JobSerialnumber_Finished);
            _JobGetBacklightTimeout = new JobParamGetUint(JobParam.SourceType.GeneralParameterPool, JobParam.UintParam.PoolBacklightTimeNormal);
            _JobGetBacklightTimeout.Finished += new FinishedEventDelegate(_JobGetBacklightTimeout_Finished);
            _JobGetPowerOffTimeout = new JobParamGetUint(JobParam.SourceType.GeneralParameterPool, JobParam.UintParam.PoolAutoPdtBattery);
            _JobGetPowerOffTimeout.Finished += new FinishedEventDelegate(_JobGetPowerOffTimeout_Finished);
            // The version and checksum reads use the Firmware source, while the other reads use
            // the general parameter pool.
            _JobGetVersion = new JobParamGetString(JobParam.SourceType.Firmware, JobParam.StringParam.PoolPdName);
            _JobGetVersion.Finished += new FinishedEventDelegate(_JobGetVersion_Finished);
            _JobGetChecksum = new JobParamGetUshort(JobParam.SourceType.Firmware, JobParam.UshortParam.FirmwareChecksum);
            _JobGetChecksum.Finished += new FinishedEventDelegate(_JobGetChecksum_Finished);

            // The position of each sub-job in this list matches the step number used in its
            // Finished handler. Keep the two in step if you reorder or add reads.
            AddSubJob(_JobGetTime);
            AddSubJob(_JobTimeZone);
            AddSubJob(_JobActivationElolegic);
            AddSubJob(_JobActivationEloMobile);
            AddSubJob(_JobActivationElostar);
            AddSubJob(_JobPdName);
            AddSubJob(_JobSerialnumber);
            AddSubJob(_JobGetBacklightTimeout);
            AddSubJob(_JobGetPowerOffTimeout);
            AddSubJob(_JobGetVersion);
            AddSubJob(_JobGetChecksum);

            // Reads the count from the base class list after all AddSubJob calls, so it counts
            // only the sub-jobs added here plus any that base.Build already put in that list.
            _JobsNb = _SubJobsList.Count;
        }


        #region JobFinished

        /// <summary>
        /// Integer division truncates. For the first step, 1 * 100 / 11 gives 9. For the fifth, 500
        /// / 11 gives 45.
        /// </summary>
        void _JobGetTime_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((1 * 100) / _JobsNb);
        }

        void _JobTimeZone_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((2 * 100) / _JobsNb);
        }

        void _JobActivationElolegic_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((3 * 100) / _JobsNb);
        }

        void _JobActivationEloMobile_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((4 * 100) / _JobsNb);
        }

        void _JobActivationElostar_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((5 * 100) / _JobsNb);
        }

        void _JobPdName_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((6 * 100) / _JobsNb);
        }

        void _JobSerialnumber_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((7 * 100) / _JobsNb);
        }

        void _JobGetBacklightTimeout_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((8 * 100) / _JobsNb);
        }

        void _JobGetPowerOffTimeout_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((9 * 100) / _JobsNb);
        }

        void _JobGetVersion_Finished(int channel, Job job)
        {
            ShotProgressIndicationEvent((10 * 100) / _JobsNb);
        }

        void _JobGetChecksum_Finished(int channel, Job job)
        {
            // As the eleventh step, 11 * 100 / 11 gives exactly 100, the only handler that reports
            // a full percentage.
            ShotProgressIndicationEvent((11 * 100) / _JobsNb);
        }

        #endregion

        #region Signals
        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            // Each received frame is offered to the sub-jobs first. A sub-job that accepts it ends
            // the handling here.
            if (HandleReceivedSignalInSubJobs(command, frame)) return true;

            _Log.WriteError("Unhandled signal received: " + command.ToString());
            // Returns true even when no sub-job handled the command, so the unmatched signal
            // counts as consumed after it is logged.
            return true;
        }
        #endregion


    }

}
