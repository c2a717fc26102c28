/*
 * Result of a read: its state and the bytes read, the list being null until assigned.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class ReadAnswer
    {
        public ReadState ReadState { get; set; }

        public List<byte> Data { get; set; }
    }
}
