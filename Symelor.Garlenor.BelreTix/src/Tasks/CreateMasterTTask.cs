/*
 * Builds a SAM segment for the given transponder and queues one AddSegmentTask to write it. The
 * task sets its result to true and finishes only when that sub-task reports AddSegmentState.Ok.
 * Any other outcome goes to the base MultiTask handling.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using System.Collections.Generic;

namespace Symelor.Garlenor.BelreTix.Tasks
{

    public class CreateMasterTTask : MultiTask<bool>
    {

        public Transponder Transponder { get; set; }
        public List<byte> Stamp { get; set; }

        public CreateMasterTTask(Transponder transponder) : this(transponder, new List<byte>(){ 0x06, 0xF0 }) // take fixed stamp 0x06 0xF0 by default.
        {
        }

        /// <summary>
        /// The stamp list is stored in Stamp and also assigned to the segment's StampData as the
        /// same reference, so later changes to that list show in both places.
        /// </summary>
        public CreateMasterTTask(Transponder transponder, List<byte> stamp)
        {
            this.Transponder = transponder;
            this.Stamp = stamp;

            SamSegment samSegment = new SamSegment();
            samSegment.IsOrganisationLevelEnabled = false;
            samSegment.FunctionLevel = 3;
            samSegment.StampData = stamp;
            // Both extended write permission start addresses get the same two bytes, so the
            // standard and MIM variants start at the same address.
            samSegment.ExtendedWritePermissionStartAddress = new byte[] { 0x00, 0x0D }; // 13 !
            samSegment.ExtendedWritePermissionStartAddressMIM = new byte[] { 0x00, 0x0D };
            samSegment.IsAutomaticShadowMemoryForExtendedWritePermissionEnabled = false;
            samSegment.ExtendedWritePermissionMode = ExtendedWritePermissionMode.On;

            AddTask(new AddSegmentTask(transponder, samSegment));
        }

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is AddSegmentTask)
            {
                if ((executedTask as AddSegmentTask).TaskResultValue == AddSegmentState.Ok)
                {
                    TaskResultValue = true;
                    return AnalyzeFeedback.TaskFinish;
                }
            }

            return base.AnalyzeTaskData(executedTask);
        }
    }
}
