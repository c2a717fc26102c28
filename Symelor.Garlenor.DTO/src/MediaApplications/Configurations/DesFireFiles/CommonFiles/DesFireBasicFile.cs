using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles
{
	/// <summary>
	/// Represents the MainData file of a system card on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireBasicFile : DesFireDataFile
	{
		#region Public Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireBasicFile)];
        /// <summary>
        /// Gets the file's <see cref="DesFireFileSpecification"/> instance.
        /// </summary>
        protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }
        
		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// Defaults to 48 bytes and the setter has no bounds check.
		/// </summary>
		private int _Size = 48;

		#endregion

		#region Constructors
	    /// <summary>
	    /// FileId and ApplyingSiteKey are already copied by the base constructor and are set again
	    /// here.
	    /// </summary>
	    private DesFireBasicFile(DesFireBasicFile source) : base(source)
        {
            this.FileId = source.FileId;
            this.ApplyingSiteKey = source.ApplyingSiteKey;
        }
        
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireBasicFile"/> class setting the file specifications default values.
		/// </summary>
        public DesFireBasicFile()
        {
            // The default file id of this type is 0x00 according to its specification.
            this.FileId = this.DefaultFileId;
            this.ApplyingSiteKey = ApplyingKeyType.KCA;
        }
		#endregion

		#region Methods

	    /// <summary>
	    /// The copy keeps the file id and the site key type through the private constructor.
	    /// </summary>
	    internal override DesFireFile CreateCopy()
	    {
	        return new DesFireBasicFile(this);
	    }

	    #endregion

    }
}
