using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the EventFile of an Offline Storage System device on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireOSSEventFile : DesFireDataFile
	{
		#region production Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireOSSEventFile)];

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
		public static readonly int DefaultSize = 192;

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// The setter stores any value; the bounds above are not applied when Size is set.
		/// </summary>
		private int _Size = DefaultSize;

		#endregion

		#region Constructors

		/// <summary>
		/// The base copy constructor sets Size through the override, so the source size is kept.
		/// </summary>
		private DesFireOSSEventFile(DesFireOSSEventFile source) : base(source) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireOSSEventFile"/> class setting the file specifications default values.
		/// </summary>
		public DesFireOSSEventFile()
		{
			// Stored explicitly, so the getter no longer reads ApplicationId from the
			// specification.
			this.ApplicationId = 16207872;
		}

		#endregion

		#region Methods

		internal override DesFireFile CreateCopy()
		{
			return new DesFireOSSEventFile(this);
		}

		#endregion
	}
}
