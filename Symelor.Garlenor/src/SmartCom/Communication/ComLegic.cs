using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    /// <summary>
    /// Summary description for Legic.
    /// </summary>
    internal class ComLegic
    {
        // log file for tracing
        private SystemLog _Log;

        // instance
        private static ComLegic[] _This;
        /// <summary>
        /// Index into _This and the instance number handed to SystemLog and ComDataLink; 0 or 1.
        /// </summary>
        private int _Instance;

        // reference to the link with smart-com
        private ComDataLink _DataLink;

        // raised when Legic data is received
        internal event LegicResponseReceivedDelegate LegicResponseReceived;

        /// <summary>
        /// Constructor, only used by GetInstance
        /// </summary>
        private ComLegic(int instance)
        {
            _Log = new SystemLog(instance, "ComLegic");
            _Instance = instance;
            _DataLink = ComDataLink.GetInstance(instance);
            // Subscribed once per instance at construction and never removed, so both instances
            // stay attached to their data links for the life of the process.
            _DataLink.DataLinkLegicDataReceived += new DataLinkLegicDataReceivedDelegate(ComLegic_DataLinkLegicDataReceived);
        }

        /// <summary>
        /// Get a reference to the instance with the given number
        /// </summary>
        internal static ComLegic GetInstance(int instance = 0)
        {
            // Both instances are created together on first call; this check has no lock, so the
            // first call from two threads at once could build two arrays.
            if (_This == null)
            {
                _This = new ComLegic[2];
                for (int i = 0; i < 2; i++)
                {
                    _This[i] = new ComLegic(i);
                }
            }

            // Only 0 and 1 are valid; any other number throws IndexOutOfRangeException.
            return _This[instance];
        } // GetInstance



        #region "Command handling" 

        internal void SendLegicCommand(byte[] command)
        {
            // The command bytes go out unchanged, wrapped in a LegicCommand frame; no Signal
            // header is added here.
            HighLevelFrame _Frame = new HighLevelFrame(HighLevelFrame.typeDescriptor.LegicCommand, command);

            _DataLink.SendFrame(_Frame);

        } // SendLegicCommand

        

        #endregion

        #region "Event handling" 

        /// <summary>
        /// Event handler for incoming data in the system
        /// </summary>
        private void ComLegic_DataLinkLegicDataReceived(byte[] data)
        {
            // Raising the event with no subscribers would throw, so incoming reader data is simply
            // dropped until someone subscribes.
            if(LegicResponseReceived != null)
                LegicResponseReceived(data);

        } // ComLegic_DataLinkLegicDataReceived

        
        #endregion

    } // class ComLegic
} // namespace Symelor.Garlenor.SmartCom.Communication
