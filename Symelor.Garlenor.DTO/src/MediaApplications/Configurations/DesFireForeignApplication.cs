using System;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO.Configurations;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// A DesFireForeignApplication represents a custom DesFire "Application", which doesn't follow the GARLENOR specifications
    /// on how to organize applications, but rather has to be explicitly defined. The presence of DesFireForeignApplications
    /// leads to in-access functionality to be deactivated.
    /// </summary>
    [Serializable]
    public class DesFireForeignApplication : ForeignApplication, IDesFireApplicationSettings
    {
        /// <summary>
        /// A 32-bit ID, unlike the 16-bit Classic one.
        /// </summary>
        private uint _ApplicationId;
        /// <summary>
        /// Always 0 to 15 when set through the property; the clone constructor writes the field
        /// directly.
        /// </summary>
        private int _ForeignApplicationKeyIndex;

        /// <summary>
        /// Gets or sets the DesFire 2K-compliant application Id.
        /// </summary>
        public uint ApplicationId
        {
            get { return this._ApplicationId; }
            set { this._ApplicationId = value; }
        }

        /// <summary>
        /// This application's file Id. This can be used to show the effective storage place for the foreign application.
        /// </summary>
        public int FileId { get; set; }

        /// <summary>
        /// Gets or sets the foreign application key index.
        /// </summary>
        public int ForeignApplicationKeyIndex
        {
            get { return this._ForeignApplicationKeyIndex; }
            set
            {
                // Ranges: 0 and 15 are accepted, -1 and 16 throw.
                if (value < 0 || value > 15)
                {
                    throw new ArgumentOutOfRangeException("The application key index is out of range (0..15) ", value.ToString());
                }
                this._ForeignApplicationKeyIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the site key priority configuration on SrqAccess.
        /// </summary>
        public byte[] SiteKeyPriority { get; set; }

        /// <summary>
        /// Gets or sets the key usage settings.
        /// </summary>
        public DesfireAppKeyUsage KeyUsage { get; set; }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="source">Object to copy</param>
        public DesFireForeignApplication(DesFireForeignApplication source)
            : base(source)
        {
            this._ApplicationId = source.ApplicationId;
            // Writes the field directly, skipping the range check, since the source value has
            // already passed it.
            this._ForeignApplicationKeyIndex = source.ForeignApplicationKeyIndex;
            this.FileId = source.FileId;
            // A null source array stays null; otherwise the bytes are copied into a new array.
            if (source.SiteKeyPriority != null) 
            {
                // The field is always null at this point, so a new array the size of the source is
                // made each time.
                if (SiteKeyPriority == null)
                    SiteKeyPriority = new byte[source.SiteKeyPriority.Length];
                Array.Copy(source.SiteKeyPriority, SiteKeyPriority, source.SiteKeyPriority.Length);
            }
            this.KeyUsage = source.KeyUsage;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesFireForeignApplication"/> class.
        /// </summary>
        /// <param name="applyingSiteKey">The apply site key.</param>
        /// <param name="applicationId">The application ID.</param>
        public DesFireForeignApplication(ApplyingKeyType applyingSiteKey,
                                         uint applicationId)
        {
            // The key index starts at 0, which is in range.
            this._ApplicationId = applicationId;
            this.ApplyingSiteKey = applyingSiteKey;
        }

        /// <summary>
        /// Empty constructor to enable dynamic configuration.
        /// </summary>
        public DesFireForeignApplication()
        {
        }

        /// <summary>
        /// Determine whether the specified object has the same values as the current DesFireFile.
        /// </summary>
        /// <param name="desFireFile">The DesFireFile value.</param>
        /// <returns>True if the specified object has the same values as the current DesFireFile; otherwise false.</returns>
        public virtual bool Equals( DesFireForeignApplication desFireFile )
        {
            // Virtual and value-based; object.Equals and GetHashCode are not overridden.
            if ( desFireFile == null )
                return false;

            // Null equals only null; otherwise the lengths and every element must match.
            if(this.MaintenanceKey != null)
            {
                if(desFireFile.MaintenanceKey != null && desFireFile.MaintenanceKey.Length == this.MaintenanceKey.Length)
                {
                    for(int i = 0; i < this.MaintenanceKey.Length; i++)
                    {
                        if( ! this.MaintenanceKey[i].Equals(desFireFile.MaintenanceKey[i]) )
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
                if(desFireFile.MaintenanceKey != null)
                    return false;
            }

            if(this.SiteKeyPriority != null)
            {
                if(desFireFile.SiteKeyPriority != null && desFireFile.SiteKeyPriority.Length == this.SiteKeyPriority.Length)
                {
                    for(int i = 0; i < this.SiteKeyPriority.Length; i++)
                    {
                        if( ! this.SiteKeyPriority[i].Equals(desFireFile.SiteKeyPriority[i]) )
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
                if(desFireFile.SiteKeyPriority != null)
                    return false;
            }

            // CidPointers cannot be set to null through its setter, so normally only the bytes
            // decide.
            if(this.CidPointers != null)
            {
                if(desFireFile.CidPointers != null && desFireFile.CidPointers.Length == this.CidPointers.Length)
                {
                    for(int i = 0; i < this.CidPointers.Length; i++)
                    {
                        if( ! this.CidPointers[i].Equals(desFireFile.CidPointers[i]) )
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
                if(desFireFile.CidPointers != null)
                    return false;
            }

            // Size, SiteKeyIndex, ForeignApplicationKeyValue and CidEncoding are not compared
            // here, unlike Size in the Classic version.
            if( this.ApplicationId             == desFireFile.ApplicationId              &&
                this.ApplicationIndex          == desFireFile.ApplicationIndex           &&
                this.ApplyingSiteKey           == desFireFile.ApplyingSiteKey            &&
                this.FileId                    == desFireFile.FileId                     &&
                this.ForeignApplicationKeyIndex== desFireFile.ForeignApplicationKeyIndex &&
                this.KeyUsage                  == desFireFile.KeyUsage                   &&
                this.Name                      == desFireFile.Name)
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
