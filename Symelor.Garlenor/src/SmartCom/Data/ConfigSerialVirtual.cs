/*
 * Serial configuration for a virtual COM port. It keeps ConfigSerial's naming and timeouts but
 * raises the communication, default and primary update rates to 125000 and shortens the block time
 * to 800 ms. It builds its serial driver with the flag set to true.
 */
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Summary description for ConfigSerialVirtual.
    /// </summary>
	public class ConfigSerialVirtual : ConfigSerial
	{
		public ConfigSerialVirtual(int comPort) : base(comPort)
		{
            //IKANO-1882
			_CommunicationBaudRate = 125000; 
            _BaudRate = 125000;
            _PrimaryUpdateBaudRate = 125000;
		}

        // I1488 
        internal override Symelor.Garlenor.SmartCom.Drivers.HighLevelDriver GetDriver(int communicationChannel)
        {
            HighLevelDriverSerialPort driver = new HighLevelDriverSerialPort(communicationChannel, true);
            driver.Configure(this);
            return driver;
        }

        // I1565 
        internal override int ConnectionBlockTime
        {
            get
            {
                return 800;
            }
        }

	}
}
