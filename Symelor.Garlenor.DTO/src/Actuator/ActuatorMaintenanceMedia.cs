using System;
using System.Text;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Representation of component E001.R006 "Maintenance Media".
    /// </summary>
    public class ActuatorMaintenanceMedia: IStringBuilderAppendable
    {
        /// <summary>
        /// Unique identifier of the MIFARE Codes 4, 7 and 10 Byte length
        /// </summary>
        [PD1460Compatible]
        public UID Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }
        private UID _Uid;
        
        /// <summary>
        /// Type of the Uid (MIFARE 4, 7 and 10 Byte length)
        /// </summary>
        [PD1460Compatible]
        public UidType UidType
        {
            get { return _UidType; }
            set { _UidType = value; }
        }
        private UidType _UidType;
        
        /// <summary>
        /// Memory
        /// </summary>
        [PD1460Compatible]
        public bool IsCloseFunctionActivated
        {
            get { return _IsCloseFunctionActivated; }
            set { _IsCloseFunctionActivated = value; }
        }
        private bool _IsCloseFunctionActivated;

        /// <summary>
        /// C'tor
        /// set default setting to "true"
        /// </summary>
        public ActuatorMaintenanceMedia()
        {
            // By default the media both opens and closes.
            _IsCloseFunctionActivated = true;
        }


        /// <summary>
        /// Add info about this configuration element formatted to an existing StringBuilder.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // Uid must not be null, because DisplayValue is read without a guard.
            string uid = Uid.DisplayValue;
            string spaces = string.Empty;
            string uidType = UidType.ToString();

            // calculate number of spaces to add
            int blanksToAdd = 22 - uid.Length; // 22 is the length of the longest string (10 byte mifare plus space plus ())

            // A UID longer than 22 characters makes the count negative, so no padding is added.
            for (int i = 0; i < blanksToAdd; i++)
            {
                spaces += " ";
            }

            string isOpenClose = (IsCloseFunctionActivated) ? "Open and Close" : "Open only";


            InfoBuilder.AddInfoLine(text, "{0}{1}{2} {3} ({4})", InfoBuilder.InfoTextIndent1, spaces, uid, uidType, isOpenClose);
            return text;
        }
    }
}
