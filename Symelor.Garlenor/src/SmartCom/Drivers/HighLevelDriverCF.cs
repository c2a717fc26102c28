/*
 * Stands in for a physical channel on a CF card without doing any I/O. OpenPhysical always
 * succeeds and OpenPhysicalForPdUpdate always fails. Writes, connects, disconnects and
 * configuration only add lines to a SystemLog tagged with the channel and ToString, and received
 * frames are never passed to the client.
 */
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Drivers
{
    internal class HighLevelDriverCF : HighLevelDriver
    {
        private SystemLog _Log;

        public HighLevelDriverCF(int channel) : base(channel)
        {
            _Log = new SystemLog(channel, ToString());
        }

        internal override void WriteString(string text)
        {
            _Log.Write("Write to CF: " + text);
        }

        internal override bool OpenPhysicalForPdUpdate(BaudRate remoteRate)
        {
            return false;
        }

        internal override bool OpenPhysical(BaudRate remoteRate)
        {
            _Log.Write("Connect to CF Card");
            return true;
        }

        internal override void ClosePhysical(bool delayed)
        {
            _Log.Write("Disconnect from CF Card");
        }

        internal override void WriteFrame(HighLevelFrame frame)
        {
            _Log.Write("Write Frame to CF Card?");
        }

        internal override void Configure(ConfigBase config)
        {
            // Base configuration runs first, and the log line that follows is the only CF-specific
            // step.
            base.Configure(config);

            _Log.Write("Configure CF Card");
        }

        internal override void PutReceivedFrameToClient()
        {
        }

        internal override void RemoteBaudRateChanged(BaudRate remoteRate)
        {
        }
    }
}
