/*
 * Writes a byte array to one binary parameter, building the SignalParamSet from source, index and
 * payload at construction.
 */
using Symelor.Garlenor.SmartCom.Communication;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    public class JobParamSetBinary : JobParamSet
    {
        public JobParamSetBinary(SourceType source, JobParam.BinaryParam index, byte[] val) : base(source, (ushort)index)
        {
            _DataType = SignalParam.DataTypes.BinaryData;
            _SignalParamSet = new SignalParamSet((byte)source, (ushort)index, val);
        }
    }
}
