using System;
using System.Threading;
using Symelor.Shared.Common.Timers;
using Xunit;

namespace Symelor.Shared.Common.Tests
{
    public class WatchdogTimerTests
    {
        /// <summary>
        /// As the batch process manager uses it: a watchdog that is stopped and started again for
        /// the next process still raises Elapsed once its timeout passes.
        /// </summary>
        [Fact]
        public void RestartedWatchdogElapsesAgain()
        {
            using (var elapsed = new AutoResetEvent(false))
            using (var watchdog = new WatchdogTimer(TimeSpan.FromMilliseconds(50)))
            {
                watchdog.Elapsed += (sender, e) => elapsed.Set();
                Assert.True(elapsed.WaitOne(TimeSpan.FromSeconds(5)));

                watchdog.Stop();
                watchdog.Start();
                watchdog.Reset();
                Assert.True(elapsed.WaitOne(TimeSpan.FromSeconds(5)));
            }
        }

        [Fact]
        public void HandlerAddedAfterStopFiresAfterStart()
        {
            using (var elapsed = new AutoResetEvent(false))
            using (var watchdog = new WatchdogTimer(TimeSpan.FromMilliseconds(50)))
            {
                watchdog.Stop();
                watchdog.Elapsed += (sender, e) => elapsed.Set();
                watchdog.Start();
                Assert.True(elapsed.WaitOne(TimeSpan.FromSeconds(2)));
            }
        }
    }
}
