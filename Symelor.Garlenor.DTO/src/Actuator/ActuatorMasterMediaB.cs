using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents a Master M001-M100 in the block L002.R001 Master Medias or the UID in V3.B009 of the 4Series locking device.
    /// </summary>
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    public class ActuatorMasterMediaB: IStringBuilderAppendable
    {
        #region Constants

        /// <summary>
        ///Maximum length of a UID coded media in the 4Series locking device.
        /// </summary>
        public const int MaxUidLength = 10;

        #endregion

        #region Public Properties

        /// <summary>
        /// Index to the master.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public byte Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        private byte _Index;

        /// <summary>
        /// The 4,7 or 10 byte UID.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public UID Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }
        private UID _Uid;

        #endregion

        #region C'tor

        /// <summary>
        /// Standard C'tor
        /// </summary>
        public ActuatorMasterMediaB()
        {
        }

        /// <summary>
        /// C'tor to set the UID only.
        /// </summary>
        /// <param name="uid">The unique identifier of the media.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ActuatorMasterMediaB(UID uid)
        {
            // The index stays 0, which is the first master slot, until it is set.
            this.Uid = uid;
        }

        /// <summary>
        /// C'tor to set a complete master.
        /// </summary>
        /// <param name="uid">The unique identifier of the media.</param>
        /// <param name="index">The index of the master (from 0 to 99).</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ActuatorMasterMediaB(UID uid, byte index)
        {
            this.Uid = uid;
            // The index is expected in the range 0 to 99 and is not range checked here.
            this.Index = index;
        }
        #endregion
        #region String conversion

        /// <summary>
        /// String conversion of the master media.
        /// </summary>
        /// <returns>The object converted to a string.</returns>
        public override string ToString()
        {
            // Uid must be set before this call, since DisplayValue is read without a null check.
            return string.Format("{0} (Index: {1})", Uid.DisplayValue, Index);
        }

        /// <summary>
        /// Add info about this configuration element formatted to an existing StringBuilder.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // D3 pads the index to three digits, so index 7 prints as "M=007".
            InfoBuilder.AddInfoLine(text, "{0}M={1:D3} UID: {2}", InfoBuilder.InfoTextIndent1, Index, Uid.DisplayValue);

            return text;
        }

        #endregion
    }
    
}
