/*
 * Builds two composite tasks that each write one SAM segment to a transponder by queuing a single
 * AddSegmentTask. The two differ only in the segment's FunctionLevel, 2 for master B and 1 for
 * master A. All other segment settings are fixed here, and only the stamp can vary. Each task's
 * result becomes true once its AddSegmentTask reports Successfully, and any other outcome is
 * passed to the MultiTask base handling.
 */
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.DTO.Enumerations;
using System.Collections.Generic;
using Symelor.Garlenor.LegicAdvant2000.Tasks;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class CreateMasterBTask : MultiTask<bool>
    {
        public Transponder Transponder { get; set; }
        public List<byte> Stamp { get; set; }

        /// <summary>
        /// Delegates with a freshly created default stamp list on every call, so two tasks built
        /// this way never share one list instance.
        /// </summary>
        public CreateMasterBTask(Transponder transponder)
            : this(transponder, new List<byte> { 0x06, 0xF0 })
        {
        }

        /// <summary>
        /// The child AddSegmentTask is created here from the arguments, so setting Transponder or
        /// Stamp after construction does not change what gets written.
        /// </summary>
        public CreateMasterBTask(Transponder transponder, List<byte> stamp)
        {
            Transponder = transponder;
            Stamp = stamp;
            // FunctionLevel 2 is the only setting that sets this segment apart from the one
            // CreateMasterATask builds; extended write permission is switched off.
            var masterBSegment = new SamSegment
            {
                IsOrganisationLevelEnabled = false,
                FunctionLevel = 2,
                StampData = stamp,
                ExtendedWritePermissionStartAddress = new byte[] { 0x00, 0x0D },
                ExtendedWritePermissionStartAddressMIM = new byte[] { 0x00, 0x0D },
                IsAutomaticShadowMemoryForExtendedWritePermissionEnabled = false,
                ExtendedWritePermissionMode = ExtendedWritePermissionMode.NoExtendedWritePermission
            };
            AddTask(new AddSegmentTask(transponder, masterBSegment));
            
        }
        /// <summary>
        /// Only a successful AddSegmentTask sets the result and ends the task; a failed add, or any
        /// other task type, goes to the base handling.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is AddSegmentTask)
            {
                if ((executedTask as AddSegmentTask).TaskResultValue == AddSegmentState.Successfully)
                {
                    TaskResultValue = true;
                    return AnalyzeFeedback.Finished;
                }
            }
            return base.AnalyzeTaskData(executedTask);
        }
    }

    public class CreateMasterATask : MultiTask<bool>
    {
        public Transponder Transponder { get; set; }
        public List<byte> Stamp { get; set; }

        /// <summary>
        /// Same default as CreateMasterBTask: a new list with the bytes 0x06, 0xF0 for each task.
        /// </summary>
        public CreateMasterATask(Transponder transponder)
            : this(transponder, new List<byte> { 0x06, 0xF0 })
        {
        }

        public CreateMasterATask(Transponder transponder, List<byte> stamp)
        {
            Transponder = transponder;
            Stamp = stamp;
            // Identical to the master B segment except for FunctionLevel 1.
            var masterASegment = new SamSegment
            {
                IsOrganisationLevelEnabled = false,
                FunctionLevel = 1,
                StampData = stamp,
                ExtendedWritePermissionStartAddress = new byte[] { 0x00, 0x0D },
                ExtendedWritePermissionStartAddressMIM = new byte[] { 0x00, 0x0D },
                IsAutomaticShadowMemoryForExtendedWritePermissionEnabled = false,
                ExtendedWritePermissionMode = ExtendedWritePermissionMode.NoExtendedWritePermission
            };
            AddTask(new AddSegmentTask(transponder, masterASegment));
        }
        /// <summary>
        /// Same result rule as CreateMasterBTask: true and Finished only on
        /// AddSegmentState.Successfully.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is AddSegmentTask)
            {
                if ((executedTask as AddSegmentTask).TaskResultValue == AddSegmentState.Successfully)
                {
                    TaskResultValue = true;
                    return AnalyzeFeedback.Finished;
                }
            }
            return base.AnalyzeTaskData(executedTask);
        }
    }
}
