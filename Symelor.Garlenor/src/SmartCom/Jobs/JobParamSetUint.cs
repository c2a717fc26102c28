/*
 * Writes an unsigned 32-bit parameter; the constructor casts the enum index to 16 bits and builds
 * the set signal that JobParamSet.Build queues.
 */
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    public class JobParamSetUint : JobParamSet
    {
        public JobParamSetUint()
        {
        }

	public JobParamSetUint( SourceType source, UintParam index, uint val ) : base( source, (ushort) index )
        {
            this._DataType = SignalParam.DataTypes.UnsignedLong;
            this._SignalParamSet = new SignalParamSet((byte)source, (ushort)index, val);
        }
    }
}
