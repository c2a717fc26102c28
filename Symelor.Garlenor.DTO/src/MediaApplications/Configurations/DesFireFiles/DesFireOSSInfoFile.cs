using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the Id file of an Offline Storage System device on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireOSSInfoFile : DesFireDataFile
	{
		#region production Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireOSSInfoFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { } }
		/// <summary>
		/// The Size setter ignores its value, so this file is always 32 bytes, including after a
		/// copy or XML deserialization.
		/// </summary>
		private int _Size = 32;

		#endregion

		#region Constructors

		/// <summary>
		/// The base copy constructor writes Size, which is discarded here, so the copy is also 32
		/// bytes.
		/// </summary>
		private DesFireOSSInfoFile(DesFireOSSInfoFile source) : base(source) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireOSSInfoFile"/> class setting the file specifications default values.
		/// </summary>
		public DesFireOSSInfoFile()
		{
			// Set explicitly, unlike the specification default, and compared by Equals.
			this.ApplicationId = 16207872;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Keeps the concrete type, so the copy still reports a fixed size of 32.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireOSSInfoFile(this);
		}

		#endregion
	}
}
