/*
 * Holds a named macro as two strings and writes each one as its own info line into a StringBuilder
 * through InfoBuilder.
 */
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    [System.Serializable]
    public class ActuatorMacro : IStringBuilderAppendable
    {
        public string Name { get; set; }
        public string Data { get; set; }
        public ActuatorMacro() { }
        public ActuatorMacro(string name, string data)
        {
            Name = name;
            Data = data;
        }
        /// <summary>
        /// Returns the builder it was given, so calls can be chained; it is virtual, so a derived
        /// class may replace or extend the output.
        /// </summary>
        public virtual StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, "Name: {0}", Name);
            InfoBuilder.AddInfoLine(text, "Data: {0}", Data);
            return text;
        }
    }
}
