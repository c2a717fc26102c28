/*
 * Reads one launch data entry, selected by its index, with a single parameter read and decodes the
 * returned bytes into a LaunchDataAnswer. The constructor stores the index and queues the read.
 * The analysis step rejects any status or any state other than Ok or ObjectReadonly. Otherwise it
 * unpacks fixed byte offsets into the answer and finishes. This code sets TaskResultValue only on
 * that successful path.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task to Get LaunchDataIdentifier Object
    /// </summary>
    public class GetParameterLaunchDataTask : Task<LaunchDataAnswer>
    {
        #region Properties

        /// <summary>
        /// position of the LaunchDataIdentifier
        /// </summary>
        public int Index { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Create a new instance of GetParameterLaunchDataTask
        /// </summary>
        /// <param name="index">index</param>
        public GetParameterLaunchDataTask(int index)
        {
            // Index is kept so the decoded answer can report which position it came from.
            Index = index;

            AddCommand(new GetParameterCommand(Oid.LaunchData, index, 0x02));
        }

        #endregion

        /// <summary>
        /// Analyze Command Data
        /// </summary>
        /// <param name="executedCommand">executedCommand</param>
        /// <returns>Analyze Feedback</returns>
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is GetParameterCommand)
            {
                if ((executedCommand as GetParameterCommand).Status != null)
                {
                    return AnalyzeFeedback.Error;
                }

                Parameter result = (executedCommand as GetParameterCommand).Result;

                // ObjectReadonly is decoded the same way as Ok; any other state ends the task with
                // an error.
                if ((result.GetParameterState == GetParameterState.Ok) || (result.GetParameterState == GetParameterState.ObjectReadonly))
                {
                    TaskResultValue = new LaunchDataAnswer();

                    TaskResultValue.Position = Index;

                    TaskResultValue.IsLaunchDataValid = result.Data[0].ToBoolean();
                    TaskResultValue.TxpType = (TxpType)result.Data[1];
                    TaskResultValue.WriteExceptionLength = result.Data[2];
                    // Two-byte fields are big-endian, so bytes 0x01 0x2C at offsets 3 and 4 give
                    // 300.
                    TaskResultValue.DataWriteExceptionStart = result.Data.GetRange(3, 2).ToArray().ToUInt16BigEndian();
                    TaskResultValue.WriteExceptionStart = result.Data.GetRange(5, 2).ToArray().ToUInt16BigEndian();
                    TaskResultValue.UseWriteExceptionShadow = result.Data[7].ToBoolean();
                    TaskResultValue.WriteExceptionMode = (WriteExceptionMode)result.Data[8];
                    // Byte 9 holds the launch data length and the data starts at offset 10, so a
                    // length of 4 takes offsets 10 to 13.
                    TaskResultValue.LaunchData = result.Data.GetRange(10, result.Data[9]);
                    // Zone is read from the fixed offsets 22 and 23 regardless of the length in
                    // byte 9, so Data must hold at least 24 bytes.
                    TaskResultValue.Zone = (MasterTokenZone)result.Data.GetRange(22, 2).ToArray().ToUInt16BigEndian();

                    return AnalyzeFeedback.Finished;
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
