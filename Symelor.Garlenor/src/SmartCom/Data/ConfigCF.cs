/*
 * Configuration for actuator data reached through a local path instead of a live link. It stores
 * the path and names itself after it. GetDriver builds a HighLevelDriverCF for the requested
 * channel and passes this object to the driver's Configure.
 */
using System;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Summary description for ConfigCF.
    /// </summary>
    [Serializable()]
    public class ConfigCF : ConfigBase
    {
        #region Flags

        #endregion

        #region Properties

        public string LocalPath
        {
            get
            {
                return _LocalPath;
            }
            set
            {
                _LocalPath = value;
            }
        }

        private string _LocalPath;

        #endregion

        #region Constructors

        public ConfigCF(string localPath)
        {
            _LocalPath = localPath;
            _Name = "CF Card @ " + _LocalPath;
            // The parameterless base constructor chain has already set AutoTimeSet to true, so it
            // is cleared after that chain runs.
            _AutoTimeSet = false;
        }

        #endregion

        #region Methods

        // I1488 
        internal override Symelor.Garlenor.SmartCom.Drivers.HighLevelDriver GetDriver(int communicationChannel)
        {
            // Cleared again before Configure, so a value set through the AutoTimeSet property
            // after construction does not reach the driver.
            _AutoTimeSet = false;
            HighLevelDriverCF driver = new HighLevelDriverCF(communicationChannel);
            driver.Configure(this);
            return driver;
        }

        public override string ToString()
        {
            if (Name == null)
            {
                return "ConfigCF";
            }
            return Name;
        }
        #endregion
    }
}
