using System;
using System.Text;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Specifies a DoorGroup which the person wants access to
    /// </summary> 
    [PD1364Compatible]
    [PD1460Compatible]
    [Serializable]
    public class ActuatorDoorGroup : IStringBuilderAppendable
    {
        /// <summary>
        /// Index is printed with at least three digits, for example 7 as "007".
        /// </summary>
        private UInt16 _Index;
        /// <summary>
        /// Time profile index is one byte, so it ranges from 0 to 255.
        /// </summary>
        private Byte _TimeProfileIndex;

        /// <summary>
        /// Index of the door group profile or of a door place, depending on QueryLevel
        /// </summary>  
        [PD1364Compatible]
        [PD1460Compatible]
        public UInt16 Index
        {
            get => _Index;
            set => _Index = value;
        }

        /// <summary>
        /// Time profile index
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public Byte TimeProfileIndex
        {
            get => _TimeProfileIndex;
            set => _TimeProfileIndex = value;
        }

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public ActuatorDoorGroup() {}

        /// <summary>
        /// Constructor with all Data
        /// </summary> 
        public ActuatorDoorGroup(UInt16 index, Byte timeProfileIndex)
        {
            // Both values are stored without checks against the door group limit or the time
            // profile count.
            this.Index = index;
            this.TimeProfileIndex = timeProfileIndex;
        }

        /// <summary>
        /// Prints some AFD info of DUT
        /// </summary>
        /// <returns></returns>
        public StringBuilder Append(StringBuilder text)
        {
            // Each door group takes one indented line, so the text grows linearly with the number
            // of linked groups.
            InfoBuilder.AddInfoLine(text, "{0}Index: {1:D3}, TimeProfileIndex: {2}", InfoBuilder.InfoTextIndent1,this.Index, this.TimeProfileIndex);
            return text;
        }
    }
}
