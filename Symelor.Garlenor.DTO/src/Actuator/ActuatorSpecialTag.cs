using System;
using System.Text;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents one actuator special tag configuration container.
    /// Is used to aggregate certain dongle-based data set (one application value).
    /// </summary>
    /// <remarks>
    /// Used by <see cref="ActuatorSpecialTags"/>.
    /// </remarks>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorSpecialTag : IStringBuilderAppendable
    {
        private string _Name;
        /// <summary>
        /// Gets or sets the name of the special tag.
        /// </summary>
        /// <value>
        /// The name of the special tag.
        /// 15 alpha numeric characters max.
        /// </value>
        public string Name
        {
            get { return _Name; }
            set { _Name = value;}
        }

        /// <summary>
        /// Returns a string containing specific data.
        /// </summary>
        /// <returns>String containing specific info about Name on Special Tags Configuration.</returns>
        public virtual StringBuilder Append(StringBuilder text)
        {
            // Derived tags override this and can add their own lines after the name.
            InfoBuilder.AddInfoLine(text, "   Name                : {0}", Name);
            return text;
        }
    }
}
