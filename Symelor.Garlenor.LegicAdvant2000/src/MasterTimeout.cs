/*
 * Pairs a total timeout with the time still remaining, both held as TimeSpan values.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class MasterTimeout
    {
        public TimeSpan Timeout { get; set; }

        public TimeSpan RemainingTime { get; set; }
    }
}
