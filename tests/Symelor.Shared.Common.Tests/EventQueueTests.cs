using System;
using System.Collections.Generic;
using System.Threading;
using Symelor.Shared.Common.Threading;
using Xunit;

namespace Symelor.Shared.Common.Tests
{
    public class EventQueueTests
    {
        /// <summary>
        /// Events are raised in enqueue order, one at a time, on the queue's own thread; a
        /// synchronous shutdown returns once all queued events are raised.
        /// </summary>
        [Fact]
        public void EventsAreRaisedInOrderOnOneWorkerThread()
        {
            var raised = new List<int>();
            var threads = new HashSet<int>();
            EventHandler<EventArgs<int>> handler = (sender, e) =>
            {
                threads.Add(Thread.CurrentThread.ManagedThreadId);
                raised.Add(e.Data);
            };

            var queue = new EventQueue("test");
            for (var i = 0; i < 200; i++)
            {
                queue.Enqueue(handler, this, new EventArgs<int>(i));
            }
            queue.ShutDown(true);

            Assert.Equal(200, raised.Count);
            for (var i = 0; i < 200; i++)
            {
                Assert.Equal(i, raised[i]);
            }
            Assert.Single(threads);
            Assert.DoesNotContain(Thread.CurrentThread.ManagedThreadId, threads);
        }
    }
}
