using System;
using System.ServiceModel;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the base File configuration type for a DESfire chip.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles.DesFireBasicFile))]
	[XmlInclude(typeof(DesFireIdentificationFile))]
	[XmlInclude(typeof(DesFireTraceBackFile))]
	[XmlInclude(typeof(DesFireCardLinkDataFile))]
	[XmlInclude(typeof(DesFireActuatorStatusFile))]
	[XmlInclude(typeof(DesFireLockerLockFile))]
	[XmlInclude(typeof(DesFireFreeSelectionFile))] 
    [XmlInclude(typeof(DesFireBiometricFile))]
	[XmlInclude(typeof(DesFireDataFile))]
	[XmlInclude(typeof(DesFireOSSInfoFile))]
	[XmlInclude(typeof(DesFireOSSDataFile))]
	[XmlInclude(typeof(DesFireOSSEventFile))]
	[XmlInclude(typeof(DesFireOSSBlacklistFile))]
	[XmlInclude(typeof(DesFireOSSCustExtensionsFile))]
	public abstract class DesFireFile : IDesFireApplicationSettings
	{
		#region Properties

		/// <summary>
		/// A specification instance valid for the DESfire Chips.
		/// </summary>
		protected abstract DesFireFileSpecification InstanceSpecifications { get; }

		/// <summary>
		/// Gets or sets the unique ID of the file.
		/// </summary>
		public ushort Id { get; set; }

		/// <summary>
		/// Gets or sets the unique Name of the file.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the file identifier of the file.
		/// </summary>
		public int FileId { get; set; }

		/// <summary>
		/// Gets or sets which type of applying key to use for this file.
		/// </summary>
		public ApplyingKeyType ApplyingSiteKey { get; set; }

		/// <summary>
		/// Gets or sets the maintenance key for this file.
		/// </summary>
		public byte[] MaintenanceKey { get; set; }

		/// <summary>
		/// Gets the default file identifier of the file.
		/// </summary>
		public int DefaultFileId { get { return this.InstanceSpecifications.DefaultFileId; } }

		/// <summary>
		/// Gets or sets the access right key index this file to be read on a DESfire chip.
		/// </summary>
		public int ReadAccessKeyIndex
		{
			// An explicitly set value wins, including 0; otherwise the per-type specification
			// default is used.
			get { return this._ReadAccessKeyIndex != null ? this._ReadAccessKeyIndex.Value : this.InstanceSpecifications.ReadAccessKeyIndex; }
			set { this._ReadAccessKeyIndex = value; }
		}
		private int? _ReadAccessKeyIndex;

		/// <summary>
		/// Gets or sets the access right key index this file to be written to on a DESfire chip.
		/// </summary>
		public int WriteAccessKeyIndex
		{
			get { return this._WriteAccessKeyIndex != null ? this._WriteAccessKeyIndex.Value : this.InstanceSpecifications.WriteAccessKeyIndex; }
			set { this._WriteAccessKeyIndex = value; }
		}
		private int? _WriteAccessKeyIndex;

		/// <summary>
		/// Gets or sets the access right key index of this file to be read or written on a DESfire chip.
		/// </summary>
		public int ReadWriteAccessKeyIndex
		{
			get { return this._ReadWriteAccessKeyIndex != null ? this._ReadWriteAccessKeyIndex.Value : this.InstanceSpecifications.ReadWriteAccessKeyIndex; }
			set { this._ReadWriteAccessKeyIndex = value; }
		}
		private int? _ReadWriteAccessKeyIndex;

		/// <summary>
		/// Gets or sets the access right key index of this file to change the access rights of this file on a DESfire chip.
		/// </summary>
		public int ChangeAccessRightsKeyIndex
		{
			get { return this._ChangeAccessRightsKeyIndex != null ? this._ChangeAccessRightsKeyIndex.Value : this.InstanceSpecifications.ChangeAccessRightsKeyIndex; }
			set { this._ChangeAccessRightsKeyIndex = value; }
		}
		private int? _ChangeAccessRightsKeyIndex;

		/// <summary>
		/// Gets or sets the identifier of the application this file belongs to.
		/// </summary>
		public virtual ushort ApplicationIndex
		{
			// DesFireDealerCodeFile overrides this getter; on such files the stored value is
			// ignored.
			get { return this._ApplicationIndex != null ? this._ApplicationIndex.Value : this.InstanceSpecifications.ApplicationIndex; }
			set { this._ApplicationIndex = value; }
		}
		private ushort? _ApplicationIndex;

        /// <summary>
        /// Gets or sets the type of this file.
        /// </summary>
        public DesFireFileType FileType
        {
            get { return this._FileType != null ? this._FileType.Value : this.InstanceSpecifications.FileType; }
            set { this._FileType = value; }
        }
        private DesFireFileType? _FileType;

        /// <summary>
		/// Gets or sets the <see cref="EncryptionType"/> this file will use in file transactions.
        /// NOTE: EncryptionType is only aplicable in authenticated environments
		/// </summary>
		public EncryptionType Encryption
		{
			get { return this._Encryption != null ? this._Encryption.Value : this.InstanceSpecifications.Encryption; }
			set { this._Encryption = value; }
		}
		private EncryptionType? _Encryption;

		/// <summary>
		/// Gets or sets the three-byte application identifier of the Application this file belongs to.
		/// </summary>
		public virtual uint ApplicationId
		{
			// Derived classes may override this, and DesFireDealerCodeFile returns its own field
			// and ignores the setter.
			get { return this._ApplicationId != null ? this._ApplicationId.Value : this.InstanceSpecifications.ApplicationId; }
			set { this._ApplicationId = value; }
		}
		private uint? _ApplicationId;

        /// <summary>
        /// Gets or sets whether this card is able to format the chip without authentication or not.
        /// NB! This setting is only available on OSS cards, but can be set to any card, however writes to a non OSS card might fail.
        /// </summary>
        public bool CreateDeleteFilesWithoutAuthentication
        {
            // The specification sets this to true only for the OSS file types.
            get { return this._CreateDeleteFilesWithoutAuthentication != null ? this._CreateDeleteFilesWithoutAuthentication.Value : this.InstanceSpecifications.CreateDeleteFilesWithoutAuthentication; }
            set { this._CreateDeleteFilesWithoutAuthentication = value; }
        }
        private bool? _CreateDeleteFilesWithoutAuthentication;

		/// <summary>
		/// Gets or sets the site key priority of this file.
		/// </summary>
		public byte[] SiteKeyPriority { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Each concrete type implements this with its private copy constructor.
		/// </summary>
		internal abstract DesFireFile CreateCopy();

		/// <summary>
		/// Determine whether the specified <see cref="DesFireFile"/> is equal to the current <see cref="DesFireFile"/>.
		/// </summary>
		/// <param name="desFireFile">The <see cref="DesFireFile"/> to compare with the current <see cref="DesFireFile"/>.</param>
		/// <returns>True if the <see cref="DesFireFile"/> is equal to the current <see cref="DesFireFile"/>.</returns>
		public virtual bool Equals(DesFireFile desFireFile)
		{
			// The two byte arrays are compared by content, and null only equals null, so an empty
			// array is not equal to null.
			if (desFireFile == null) return false;

			if (this.MaintenanceKey != null)
			{
				if (desFireFile.MaintenanceKey == null) return false;
				else
				{
					if (this.MaintenanceKey.Length != desFireFile.MaintenanceKey.Length) return false;
					for (int i = 0; i < this.MaintenanceKey.Length; i++)
					{
						if (this.MaintenanceKey[i] != desFireFile.MaintenanceKey[i]) return false;
					}
				}
			}
			else if (desFireFile.MaintenanceKey != null) return false;

			if (this.SiteKeyPriority != null)
			{
				if (desFireFile.SiteKeyPriority == null) return false;
				else
				{
					if (this.SiteKeyPriority.Length != desFireFile.SiteKeyPriority.Length) return false;
					for (int i = 0; i < this.SiteKeyPriority.Length; i++)
					{
						if (this.SiteKeyPriority[i] != desFireFile.SiteKeyPriority[i]) return false;
					}
				}
			}
			else if (desFireFile.SiteKeyPriority != null) return false;

			// Encryption and Id are not compared, so two files that differ only in these are
			// equal.
			return
				this.ApplicationId == desFireFile.ApplicationId &&
				this.ApplicationIndex == desFireFile.ApplicationIndex &&
				this.ApplyingSiteKey == desFireFile.ApplyingSiteKey &&
				this.ChangeAccessRightsKeyIndex == desFireFile.ChangeAccessRightsKeyIndex &&
				this.CreateDeleteFilesWithoutAuthentication == desFireFile.CreateDeleteFilesWithoutAuthentication &&
				this.DefaultFileId == desFireFile.DefaultFileId &&
				this.FileId == desFireFile.FileId &&
				this.FileType == desFireFile.FileType &&
				this.Name == desFireFile.Name &&
				this.ReadAccessKeyIndex == desFireFile.ReadAccessKeyIndex &&
				this.ReadWriteAccessKeyIndex == desFireFile.ReadWriteAccessKeyIndex &&
				this.WriteAccessKeyIndex == desFireFile.WriteAccessKeyIndex;
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireFile"/> class.
		/// </summary>
		protected DesFireFile() { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireFile"/> class copying data from an existing <see cref="DesFireFile"/>.
		/// </summary>
		/// <param name="source">A <see cref="DesFireFile"/> object to copy the data from.</param>
		protected DesFireFile(DesFireFile source)
		{
			// The explicitly set values of FileType, Encryption, the key indexes and
			// CreateDeleteFilesWithoutAuthentication are copied, so unset ones keep the defaults.
			this.ApplicationId = source.ApplicationId;
			this._ReadAccessKeyIndex = source._ReadAccessKeyIndex;
			this._WriteAccessKeyIndex = source._WriteAccessKeyIndex;
			this._ReadWriteAccessKeyIndex = source._ReadWriteAccessKeyIndex;
			this._ChangeAccessRightsKeyIndex = source._ChangeAccessRightsKeyIndex;
			this._FileType = source._FileType;
			this._Encryption = source._Encryption;
			this._CreateDeleteFilesWithoutAuthentication = source._CreateDeleteFilesWithoutAuthentication;
			// This goes through the virtual setter, so an override without a stored value, as in
			// DesFireDealerCodeFile, has no effect here.
			this.ApplicationIndex = source.ApplicationIndex;
			this.Id = source.Id;
			this.Name = source.Name;
			this.FileId = source.FileId;
			this.ApplyingSiteKey = source.ApplyingSiteKey;				
			// The arrays are cloned so that changing a copy's key bytes does not change the
			// source.
			if (source.MaintenanceKey != null)
			{
				this.MaintenanceKey = new byte[source.MaintenanceKey.Length];
				Array.Copy(source.MaintenanceKey, this.MaintenanceKey, source.MaintenanceKey.Length);
			}
			if (source.SiteKeyPriority != null)
			{
				this.SiteKeyPriority = new byte[source.SiteKeyPriority.Length];
				Array.Copy(source.SiteKeyPriority, this.SiteKeyPriority, source.SiteKeyPriority.Length);
			}
		}
	}
}
