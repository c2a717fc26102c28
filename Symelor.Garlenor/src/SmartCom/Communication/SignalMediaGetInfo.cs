using System;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Security;

namespace Symelor.Garlenor.SmartCom.Communication
{
    /// <summary>
    /// Handel the signalMeidaGetInfo signal.
    /// EventMediaFound signal reports the detection of the masterlogin 
    /// medium or a keypalan equivalent medium to the PC (including verify results)
    /// 
    /// Serial Number	Type	Documentation	Status
    /// 1.1         T2.0 Design 4.0  Finished
    /// -Date        2003/09/04
    /// -Reason      PD-Commandliste_V1_2flatten.pdf
    /// -Section     5.47
    /// 
    /// 1.0         General service  Verification
    /// -Date       2004/02/22
    /// -Reason     Static analysis of sourcecode
    /// -Section     
    /// 	
    /// 2.1          TUnit 2.2 Service  Finished 
    /// -Date        05/18/04
    /// -Reason      Enhancement: Symelor.Garlenor.FileHandler for new PD File DBase. 
    /// -Section     
    /// 	
    /// 2.2          TUnit 2.2 Service  Verification
    /// -Date        06/14/04
    /// -Reason      Static analysis of sourcecode
    /// -Section
    /// </summary>
    internal class SignalMediaGetInfo : SignalEventMediaFound
    {
        /// <summary>
        /// This constructor parses a received frame through the media-found base class, using the
        /// given crypto container.
        /// </summary>
        public SignalMediaGetInfo(ErZeQuattro cryptoContainer, byte[] frame)
            : base(cryptoContainer, frame)
        {
            return;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SignalMediaGetInfo()
        {
            _Command = CommandCode.CommandMediaGetInfo;
            _Status = CommandState.StatusExecute;
            _Len = 0;
        }
    }
}
