/*
 * USB configuration that runs at 125000 baud. GetDriver builds an HldUsb for the channel and
 * configures it. It then renames this object to USB, sets its type and clears any validation
 * configuration.
 */
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Drivers;
using System;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    ///  Configuration data object for the USB driver
    /// </summary>
    [Serializable()]
    public class ConfigUsb : ConfigBase
    {
        #region Constructors

        // I2606 
        public ConfigUsb()
        {
            //IKANO-1882
            DefaultBaudRate = 125000;
            _CommunicationBaudRate = 125000;
            _PrimaryUpdateBaudRate = 125000;
            // Unlike the serial configurations, a second, lower update rate is set.
            _SecondaryUpdateBaudRate = 38400;
        }

        #endregion
        #region Methods

        // I1488 
        internal override HighLevelDriver GetDriver(int communicationChannel)
        {
            HldUsb driver = new HldUsb(communicationChannel);
            driver.Configure(this);
            // Name and Type are assigned after Configure, so the driver sees the values that held
            // before this call.
            Name = "USB";
            Type = ConfigurationType.USB;
            ValidationConfiguration = null;
            return driver;
        }

        public override string ToString()
        {
            return "USB";
        }
        #endregion
    }
}
