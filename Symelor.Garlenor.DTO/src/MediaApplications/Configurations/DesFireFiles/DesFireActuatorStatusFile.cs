using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the BackUpDataFile for storing the status of connected lockers on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireActuatorStatusFile : DesFireDataFile
	{
		#region production Members

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static readonly DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireActuatorStatusFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public override int Size { get { return _Size; } set { _Size = value; } }
		/// <summary>
		/// The default of 32 bytes applies unless a caller sets Size; the setter has no bounds
		/// check.
		/// </summary>
		private int _Size = 32;

		#endregion

		#region Constructors

		/// <summary>
		/// The size reaches the copy through the Size setter called by the DesFireDataFile copy
		/// constructor.
		/// </summary>
		private DesFireActuatorStatusFile(DesFireActuatorStatusFile source) : base(source) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireActuatorStatusFile"/> class setting the file specifications default values.
		/// </summary>
		public DesFireActuatorStatusFile()
		{
		}		
		
		#endregion

		#region Methods

		/// <summary>
		/// The copy keeps this type, so it still uses the Backup file specification.
		/// </summary>
		internal override DesFireFile CreateCopy()
		{
			return new DesFireActuatorStatusFile(this);
		}

		#endregion	
	}
}
