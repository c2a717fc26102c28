using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the DataFile of an Offline Storage System device on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireOSSDataFile : DesFireDataFile
	{
		#region production Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireOSSDataFile)];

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
		public static readonly int DefaultSize = 288;

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// The setter does not enforce MinSize or MaxSize; only the field initializer starts the
		/// size at DefaultSize.
		/// </summary>
		private int _Size = DefaultSize;

		#endregion

		#region Constructors

		/// <summary>
		/// The size is carried over by the base copy constructor calling the overridden Size
		/// setter.
		/// </summary>
		private DesFireOSSDataFile(DesFireOSSDataFile source) : base(source) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireOSSDataFile"/> class setting the file specifications default values.
		/// </summary>
		public DesFireOSSDataFile()
		{
			// Overrides the specification's application identifier, and the value takes part in
			// Equals.
			this.ApplicationId = 16207872;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns a copy of the same concrete type so the static Specifications lookup stays the
		/// same.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireOSSDataFile(this);
		}

		#endregion
	}
}
