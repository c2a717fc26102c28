/*
 * Writes a date and time parameter, converting the value to UTC before it goes into the signal,
 * which matches the UTC value the get job stores.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    public class JobParamSetDateTime : JobParamSet
    {
        public JobParamSetDateTime(SourceType source, DateTimeParam index, DateTime val)
            : base(source, (ushort)index)
        {
            this._DataType = SignalParam.DataTypes.DateTime;
            this._SignalParamSet = new SignalParamSet((byte)source, (ushort)index, val.ToUniversalTime());
        }
    }
}
