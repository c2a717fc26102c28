using System;
using System.ServiceModel;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the Stack file of the card on a DESfire chip.
	/// </summary>
	[Serializable]
	public class DesFireTraceBackFile : DesFireRecordFile
	{
		#region Public Members

		/// <summary>
		/// The minimum number of records this file can contain.
		/// </summary>
		public static readonly int MinNumberOfRecords = 1;

		/// <summary>
		/// The default number of records this file contain.
		/// </summary>
		public static readonly int DefaultNumberOfRecords = 61;

		/// <summary>
		/// The maximum number of records this file can contain.
		/// </summary>
		public static readonly int MaxNumberOfRecords = 1000;

		/// <summary>
		/// A static instance of the <see cref="DesFireFileSpecification"/> type used by this file type.
		/// </summary>
		public static DesFireFileSpecification Specifications = DesFireFileSpecification.FileSpecifications[typeof(DesFireTraceBackFile)];

		/// <summary>
		/// Gets the file's <see cref="DesFireFileSpecification"/> instance.
		/// </summary>
		protected override DesFireFileSpecification InstanceSpecifications { get { return Specifications; } }

		/// <summary>
		/// Gets how many bytes in size each record occupy.
		/// </summary>
		public override int RecordSize { get { return 8; } }

		/// <summary>
		/// Gets or sets how many records this file can contain.
		/// </summary>
		public override int NumberOfRecords { get { return _NumberOfRecords; } set { _NumberOfRecords = value; } }
		/// <summary>
		/// The parameterless constructor sets this to DefaultNumberOfRecords.
		/// </summary>
		private int _NumberOfRecords;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireTraceBackFile"/> class.
		/// </summary>
        public DesFireTraceBackFile() { _NumberOfRecords = DefaultNumberOfRecords; }
	    /// <summary>
	    /// The base copy constructor does not copy NumberOfRecords, so it is copied here.
	    /// </summary>
	    private DesFireTraceBackFile(DesFireTraceBackFile source) : base(source)
        {
            // The record size is fixed at 8, so a file of 61 records holds 61 * 8 = 488 bytes.
            _NumberOfRecords = source.NumberOfRecords;
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="DesFireTraceBackFile"/> class setting the record file's number of records.
		/// </summary>
		/// <param name="numberOfRecords">How many records the file will contain.</param>
		public DesFireTraceBackFile(int numberOfRecords)
		{
			// Both bounds are inclusive, so 1 to 1000 records are accepted.
			if (numberOfRecords < MinNumberOfRecords || numberOfRecords > MaxNumberOfRecords) throw new ArgumentOutOfRangeException("numberOfRecords");
			
            // The setter, unlike this constructor, accepts any value.
            this._NumberOfRecords = numberOfRecords;
		}

		#endregion

		#region Methods

        /// <summary>
        /// Copies through the private constructor so that the record count is kept.
        /// </summary>
        internal override DesFireFile CreateCopy()
        {
            return new DesFireTraceBackFile(this);
        }

        #endregion
	}
}
