using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the CustomerExtensionFile of an Offline Storage System device on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireOSSCustExtensionsFile : DesFireDataFile
	{
		#region production Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireOSSCustExtensionsFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// The minimum size, in bytes, that the file can occupy.
		/// </summary>
		public static readonly int MinSize = 32;

		/// <summary>
		/// The maximum size, in bytes, that the file can occupy.
		/// </summary>
		public static readonly int MaxSize = 2048;

		/// <summary>
		/// The default size, in bytes, that the file contents occupy.
		/// </summary>
		public static readonly int DefaultSize = 64;

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// The setter stores any value; MinSize and MaxSize are not checked here, so a caller can
		/// set a size outside 32 to 2048.
		/// </summary>
		private int _Size = DefaultSize;

		#endregion

		#region Constructors

		/// <summary>
		/// Copies only what the base constructors copy; the size reaches this instance through the
		/// virtual Size setter in the DesFireDataFile copy constructor.
		/// </summary>
		private DesFireOSSCustExtensionsFile(DesFireOSSCustExtensionsFile source) : base (source) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireOSSCustExtensionsFile"/> class setting the file specifications default values.
		/// </summary>
		public DesFireOSSCustExtensionsFile()
		{
			// Stored as an override, so ApplicationId no longer falls back to the specification
			// value, and Equals compares this stored number.
			this.ApplicationId = 16207872;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Each concrete file type must return its own type here so a copy keeps its specification
		/// and its XML type.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireOSSCustExtensionsFile(this);
		}

		#endregion
	}
}
