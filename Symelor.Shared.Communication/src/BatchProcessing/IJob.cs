/*
 * A batch process that queues tasks and exposes the current, pending and executed ones.
 */
using System.Collections.Generic;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public interface IJob : IBatchProcess
    {
        void AddTask(BatchProcess task);
        List<BatchProcess> ExecutedTasks { get; }
        BatchProcess CurrentTask { get; }
        Queue<BatchProcess> Tasks { get; }
        int TaskCounter { get; }
    }
}
