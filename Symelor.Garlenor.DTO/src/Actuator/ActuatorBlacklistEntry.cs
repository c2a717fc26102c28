using System;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// C#-Object for a blacklist entry of a Symelor SAM
    /// </summary>
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    public class ActuatorBlacklistEntry : IStringBuilderAppendable
    {
        /// <summary>
        /// Optional time when the blocked medium is allowed again.
        /// </summary>
        private TimeStamp? _Expires;

        /// <summary>
        /// Uid of the medium to block, e.g. FM or KM Uid, MetaGlobal Uid
        /// </summary>
        private UID _Uid;

        /// <summary>
        /// Uid type of the Uid
        /// </summary>
        private UidType _UidType;

        /// <summary>
        /// Accessor for the UidType
        /// </summary>
        [PD1460Compatible]
        public UidType UidType
        {
            get { return _UidType; }
            set { _UidType = value; }
        }

        /// <summary>
        /// Accessor for the Uid
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public UID Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }

        /// <summary>
        /// Accessor for the Expires
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public TimeStamp? Expires
        {
            get { return _Expires; }
            set { _Expires = value; }
        }


        /// <summary>
        /// Appends BlacklistEntry Value to a StringBuilder for Log file
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // get display value
            string displayValue = Uid != null ? Uid.DisplayValue : "[None]";


            // Calculate white spaces
            string strWhiteSpaces = string.Empty;
            // Right-aligns the display value in a 22-character column; values of 22 characters or
            // longer get no padding. Example: a 10-character Uid gets 12 spaces.
            int    nDiffLength    = 22 - displayValue.Length;

            for (int i = 0; i < nDiffLength; i++)
            {
                strWhiteSpaces += " ";
            }

            // here the values will build
            text.AppendFormat("{0}{1}{2} {3}", InfoBuilder.InfoTextIndent1, strWhiteSpaces, displayValue, UidType);

            // No expiry is printed as "Never" with the all-ones marker; the Expires argument is
            // not used by this format.
            if (!Expires.HasValue)
            {
                InfoBuilder.AddInfoLine(text, ", Expires: Never (0xFFFFFFFF)", Expires);
            }
            else
            {
                InfoBuilder.AddInfoLine(text, ", Expires: {0}", Expires);
            }

            return text;
        }
    }
}
