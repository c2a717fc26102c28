using System;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Class defining an actuator blacklist-entry.
    /// </summary>
    [Serializable]
    public class ActuatorBlackListEntry : IComparable
    {
        #region Flags

        // I0017 begin
        private Symelor.Garlenor.Kabafile.Domain.Uid _Uid;
        /// <summary>
        /// Serialized with the entry; the parameterless constructor sets it one day before creation
        /// time.
        /// </summary>
        private System.DateTime _ExpirationDate;

        #endregion

        #region Properties

        // name: Uid
        public Symelor.Garlenor.Kabafile.Domain.Uid Uid
        {
            get
            {
                return _Uid;
            }
            set
            {
                _Uid = value;
            }
        }

        // name: UidString
        public string UidString
        {
            get
            {
                return _Uid.ToString();
            }
            set
            {
                // Replaces the whole Uid from its string form; the getter returns the same kind of
                // string through ToString.
                _Uid = new Symelor.Garlenor.Kabafile.Domain.Uid(value);
            }
        }

        // name: ExpirationDate
        public System.DateTime ExpirationDate
        {
            get
            {
                return _ExpirationDate;
            }
            set
            {
                _ExpirationDate = value;
            }
        }

        #endregion

        #region Constructors and Destructors

        // name: constructor
        // desc: Initializes the new instance of the ActuatorBlackListEntry class.
        public ActuatorBlackListEntry()
        {
            // Default entry uses a fixed all-F Uid and an expiration already in the past.
            _Uid = new Symelor.Garlenor.Kabafile.Domain.Uid("ffffffff");
            _ExpirationDate = System.DateTime.Now - new System.TimeSpan(1, 0, 0, 0);
        }

        // name: constructor
        // desc: Initializes the new instance of the ActuatorBlackListEntry class.
        public ActuatorBlackListEntry(Symelor.Garlenor.Kabafile.Domain.Uid uid, System.DateTime expiration)
        {
            _Uid = uid;
            _ExpirationDate = expiration;
        }

        #endregion

        #region IComparable Members

        // name: CompareTo
        // desc: Compares two BlackList entrys by UID, needed for sorting
        public int CompareTo(object obj)
        {
            // Ordering uses only PrimeValue, so entries with equal PrimeValue sort as equal
            // whatever their expiration.
            if (obj is ActuatorBlackListEntry uidToCompare)
            {
                return _Uid.PrimeValue.CompareTo(uidToCompare._Uid.PrimeValue);
            }
            // Any other type, including null, compares as equal instead of throwing.
            return 0;
        }

        #endregion
    }
}
