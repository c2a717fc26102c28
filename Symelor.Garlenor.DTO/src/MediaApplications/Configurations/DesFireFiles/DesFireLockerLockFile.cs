using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the BackUpDataFile holding the reservation lock/unlock commands from the door towards the lockers on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireLockerLockFile : DesFireDataFile
	{
		#region production Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireLockerLockFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// Defaults to 32 bytes and the setter has no bounds check.
		/// </summary>
		private int _Size = 32;

		#endregion

		#region Constructors

		/// <summary>
		/// The size is copied by the DesFireDataFile copy constructor.
		/// </summary>
		private DesFireLockerLockFile(DesFireLockerLockFile source) : base(source) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireLockerLockFile"/> class setting the file specifications default values.
		/// </summary>
		public DesFireLockerLockFile()
		{
		}		
		
		#endregion

		#region Methods

		/// <summary>
		/// The copy keeps this type, which shares its specification values with
		/// DesFireFreeSelectionFile.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireLockerLockFile(this);
		}

		#endregion	
	}
}
