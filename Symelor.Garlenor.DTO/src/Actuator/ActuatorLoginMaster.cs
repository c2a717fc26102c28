using System;
using System.Text;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// L001.R001 Login Master
    /// </summary>
    [Serializable]
    [PD1364Compatible]   
    public class ActuatorLoginMaster: IStringBuilderAppendable
    {
        #region Public Properties

        /// <summary>
        /// Type of the Login Master - actually has no function.
        /// </summary>
        [PD1364Compatible]
        public MediaTypeV3 MediaType
        {
            get { return _MediaType; }
            set { _MediaType = value; }
        }
        private MediaTypeV3 _MediaType;

        /// <summary>
        /// 4, 7 or 10 Byte UID of the Login Master media.
        /// </summary>
        [PD1364Compatible]
        public UID Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }
        private UID _Uid;

        /// <summary>
        /// Transponder technology of the Login Master.
        /// </summary>
        /// <value>
        /// Null is not allowed.
        /// </value>
        [PD1364Compatible]
        public MediaTechnologyV3 MediaTechnology
        {
            get { return _MediaTechnology; }
            set { _MediaTechnology = value; }
        }
        private MediaTechnologyV3 _MediaTechnology;

        #endregion

        /// <summary>
        /// C'tor
        /// </summary>
        public ActuatorLoginMaster()
        {
        }

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="mediaType">type of the login master media.</param>
        /// <param name="uid">unique identifier of the media - MIFARE UID or the TUD serial number of the transponder</param>
        /// <param name="mediaTechnology">technology of the login master media.</param>
        public ActuatorLoginMaster(MediaTypeV3 mediaType, UID uid, MediaTechnologyV3 mediaTechnology)
        {
            // The properties are stored exactly as given; this constructor does no validation of
            // the UID length or the technology.
            this.MediaType = mediaType;
            this.Uid = uid;
            this.MediaTechnology = mediaTechnology;
        }

        /// <summary>
        /// Add info about this login master formatted to an existing StringBuilder.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, "{0}MediaType      : {1}", InfoBuilder.InfoTextIndent1, MediaType);
            // The UID may be unset, so "[None]" is printed instead of reading DisplayValue from a
            // null reference.
            string uid = (this.Uid == null) ? @"[None]" : this.Uid.DisplayValue;
            InfoBuilder.AddInfoLine(text, "{0}UID            : {1}", InfoBuilder.InfoTextIndent1, uid);
            // MediaTechnology must not be null, so it is printed without a guard.
            InfoBuilder.AddInfoLine(text, "{0}MediaTechnology: {1}", InfoBuilder.InfoTextIndent1, this.MediaTechnology);

            return text;
        }
    }
}
