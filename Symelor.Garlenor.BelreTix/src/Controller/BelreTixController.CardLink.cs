using System.Collections.Generic;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Garlenor.BelreTix.Tasks;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Controller
{
    public partial class BelreTixController
    {
        /// <summary>
        /// Reads the card link of type T like the other segment reads: it needs a loaded
        /// configuration with segments and returns null otherwise or when nothing was read.
        /// </summary>
        private T ReadCardLink<T>(Media media, List<byte> stamp, uint? offset) where T : CardLink
        {
            lock (CommunicationLock)
            {
                T result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                job  = BelreTixConnectionManager.Instance.CreateJob();
                    ReadCardLinkTask<T> task = new ReadCardLinkTask<T>(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                }
                return result;
            }
        }
    }
}
