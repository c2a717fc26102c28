using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// A ClassicForeignApplication represents a custom MIFARE "Application", which doesn't follow the GARLENOR specifications
    /// on how to organize applications, but rather has to be explicitly defined. The presence of ClassicForeignApplications
    /// leads to ISO functionality in-access to be deactivated.
    /// </summary>
    [Serializable]
    public class ClassicForeignApplication : ForeignApplication, IClassicApplicationSettings
    {
        /// <summary>
        /// A 16-bit ID.
        /// </summary>
        private ushort _ApplicationId;

        /// <summary>
        /// Gets or sets the MIFARE 2K-compliant application Id.
        /// </summary>
        public ushort ApplicationId
        {
            get { return this._ApplicationId; }
            set { this._ApplicationId = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the foreign classic application key A should be used for authentication.
        /// </summary>
        public bool ForeignApplicationKeyA { get; set; }

        /// <summary>
        /// Gets or sets the site key priority configuration on SrqAccess.
        /// </summary>
        public byte[] SiteKeyPriority { get; set; }

        /// <summary>
        /// Gets or sets the MADless bitfield. Each bit represents a block
        /// which is not managed via the MAD, but rather by the CIDs or by the ForeignApplicationKey.
        /// Byte 0 Bits 0..7: Block 0..7
        /// Byte 1 Bits 0..7: Block 8..15
        /// </summary>
        public byte[] MADlessBitfield { get; set; }

        /// <summary>
        /// Gets or sets the key A and B usage. See also SrqAccess documentation.
        /// </summary>
        public ClassicAppKeyUsage KeyUsage { get; set; }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="source">ClassicForeignApplication to clone</param>
        public ClassicForeignApplication(ClassicForeignApplication source)
            : base(source)
        {
            // Id, Name, keys and CID pointers are copied by the base clone constructor first.
            this._ApplicationId = source.ApplicationId;
            this.ForeignApplicationKeyA = source.ForeignApplicationKeyA;
            // A null source array stays null in the copy.
            if (source.SiteKeyPriority != null) 
            {
                // The field is always null here, so a new array the size of the source is made
                // each time.
                if (SiteKeyPriority == null)
                    SiteKeyPriority = new byte[source.SiteKeyPriority.Length];
                Array.Copy(source.SiteKeyPriority, SiteKeyPriority, source.SiteKeyPriority.Length);
            }
            this.KeyUsage = source.KeyUsage;
            // Copied by value, so the copy can be edited without touching the source.
            if (source.MADlessBitfield != null)
            {
                if (MADlessBitfield == null)
                    MADlessBitfield = new byte[source.MADlessBitfield.Length];
                Array.Copy(source.MADlessBitfield, MADlessBitfield, source.MADlessBitfield.Length);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassicForeignApplication"/> class.
        /// </summary>
        /// <param name="applyingSiteKey">The apply site key.</param>
        /// <param name="applicationId">The application ID.</param>
        public ClassicForeignApplication(ApplyingKeyType applyingSiteKey,
                                         ushort applicationId)
        {
            // Other settings stay at their defaults; CidPointers starts as the ten 0xFF bytes from
            // the base class.
            this._ApplicationId = applicationId;
            this.ApplyingSiteKey = applyingSiteKey;
        }

        /// <summary>
        /// Empty constructor to allow dynamic configuration.
        /// </summary>
        public ClassicForeignApplication()
        {
        }

        /// <summary>
        /// Determine whether the specified object has the same values as the current MeContaining.
        /// </summary>
        /// <param name="classicFile">The MeContaining value.</param>
        /// <returns>True if the specified object has the same values as the current MeContaining; otherwise false.</returns>
        public bool Equals( ClassicForeignApplication classicFile )
        {
            // Compares by value; this overload does not override object.Equals or GetHashCode.
            if ( classicFile == null )
                return false;

            // Null equals only null; arrays must have the same length and the same bytes in order.
            if(this.MADlessBitfield != null)
            {
                if(classicFile.MADlessBitfield != null && classicFile.MADlessBitfield.Length == this.MADlessBitfield.Length)
                {
                    for(int i = 0; i < this.MADlessBitfield.Length; i++)
                    {
                        if( ! this.MADlessBitfield[i].Equals(classicFile.MADlessBitfield[i]) )
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if(classicFile.MADlessBitfield != null)
                    return false;
            }

            // Compares the key text character by character, so case differences count.
            if(this.MaintenanceKey != null)
            {
                if(classicFile.MaintenanceKey != null && classicFile.MaintenanceKey.Length == this.MaintenanceKey.Length)
                {
                    for(int i = 0; i < this.MaintenanceKey.Length; i++)
                    {
                        if( ! this.MaintenanceKey[i].Equals(classicFile.MaintenanceKey[i]) )
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if(classicFile.MaintenanceKey != null)
                    return false;
            }

            if(this.SiteKeyPriority != null)
            {
                if(classicFile.SiteKeyPriority != null && classicFile.SiteKeyPriority.Length == this.SiteKeyPriority.Length)
                {
                    for(int i = 0; i < this.SiteKeyPriority.Length; i++)
                    {
                        if( ! this.SiteKeyPriority[i].Equals(classicFile.SiteKeyPriority[i]) )
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if(classicFile.SiteKeyPriority != null)
                    return false;
            }

            // CidPointers is never null through its setter, so normally only length and bytes
            // decide here.
            if(this.CidPointers != null)
            {
                if(classicFile.CidPointers != null && classicFile.CidPointers.Length == this.CidPointers.Length)
                {
                    for(int i = 0; i < this.CidPointers.Length; i++)
                    {
                        if( ! this.CidPointers[i].Equals(classicFile.CidPointers[i]) )
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if(classicFile.CidPointers != null)
                    return false;
            }

            // ApplicationIndex is the fixed 0xFFFF on both sides. SiteKeyIndex,
            // ForeignApplicationKeyValue and CidEncoding are not compared.
            if( this.ApplicationId        == classicFile.ApplicationId         &&
                this.ApplicationIndex     == classicFile.ApplicationIndex      &&
                this.ApplyingSiteKey      == classicFile.ApplyingSiteKey       &&
                this.ForeignApplicationKeyA == classicFile.ForeignApplicationKeyA &&
                this.KeyUsage             == classicFile.KeyUsage              &&
                this.Name                 == classicFile.Name                  &&
                this.Size                 == classicFile.Size)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
