/*
 * Stores a user key at an indexed parameter slot, with its key option byte in front. The
 * constructor copies the key bytes into a new list, inserts the key option at position 0 and
 * queues one indexed SetParameterCommand; a 16-byte key, for example, gives a 17-byte payload.
 * AnalyzeCommandData fails only on a non-null Status and otherwise returns whatever
 * SetParameterState is reported.
 */
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class SetParameterUserKeyTask : Task<SetParameterState>
    {
        #region Properties

        public int Index { get; private set; }

        #endregion // Properties

        #region Constructors

        public SetParameterUserKeyTask(int index, KeyOption keyOption, IEnumerable<byte> userKey)
        {
            // Preset
            Index = index;

            // Copying into a new list leaves the caller's key sequence unchanged by the insert
            // below.
            List<byte> userKeyAndKeyOption = new List<byte>(userKey);
            userKeyAndKeyOption.Insert(0, (byte)keyOption);

            // The index is cast to byte, keeping only its low 8 bits, so 256 is sent as 0.
            AddCommand(new SetParameterCommand(Oid.User, (byte)index, StorageMode.Indexed, userKeyAndKeyOption.ToArray()));
        }

        #endregion // Constructors

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SetParameterCommand)
            {
                SetParameterCommand setParameterCommand = executedCommand as SetParameterCommand;

                if (setParameterCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                TaskResultValue = setParameterCommand.Result;

                return AnalyzeFeedback.StopWithResult;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
