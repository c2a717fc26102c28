using System;
using System.ComponentModel;
using System.Reflection;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Media = some data inside an binary blob
    /// </summary>
    [Serializable]
    public class Media : IComparable
    {
        private string _Designation;
        
        private MediaTypes _MediaType;

        private Uid _UID;

        private MediaTechnology _Technology;

        /// <summary>
        /// Designation
        /// </summary>
        [Category("General")]
        public string Designation
        {
            get { return _Designation; }
            set { _Designation = value; }
        }

        /// <summary>
        /// MediaType
        /// </summary>
        [Category("General")]
        public MediaTypes MediaType
        {
            get { return _MediaType; }
            set { _MediaType = value; }
        }

        /// <summary>
        /// UID
        /// </summary>
        [Category("General")]
        public Uid UID
        {
            get { return _UID; }
            set { _UID = value; }
        }

        /// <summary>
        /// UID as string
        /// </summary>
        [Category("General")]
        public string UidString
        {
            get
            {
                switch (_Technology)
                {
                    case MediaTechnology.Elostar:
                        // Elostar UIDs are shown as six hex digits, Prime UIDs as eight.
                        return _UID.ElostarValue.ToString("X6");
                    case MediaTechnology.LegicPrime:
                        return _UID.PrimeValue.ToString("X8");
                    case MediaTechnology.Unkown:
                    case MediaTechnology.Iso15693:
                    case MediaTechnology.Iso14443A:
                        return _UID.StringValue;
                    default:
                        // Dallas and any undefined technology fall back to Uid.ToString().
                        return _UID.ToString();
                }
            }
        }

        /// <summary>
        /// Technology of the media. This value depends on the file intent.
        /// </summary>
        /// <value>The technology.</value>
        [Category("General")]
        public MediaTechnology Technology
        {
            get { return _Technology; }
            set { _Technology = value; }
        }

        /// <summary>
        /// Gets the media as login master entry of a file.
        /// </summary>
        /// <value>The login master file array.</value>
        internal byte[] LoginMasterFileArray
        {
            get
            {
                int index;
                // Six-byte layout: media type, four UID bytes, technology. For technologies other
                // than Prime or Elostar, the array is left all zero.
                var tmp = new byte[6];
                if (_Technology == MediaTechnology.LegicPrime || _Technology == MediaTechnology.Elostar)
                {
                    // The UID is written starting at offset 1, after the type byte, and SystemLib
                    // advances index past it.
                    index = 1;
                    tmp[0] = (byte)_MediaType;
                    SystemLib.UIntToArray(tmp, ref index, _UID.PrimeValue);
                    tmp[5] = (byte)_Technology;
                }
                return tmp;
            }
        }

        /// <summary>
        /// Default ctor
        /// </summary>
        public Media()
            : this(MediaTypes.None, new Uid(0u), 0)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="type">type of the media</param>
        /// <param name="uid">uid of the media</param>
        public Media(MediaTypes type, Uid uid)
            : this(type, uid, 0)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="type">type of the media</param>
        /// <param name="uid">uid of the media</param>
        public Media(MediaTypes type, string uid)
            : this(type, new Uid(uid), 0)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="type">type of the media</param>
        /// <param name="uid">uid of the media</param>
        /// <param name="tech">tech of the media</param>
        public Media(MediaTypes type, Uid uid, MediaTechnology tech)
            : this(type, uid, tech, "")
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="type">type of the media</param>
        /// <param name="uid">uid of the media</param>
        /// <param name="tech">The tech of the media.</param>
        /// <param name="designation">The designation.</param>
        public Media(MediaTypes type, Uid uid, MediaTechnology tech, string designation)
        {
            _MediaType = type;
            _UID = uid;
            _Technology = tech;
            _Designation = designation;
        }

        /// <summary>
        /// Constructor. Determines the media type using the login master type
        /// </summary>
        /// <param name="loginMasterType">type of the master</param>
        /// <param name="uid">uid of the media</param>
        /// <param name="fileType">required for determination of Techno.</param>
        public Media(Garlenor.DTO.Actuator.ProgrammingMasterType loginMasterType, Uid uid, Definitions.enumFILETYPE fileType)
        {
            // Any master type other than MasterA is treated as MasterB.
            _MediaType = (loginMasterType == Garlenor.DTO.Actuator.ProgrammingMasterType.MasterA) ? MediaTypes.MasterA : MediaTypes.MasterB;
            _UID = uid;
            _Technology = GetMediaTechnology(fileType);
        }

        /// <summary>
        /// Get the used Media Technology based on the filetype
        /// </summary>
        /// <param name="fileType">The file type.</param>
        /// <returns>media Technology</returns>
        public static MediaTechnology GetMediaTechnology(Definitions.enumFILETYPE fileType)
        {
            switch (fileType)
            {
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_INFO:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG:
                    return MediaTechnology.LegicPrime;
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_SUMMARY:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_INFO:
                case Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_PARTIAL:
                    return MediaTechnology.Elostar;
            }
            // File types not listed, including non-actuator types, map to Unkown.
            return MediaTechnology.Unkown;
        }

        /// <summary>
        /// to short string
        /// </summary>
        /// <returns>Short string representation</returns>
        public string ToShortString()
        {
            string s = "";

            switch (_MediaType)
            {
                case MediaTypes.Extern:
                    s += "Ext ";
                    break;
                case MediaTypes.MasterA:
                    // Most of these prefixes are padded to five characters so the UID column lines
                    // up.
                    s += "M-A  ";
                    break;
                case MediaTypes.MasterB:
                    s += "M-B  ";
                    break;
                case MediaTypes.None:
                    s += "None ";
                    break;
                case MediaTypes.User:
                    s += "User ";
                    break;
                case MediaTypes.UserWhithoutSymelorCode:
                    s += "UWKC ";
                    break;

                default:
                    s += "???  ";
                    break;
            }

            string uid = "";

            if (_Technology == MediaTechnology.Elostar)
            {
                uid = _UID.ElostarString;
            }
            else if (_Technology == MediaTechnology.LegicPrime)
            {
                uid = _UID.PrimeString;
            }
            else
            {
                uid = _UID.ToString();
            }

            s += uid;

            // The designation is appended only when it differs from the printed UID, to avoid
            // showing the same text twice.
            if (_Designation != null && !_Designation.Equals(uid))
            {
                s += " " + _Designation;
            }

            return s;
        }

        /// <summary>
        ///  Return the current instance as string.
        /// </summary>      
        /// <returns>
        ///  Current instance string representation.
        /// </returns>
        public override string ToString()
        {
            string s = _Technology.ToString() + " " + _MediaType.ToString() + " ";

            string uid = "";

            if (_Technology == MediaTechnology.Elostar)
            {
                uid = _UID.ElostarString;
            }
            else if (_Technology == MediaTechnology.LegicPrime)
            {
                uid = _UID.PrimeString;
            }
            else
            {
                uid = _UID.ToString();
            }

            s += uid;

            if (_Designation != null && !_Designation.Equals(uid))
            {
                s += " " + _Designation;
            }

            return s;
        }

        /// <summary>
        /// returns whether this media is a master
        /// </summary>
        /// <returns>is master</returns>
        public bool IsMaster()
        {
            // Only Prime or Elostar media of type MasterA or MasterB with a non-zero Prime UID
            // count as a master.
            if (Technology != MediaTechnology.Elostar && Technology != MediaTechnology.LegicPrime)
                return false;
            if (MediaType != MediaTypes.MasterA && MediaType != MediaTypes.MasterB)
                return false;
            if (UID.PrimeValue == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Media types
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum MediaTypes : byte
        {
            /// <summary>
            /// may not exist, reserved here for extension (implementation of emulating interface)
            /// </summary>
            Unkown  = 0x01,
            Unknown = Unkown,
            /// <summary>
            /// code 1
            /// </summary>
            MasterA = 0x7F,
            /// <summary>
            /// code 2
            /// </summary>
            MasterB = 0xBF,
            /// <summary>
            /// code 2
            /// </summary>
            MasterS = 0xCF,
            /// <summary>
            /// code 3
            /// </summary>
            Extern  = 0xEF,
            /// <summary>
            /// code 4
            /// </summary>
            User = 0xFD,
            /// <summary>
            /// code 5
            /// </summary>
            UserWhithoutSymelorCode = 0xFE,
            /// <summary>
            /// code 6
            /// </summary>
            None = 0xFF,
        }

        /// <summary>
        /// Media technologies
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum MediaTechnology : byte
        {
            /// <summary>
            /// The unkown technology
            /// </summary>
            Unkown = 0x00,
            Unknown = Unkown,
            None = Unkown,

            /// <summary>
            /// Elostar Technology
            /// </summary>
            Elostar = 0x01,

            /// <summary>
            /// Dallas DS1961 using iButton
            /// </summary>
            Dallas = 0x02,

            /// <summary>
            /// Legic Prime
            /// </summary>
            LegicPrime = 0x10,

            /// <summary>
            /// Iso15693
            /// </summary>
            Iso15693 = 0x20,

            /// <summary>
            /// NfC
            /// </summary>
            Iso14443A = 0x30
        }

        #region IComparable Member

        /// <summary>
        /// Compares the current instance to the obj parameter.
        /// </summary>
        /// <param name="obj">compare object</param>
        /// <returns>
        /// The return value is a number indicating the sort order of the current instance compared to the object.
        /// -1 if obj is null or no media, 2 or -2 if Techno does not match, 3 or -3 if types do not match, otherwise result of Uid.CompareTo
        /// </returns>
        public int CompareTo(object obj)
        {
            Media m = obj as Media;
            if (m == null)
            {
                return -1;
            }

            // Mismatches in technology or type return 2 or 3, signed by the ordering of the
            // argument's value against this one.
            if (m._Technology != Technology)
            {
                return m._Technology > _Technology ? 2 : -2;
            }

            if (m.MediaType != MediaType)
            {
                return m.MediaType > MediaType ? 3 : -3;
            }

            // The comparison is made from the argument's UID against this one, so the order is
            // reversed relative to this instance.
            return m.UID.CompareTo(UID);
        }

        #endregion
    }
}
