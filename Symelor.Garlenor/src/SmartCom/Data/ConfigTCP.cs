/*
 * Adds nothing to ConfigBase, so GetDriver returns null and Type stays Unknown.
 */
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    public class ConfigTCP : ConfigBase
    {
        /// <summary> 
        /// ConfigTCP constructor
        /// </summary>
        public ConfigTCP()
        { }
    }
}
