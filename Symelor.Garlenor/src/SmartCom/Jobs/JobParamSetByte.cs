/*
 * Prepares a byte write: the base keeps source and index, and the signal built here is what
 * JobParamSet queues on Build.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Writes one byte parameter to the device.
    /// </summary>
    public class JobParamSetByte : JobParamSet
    {
        public JobParamSetByte(SourceType source, ByteParam index, byte val)
            : base(source, (ushort)index)
        {
            this._DataType = SignalParam.DataTypes.Byte;
            // The index is cast as in the base call, so both copies of the index agree.
            this._SignalParamSet = new SignalParamSet((byte)source, (ushort)index, val);
        }
    }
}
