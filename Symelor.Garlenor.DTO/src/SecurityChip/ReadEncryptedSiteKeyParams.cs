/*
 * Parameters for reading an encrypted site key: a byte index and an optional destination master.
 */
using System;

namespace Symelor.Garlenor.DTO.SecurityChip
{
    [Serializable]
    public class ReadEncryptedSiteKeyParams
    {
        private byte _SiteKeyIndex;
        private MasterInfo _Destination;

        public MasterInfo Destination
        {
            get { return _Destination; }
            set { _Destination = value; }
        }

        /// <summary>
        /// Derived from Destination, so setting Destination to null also clears this flag.
        /// </summary>
        public bool DestinationPresent
        {
            get { return (_Destination != null); }
        }

        /// <summary>
        /// Any byte value is accepted, with no range check.
        /// </summary>
        public byte SiteKeyIndex
        {
            get { return _SiteKeyIndex; }
            set { _SiteKeyIndex = value; }
        }
        
        /// <summary>
        /// Index-only form, equivalent to passing a null destination.
        /// </summary>
        public ReadEncryptedSiteKeyParams (byte siteKeyIndex) :
            this(siteKeyIndex, null)
        {
        }

        public ReadEncryptedSiteKeyParams(byte siteKeyIndex, MasterInfo destination)
        {
            SiteKeyIndex = siteKeyIndex;
            Destination = destination;
        }
    }
}
