/*
 * Fulfils the driver contract with no transport at all. Opening reports success, opening for a PD
 * update reports failure, and every write, close, configure and delivery call does nothing, so
 * this class never raises a driver event.
 */
using Symelor.Garlenor.SmartCom.Data;
namespace Symelor.Garlenor.SmartCom.Drivers
{
    class HighLevelDriverTCP :HighLevelDriver
    {
        internal HighLevelDriverTCP(int channel) : base(channel)
        {
        }

        internal override bool OpenPhysical(BaudRate remoteRate)
        {
            return true;
        }
        internal override void ClosePhysical(bool delayed)
        {
        }
        internal override void WriteString(string text)
        {
        }
        internal override void WriteFrame(HighLevelFrame frame)
        {
        }
        /// <summary>
        /// Does not call base.Configure, so ChannelOpenTimeout stays 0 unless it is set through the
        /// property.
        /// </summary>
        internal override void Configure(ConfigBase config)
        {
        }
        internal override void PutReceivedFrameToClient()
        {
        }
        internal override bool OpenPhysicalForPdUpdate(BaudRate remoteRate)
        {
            return false;
        }
        internal override void RemoteBaudRateChanged(BaudRate remoteRate)
        {
        }
    }
}
