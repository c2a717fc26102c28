using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the Id file of player cards on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireIdentificationFile : DesFireDataFile
	{
		#region Public Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireIdentificationFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// Fixed default of 32 bytes; the setter accepts any value without a check.
		/// </summary>
		private int _Size = 32;

		#endregion

		#region Constructors

		/// <summary>
		/// The size is carried over through the base copy constructor calling the Size setter.
		/// </summary>
		private DesFireIdentificationFile(DesFireIdentificationFile source) : base(source) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireIdentificationFile"/> class setting the file specifications default values.
		/// </summary>
		public DesFireIdentificationFile() { }

		#endregion

		#region Methods

		/// <summary>
		/// The copy keeps this type and therefore its specification entry.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireIdentificationFile(this);
		}

		#endregion
	}
}
