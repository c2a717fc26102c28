using System;
using System.ServiceModel;
using Symelor.Garlenor.DTO.Enumerations;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    /// <summary>
    /// Represents the base record file configuration for a DESfire chip.
    /// </summary>
    [Serializable]
    public abstract class DesFireRecordFile : DesFireFile, IDesFireRecordCreateApplicationSettings
    {
        /// <summary>
        /// Gets how many bytes in size each record occupies.
        /// </summary>
        public abstract int RecordSize { get; }

        /// <summary>
        /// Gets or sets how manay records this file will contain.
        /// </summary>
        public abstract int NumberOfRecords { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesFireRecordFile"/> class.
        /// </summary>
		protected DesFireRecordFile() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="DesFireRecordFile"/> class copying data from an existing <see cref="DesFireRecordFile"/>.
        /// </summary>
        /// <param name="source">A <see cref="DesFireRecordFile"/> object to copy the data from.</param>
        protected DesFireRecordFile(DesFireRecordFile source) : base(source) { }

        /// <summary>
        /// Determine whether the specified <see cref="DesFireRecordFile"/> is equal to the current <see cref="DesFireRecordFile"/>.
        /// </summary>
        /// <param name="desFireFile">The <see cref="DesFireRecordFile"/> to compare with the current <see cref="DesFireRecordFile"/>.</param>
        /// <returns>True if the <see cref="DesFireRecordFile"/> is equal to the current <see cref="DesFireRecordFile"/>.</returns>
        public override bool Equals(DesFireFile desFireFile)
        {
            // A data file is never equal to a record file, even if the base fields match.
            DesFireRecordFile source = desFireFile as DesFireRecordFile;
            if (source == null) return false;
            // The record count and record size are compared first; the base fields come after.
            if (this.NumberOfRecords != source.NumberOfRecords || this.RecordSize != source.RecordSize) return false;

            // The base comparison still checks keys, names and access indexes.
            return base.Equals(desFireFile);
        }
    }
}
