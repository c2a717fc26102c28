using System.Linq;
using System.Text;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents one row of the table L003.R001 - Output Configuration inside the actuator file.
    /// </summary>
    public class ActuatorOutputConfiguration : IStringBuilderAppendable
    {
      /// <summary>
        /// The number of the output for this function. This may be any number from one to twelve.
        /// </summary>
        [PD1460Compatible]
        public int OutputNumber
        {
            // Valid outputs are 1 to 12; no check is done here.
            get { return _OutputNumber; }
            set { _OutputNumber = value; }
        }
        private int _OutputNumber;

        /// <summary>
        /// TimePro.
        /// </summary>
        [PD1460Compatible]
        public TimeProFunction TimeProFunction
        {
            get { return _TimeProFunction; }
            set { _TimeProFunction = value; }
        }
        private TimeProFunction _TimeProFunction;

        /// <summary>
        /// TimePro Activation
        /// </summary>
        [PD1460Compatible]
        public TimeProActivation TimeProActivation
        {
            get { return _TimeProActivation; }
            set { _TimeProActivation = value; }
        }
        private TimeProActivation _TimeProActivation;

        /// <summary>
        /// time profile index
        /// </summary>
        [PD1460Compatible]
        public byte TimeProTimeProfileIndex
        {
            get { return _TimeProTimeProfileIndex; }
            set { _TimeProTimeProfileIndex = value; }
        }
        private byte _TimeProTimeProfileIndex;

        /// <summary>
        /// holiday and special day index
        /// </summary>
        [PD1460Compatible]
        public byte HolidaySpecialDayBlockIndex
        {
            get { return _HolidaySpecialDayBlockIndex; }
            set { _HolidaySpecialDayBlockIndex = value; }
        }
        private byte _HolidaySpecialDayBlockIndex;

       
        /// <summary>
        /// Uses the same text as Append, including the indent, so any change should be made in both
        /// places.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}Output: {1}; TimePro: {2}; TimeProActivation {3}; TimeProTimeProfileIndex: {4};  HolidaySpecialDayBlockIndex: {5}",
               InfoBuilder.InfoTextIndent1, OutputNumber, this.TimeProFunction, this.TimeProActivation, this.TimeProTimeProfileIndex, HolidaySpecialDayBlockIndex);
        }

        /// <summary>
        /// Add info about this configuration element formatted to an existing StringBuilder.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, "{0}Output: {1}; TimePro: {2}; TimeProActivation {3}; TimeProTimeProfileIndex: {4};  HolidaySpecialDayBlockIndex: {5}",
                InfoBuilder.InfoTextIndent1, OutputNumber, this.TimeProFunction, this.TimeProActivation, this.TimeProTimeProfileIndex, HolidaySpecialDayBlockIndex);

            return text;
        }
    }
}
