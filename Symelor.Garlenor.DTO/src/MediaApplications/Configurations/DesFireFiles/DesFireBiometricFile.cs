using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the DSGBiometricFile of player cards on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireBiometricFile : DesFireDataFile
	{
		#region production Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireBiometricFile)];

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
		public static readonly int DefaultSize = 640;

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// This field has no initializer, so the parameterless constructor, which XML
		/// deserialization uses, starts at 0 rather than DefaultSize.
		/// </summary>
		private int _Size;

		#endregion		

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireBiometricFile"/> class.
		/// </summary>
		public DesFireBiometricFile() { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireBiometricFile"/> class copying data from an existing <see cref="DesFireBiometricFile"/>.
		/// </summary>
		private DesFireBiometricFile(DesFireBiometricFile source) : base(source)
		{
			// The base copy constructor has already set Size; this line writes the same value
			// again.
			this._Size = source.Size;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireBiometricFile"/> class setting the data file's size in bytes.
		/// </summary>
		public DesFireBiometricFile(int size)
		{
			// Both bounds are inclusive, so 32 and 2048 are accepted, and 31 or 2049 throw.
			if (size < MinSize || size > MaxSize) throw new ArgumentOutOfRangeException("size");

			this._Size = size;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies through the private constructor so the size and the base fields are both carried
		/// over.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireBiometricFile(this);
		}
		#endregion		
	}
}
