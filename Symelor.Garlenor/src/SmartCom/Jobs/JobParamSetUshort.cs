/*
 * Prepares a 16-bit write: source and index go to the base, and JobParamSet queues the signal
 * built here when Build runs.
 */
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Writes one unsigned 16-bit parameter to the device.
    /// </summary>
    public class JobParamSetUshort : JobParamSet
    {
        public JobParamSetUshort(SourceType source, UshortParam index, ushort val)
            : base(source, (ushort)index)
        {
            this._DataType = SignalParam.DataTypes.UnsignedInt16;
            // The value keeps its ushort type, and the index cast matches the base call.
            this._SignalParamSet = new SignalParamSet((byte)source, (ushort)index, val);
        }
    }
}
