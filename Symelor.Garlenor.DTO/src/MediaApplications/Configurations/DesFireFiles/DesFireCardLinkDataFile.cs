using System;
using System.Xml.Serialization;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the CardLinkFile of doors on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireCardLinkDataFile : DesFireDataFile, ICardLinkDataFile
	{
		/// <summary>
		/// This field starts at 0 when the parameterless constructor is used, and the Size setter
		/// does not round it to BlockSize.
		/// </summary>
		private int _Size;
		/// <summary>
		/// The three counters are marked XmlIgnore, so they are lost when the file is serialized to
		/// XML, but copies keep them.
		/// </summary>
		private int _NumberOfDoorGroups;
		private int _NumberOfSingleRights;
		private int _NumberOfReservationRights;
		#region Public Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireCardLinkDataFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// The minimum size, in bytes, that the file can occupy.
		/// </summary>
		public static readonly int MinSize = 32;

		/// <summary>
		/// The default size, in bytes, that the file contents occupy.
		/// </summary>
		public static readonly int DefaultSize = 192;

		/// <summary>
		/// The maximum size, in bytes, that the file can occupy.
		/// </summary>
		public static readonly int MaxSize = 2048;
		/// <summary>
		/// Is the number of bytes to allocate for each block representation.
		/// </summary>
		public static readonly int BlockSize = 32;

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }

		/// <summary>
		/// Get or set how many DoorGroups is on this CardLinkDataFile.
		/// NOTE: For Card Reader module use only!
		/// </summary>
		[XmlIgnore]
		public int NumberOfDoorGroups  { get { return _NumberOfDoorGroups; } set { _NumberOfDoorGroups = value; } }

		/// <summary>
		/// Get or set how many SingelRights is on this CardLinkDataFile.
		/// NOTE: For Card Reader module use only!
		/// </summary>
		[XmlIgnore]
		public int NumberOfSingleRights { get { return _NumberOfSingleRights; } set { _NumberOfSingleRights = value; } }

		/// <summary>
		/// Get or set how many ReservationRights is on this CardLinkDataFile.
		/// NOTE: For Card Reader module use only!
		/// </summary>
		[XmlIgnore]
		public int NumberOfReservationRights { get { return _NumberOfReservationRights; } set { _NumberOfReservationRights = value; } }

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates a new instance of the <see cref="DesFireCardLinkDataFile"/> type.
		/// </summary>
		public DesFireCardLinkDataFile() { }

		/// <summary>
		/// Instantiates a new instance of the <see cref="DesFireCardLinkDataFile"/> type.
		/// </summary>
		/// <param name="size">How many bytes in size the file contents will occupy.</param>
		public DesFireCardLinkDataFile(int size)
		{
			// The range is checked before rounding, and 2048 is a multiple of 32, so the rounded
			// size never exceeds MaxSize.
			if (size < MinSize || size > MaxSize) throw new ArgumentOutOfRangeException("size");

			// Rounds up to a whole block, for example 100 becomes (100 / 32 + 1) * 32 = 4 * 32 =
			// 128, while 96 stays 96.
			if (size % BlockSize != 0) this._Size = (size / BlockSize + 1) * BlockSize; // If size is not divisable by the block size, calculate next block size to fit.
			else this._Size = size;

			// The counters start at zero whatever the size is.
			this._NumberOfDoorGroups = 0;
			this._NumberOfSingleRights = 0;
			this._NumberOfReservationRights = 0;
		}

		/// <summary>
		/// Copies the counters directly because they are not part of the base copy or of Equals.
		/// </summary>
		private DesFireCardLinkDataFile(DesFireCardLinkDataFile source) : base(source)
		{
			this._Size = source.Size;

			this._NumberOfDoorGroups = source._NumberOfDoorGroups;
			this._NumberOfSingleRights = source._NumberOfSingleRights;
			this._NumberOfReservationRights = source._NumberOfReservationRights;

		}

		#endregion

		#region Methods

		/// <summary>
		/// The counters are copied, but Equals does not compare them.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireCardLinkDataFile(this);
		}

		#endregion
	}
}
