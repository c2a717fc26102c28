using Symelor.Garlenor.SmartCom.Drivers;
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Summary description for ConfigPCC.
    /// </summary>
    [Serializable()]
    public class ConfigPCC : ConfigBase
    {
        #region Flags

        private string _phoneNumber = string.Empty;
        private string _ModemName = string.Empty;

        #endregion

        #region Constructors

        public ConfigPCC()
        {
            _ChannelOpenTimeout = 200000;
            DefaultBaudRate = 38400;
            _CommunicationBaudRate = 38400; // I1305 
            _ConnectionTimeout = 20000;    // 20s Timeout 
        }

        #endregion

        #region Properties

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
            }
        }

        public string ModemName
        {
            get
            {
                return _ModemName;
            }
            set
            {
                _ModemName = value;
            }
        }

        /// <summary>
        /// hashtable for dynamic/method collection 
        /// </summary>
        private Hashtable _Hashtable;

        // I2605 
#if KSCORD
        [XmlIgnore]
#endif
        public Hashtable DynamicHashtable
        {
            get
            {
                return _Hashtable;
            }
            set
            {
                _Hashtable = value;
            }
        }

        // I2605 
#if KSCORD
        [XmlIgnore]
#endif
        public static string[] AvailableModemsOnCurrentMachine
        {
            get
            {
                return TapiConnection.TapiLineDevices;
            }
        }

        #endregion

        #region Methods

        // I1488 
        internal override HighLevelDriver GetDriver(int communicationChannel)
        {
            HighLevelDriverPhoneControl driver = new HighLevelDriverPhoneControl(communicationChannel);
            Name = "PPC";
            Type = ConfigurationType.PCC;
            driver.Configure(this);
            ValidationConfiguration = null;
            return driver;
        }
        #endregion
    }
}
