using System;
using System.Linq;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// Represents ForeignApplication-specific settings.
    /// </summary>
    [Serializable]
    public abstract class ForeignApplication
    {
        /// <summary>
        /// Gets or sets the Id for the application configuration.
        /// This Id is unique within the MediaSettings configuration.
        /// The Id may not be changed once set.
        ///</summary>
        public ushort Id { get; set; }

        /// <summary>
        /// Gets or sets a descriptive name for the foreign application.
        /// This name must be unique within each MediaSettings (MeContaining or MeStorageCard).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the foreign applications's size.
        /// 
        /// This value sets a minimum size for the application. The actual size might be larger due to the chosen
        /// MIFARE specification (either MIFARE Classic and MIFARE 2K) or constraints within DESFire due to the
        /// allocation blocks.
        /// 
        /// In MIFARE, which doesn't support allocating chunks above/below 32 bytes, reserving the set amount will
        /// be rounded to the next 32-byte boundary (e.g. 39 bytes leads to 64 actually allocated bytes).
        /// 
        /// In DESFire, which support allocating chunks of 1-byte granularity (however, the MIFARE communication might be added),
        /// the allocated space must total a number of 32 bytes.
        /// 
        /// Setting no value (or NULL), the required space will be as small as possible.
        /// </summary>
        public int? Size { get; set; }

        /// <summary>
        /// Gets the application index. The value is always 65535.
        /// </summary>
        public ushort ApplicationIndex
        {
            // The same constant for every foreign application, so it never tells two apart in
            // Equals.
            get { return 0xFFFF; }
        }

        /// <summary>
        /// Gets or sets the purpose of the foreign application key.
        /// </summary>
        public ApplyingKeyType ApplyingSiteKey { get; set; }

        /// <summary>
        /// Gets or sets a numeric representation of the foreign application key. Can be saved to hard drive, but not shown in UI.
        /// </summary>
        public string ForeignApplicationKeyValue { get; set; }

        /// <summary>
        /// Gets or sets the site key (Site1 ... Site4).
        /// </summary>
        public int SiteKeyIndex { get; set; }

        /// <summary>
        /// Gets or sets the Foreign Application MK; if null, the Application Key is used; if not, the key
        /// should be distinct from the master key and application keys.
        /// </summary>
        public string MaintenanceKey { get; set; }

        // Private internal byte field for the public property CIDs
        private byte[] _Cid = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// Gets or sets the cardId's pointers exactly as stored on the card. This describes the CID used for AID derivation.
        /// </summary>
        public byte[] CidPointers
        {
            // Returns the stored array itself, so callers can change bytes without going through
            // the length check.
            get { return this._Cid; }
            set
            {
                // Exactly ten bytes are required; null or any other length throws.
                if (value == null || value.Length != 10)
                {
                    // The text is passed as the parameter name argument, not the message.
                    throw new ArgumentOutOfRangeException("The CidPointers is null or the array length is not 10.");
                }
                // Keeps the caller's array, not a copy.
                this._Cid = value;
            }
        }

        /// <summary>
        /// Gets or sets the managementType.
        /// </summary>
        public CidEncoding CidEncoding { get; set; }


        /// <summary>
        /// Creates new instance of the ForeignApplication class.
        /// </summary>
        protected ForeignApplication()
        {
        }

        /// <summary>
        /// Generic clone constructor for ForeignApplications.
        /// </summary>
        /// <param name="source">Source object to copy</param>
        protected ForeignApplication(ForeignApplication source)
        {
            // Copies Id too, which is what lets badge copies find the matching application by Id.
            Id = source.Id;
            Name = source.Name;
            Size = source.Size;
            ApplyingSiteKey = source.ApplyingSiteKey;
            ForeignApplicationKeyValue = source.ForeignApplicationKeyValue;
            SiteKeyIndex = source.SiteKeyIndex;
            MaintenanceKey = source.MaintenanceKey;
            // The field is never null, since its initializer fills it, so the source's ten bytes
            // are copied over the default 0xFF array.
            if (source.CidPointers != null)
            {
                // Never true while _Cid starts non-null; the copy writes into the array this
                // instance already owns.
                if (CidPointers == null)
                    CidPointers = new byte[source.CidPointers.Length];
                Array.Copy(source.CidPointers, CidPointers, source.CidPointers.Length);
            }
            this.CidEncoding = source.CidEncoding;
        }
    }
}
