using System;
using System.ServiceModel;
using Symelor.Garlenor.DTO.Enumerations;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
	/// <summary>
	/// Represents the base data file configuration for a DESfire chip.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles.DesFireBasicFile))]
	[XmlInclude(typeof(DesFireIdentificationFile))]
	[XmlInclude(typeof(DesFireTraceBackFile))]
	[XmlInclude(typeof(DesFireCardLinkDataFile))]
	[XmlInclude(typeof(DesFireActuatorStatusFile))]
	[XmlInclude(typeof(DesFireFreeSelectionFile))] 
    [XmlInclude(typeof(DesFireBiometricFile))]
	public abstract class DesFireDataFile : DesFireFile, IDesFireDataCreateApplicationSettings
	{
		/// <summary>
		/// Gets or sets how many bytes in size the file contents occupy.
		/// </summary>
		public abstract int Size { get; set; }

		/// <summary>
		/// Determine whether the specified <see cref="DesFireDataFileType"/> is equal to the current <see cref="DesFireDataFile"/>.
		/// </summary>
		/// <param name="desFireFile">The <see cref="DesFireDataFileType"/> to compare with the current <see cref="DesFireDataFile"/>.</param>
		/// <returns>True if the <see cref="DesFireDataFileType"/> is equal to the current <see cref="DesFireDataFile"/>.</returns>
		public override bool Equals(DesFireFile desFireFile)
		{
			// A record file or any other non-data file is never equal to a data file.
			DesFireDataFile source = desFireFile as DesFireDataFile;
			if (source == null) return false;
			// The size is compared before the base fields because it is the cheapest difference to
			// rule out.
			if (this.Size != source.Size) return false;

			return base.Equals(desFireFile);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireDataFile"/>.
		/// </summary>
		protected DesFireDataFile() { }
		/// <summary>
		/// Initializes a new instance of the <see cref="DesFireDataFile"/> class copying data from an existing <see cref="DesFireDataFile"/>.
		/// </summary>
		/// <param name="source">A <see cref="DesFireDataFile"/> object to copy the data from.</param>
		protected DesFireDataFile(DesFireDataFile source) : base(source)
		{
			// This calls the virtual Size override before the derived constructor body runs, so
			// derived setters must not depend on derived fields being set yet.
			this.Size = source.Size;
		}
	}
}
