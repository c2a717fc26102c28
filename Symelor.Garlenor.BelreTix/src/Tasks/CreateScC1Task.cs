/*
 * Writes an IAM segment with organisation level enabled and function level 1 to a transponder and,
 * when a card configuration is given, follows it with an enciphered data segment holding that
 * configuration serialized and compressed. The constructor queues the IAM write. AnalyzeTaskData
 * runs after each subtask: the first successful write with a configuration queues the data segment
 * write, and the next successful write sets the result to true and returns Success. Without a
 * configuration, the IAM write alone completes the task.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class CreateScC1Task : MultiTask<bool>
    {
        #region attributes

        /// <summary>
        /// Set once the data segment write has been queued, so a second NoError result ends the
        /// task instead of queuing another data segment.
        /// </summary>
        private bool _DataSegmentCreated;
        /// <summary>
        /// True only when a non-null configuration was passed; with the two-argument constructor it
        /// stays false and no data segment is ever written.
        /// </summary>
        private bool _AddConfiguration;

        #endregion

        #region properties

        /// <summary>
        /// The transponder (sim) where the ScC1-segment should be written into.
        /// </summary>
        public Transponder Transponder { get; set; }

        /// <summary>
        /// The Legic card configuration.
        /// </summary>
        public LegicCardConfiguration LegicCardConfiguration { get; set; }

        /// <summary>
        /// The organisation stamp.
        /// </summary>
        public List<byte> Stamp { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateScC1Task"/> class.
        /// </summary>
        /// <param name="transponder">The transponder.</param>
        /// <param name="stamp">The organisation stamp.</param>
        public CreateScC1Task(Transponder transponder, List<byte> stamp)
            : this(transponder, null, stamp)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateScC1Task"/> class.
        /// </summary>
        /// <param name="transponder">The transponder.</param>
        /// <param name="configuration">The card configuration.</param>
        /// <param name="stamp">The organisation stamp.</param>
        public CreateScC1Task(Transponder transponder, LegicCardConfiguration configuration, List<byte> stamp)
        {
            Transponder = transponder;
            LegicCardConfiguration = configuration;
            Stamp = stamp;
            // Decided here because LegicCardConfiguration is a public settable property; later
            // changes to it do not alter whether a data segment is written.
            _AddConfiguration = configuration != null;

            var iamSegment = new IamSegment();

            iamSegment.IsOrganisationLevelEnabled = true;
            iamSegment.FunctionLevel = 1;
            iamSegment.StampData = stamp;

            AddTask(new AddSegmentTask(transponder, iamSegment));
        }

        #endregion

        #region methods

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            // Fallback state for executed tasks that are not AddSegmentTask; in that case the
            // method falls through to the base analysis.
            var status = Symelor.Garlenor.DTO.Enumerations.AddSegmentState.ErrorGeneral;

            var addSegmentTask = executedTask as AddSegmentTask;

            if (addSegmentTask != null)
            {
                status = addSegmentTask.TaskResultValue;

                if (status == AddSegmentState.NoError)
                {
                    // First success with a configuration is the IAM write, which queues the data
                    // segment; any later success, or any success without a configuration, takes
                    // the else branch.
                    if (!_DataSegmentCreated && _AddConfiguration)
                    {
                        // Create new data segment
                        DataSegment dataSegment = new DataSegment();
                        var configurationInBytes = SymelorFileHandler.Serialize(LegicCardConfiguration);
                        configurationInBytes = CardConfigurationLogic.Instance.GetCompressedConfiguration(configurationInBytes);
                        dataSegment.Data = new List<byte>(configurationInBytes);
                        // Evaluates to 1600, independent of the compressed configuration's actual
                        // byte count.
                        dataSegment.SegmentDataLength = 200 * 8;
                        dataSegment.SegmentEncryption = SegmentEncryption.Enciphered;
                        // Copies Stamp before appending, because the IAM segment's StampData is
                        // the same list instance as Stamp; appending directly would change both.
                        // For a stamp of two bytes, the data segment stamp is those two bytes
                        // followed by 0xF0.
                        dataSegment.StampData = new List<byte>(Stamp);
                        dataSegment.StampData.Add(0xF0);

                        // Set before the task is queued so this branch cannot run twice.
                        _DataSegmentCreated = true;

                        var addDataSegmentTask = new AddSegmentTask(Transponder, dataSegment, false);
                        AddTask(addDataSegmentTask);
                    }
                    else
                    {
                        TaskResultValue = true;
                        return AnalyzeFeedback.Success;
                    }
                }
            }

            // Reached when the write did not report NoError, when the executed task is not an
            // AddSegmentTask, and also right after queuing the data segment write.
            return base.AnalyzeTaskData(executedTask);
        }

        #endregion
    }
}
