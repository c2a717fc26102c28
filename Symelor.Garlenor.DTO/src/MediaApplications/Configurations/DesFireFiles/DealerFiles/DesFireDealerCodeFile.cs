using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.DealerFiles
{
	/// <summary>
	/// Represents the DealerCodeFile of dealer cards on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireDealerCodeFile : DesFireDataFile
	{
		/// <summary>
		/// Hides the base ApplicationId storage: the override reads only this field and has no
		/// setter, so the base copy constructor and XML cannot change it.
		/// </summary>
		private uint _ApplicationId;
	  
	    #region Public Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireDealerCodeFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// Fixed default of 4 bytes; the setter has no bounds check.
		/// </summary>
		private int _Size = 4;

		/// <summary>
		/// Gets the Application identifier this file belongs to.
		/// </summary>
		public override uint ApplicationId
        {
            get
            {
                return this._ApplicationId;
            }
        }

		/// <summary>
		/// Gets the Application index this file belongs to.
		/// </summary>
	    public override ushort ApplicationIndex
        {
            get
            {
                // Only this application identifier maps to index 19571; every other value, the
                // default 0 included, maps to 44521.
                if (ApplicationId == 0xF52162)
                {
                    return 19571;
                }
                else
                {
                    return 44521;
                }
            }
        }
	    #endregion

		#region Constructors

        /// <summary>
        /// The base constructor calls the ApplicationId setter, which writes the unused base field,
        /// so the identifier is copied into this field.
        /// </summary>
        private DesFireDealerCodeFile(DesFireDealerCodeFile source) : base(source)
        {
            this._ApplicationId = source.ApplicationId;
            // These two are already copied by the base constructor and are set again here.
            this.ApplyingSiteKey = source.ApplyingSiteKey;
            this.FileId = source.FileId;
        }
        
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DesFireDealerCodeFile"/> class setting the file specifications default values.
        /// </summary>
		/// <param name="applicationType">The wanted application the file will be loaded on</param>
		public DesFireDealerCodeFile(SymelorApplication applicationType)
        {
            // Only these four applications are accepted; any other throws before a field is set.
            if(applicationType != SymelorApplication.MasterA &&
                applicationType != SymelorApplication.MasterB &&
                applicationType != SymelorApplication.DealerCode &&
				applicationType != SymelorApplication.Common)  throw new ArgumentException("Only KMA and KDA applications are supported for this file type.", "applicationType");
			
            // Stored in the private field because the base ApplicationId setter would not change
            // what the override returns.
            this._ApplicationId = (uint)applicationType;
            
            this.ApplyingSiteKey = ApplyingKeyType.KCA;
            // Reads DefaultFileId from the specification, so it gives 0x0F.
            this.FileId = this.DefaultFileId;
        }
		#endregion

		#region Methods

	    /// <summary>
	    /// The copy keeps the chosen application identifier through the private constructor.
	    /// </summary>
	    internal override DesFireFile CreateCopy()
	    {
	        return new DesFireDealerCodeFile(this);
	    }

	    #endregion
	}
}
