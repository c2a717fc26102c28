/*
 * Reads one binary parameter through the JobParamGet machinery and keeps the returned bytes in
 * ReadData, which is null until a reply has been handled.
 */
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    public class JobParamGetBinary : JobParamGet
    {
        byte[] _ReadData;
        public byte[] ReadData { get { return _ReadData; } }

        /// <summary>
        /// Defaults to index 0 of the general parameter pool.
        /// </summary>
        public JobParamGetBinary()
        {
            _DataType = SignalParam.DataTypes.BinaryData;
            _Index = 0;
            _Source = SourceType.GeneralParameterPool;
            _ReadData = null;
		}

        public JobParamGetBinary(SourceType source, JobParam.BinaryParam index)
        {
            _DataType = SignalParam.DataTypes.BinaryData;
            _Index = (ushort)index;
            _Source = source;
            _ReadData = null;
        }

        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            // The decoded bytes are stored before the base class processes the frame.
            _ReadData = HandleReceivedSignalParamGet(command, frame);
            base.HandleReceivedSignal(command, frame);
            return true;
        }
    }
}
