/*
 * Prepares a string write: source and index go to the base, and JobParamSet queues the signal
 * built here on Build.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Writes one string parameter to the device.
    /// </summary>
    public class JobParamSetString : JobParamSet
    {
        public JobParamSetString(SourceType source, StringParam index, string val)
            : base(source, (ushort)index)
        {
            this._DataType = SignalParam.DataTypes.String;
            // The string goes in as given, and the index cast matches the base call.
            this._SignalParamSet = new SignalParamSet((byte)source, (ushort)index, val);
        }
    }
}
