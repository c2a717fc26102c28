using System;
namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain
{
    /// <summary>
    /// DataTransferObject for the MetaData.
    /// </summary>
    internal class Meta
    {
        /// <summary>
        /// Gets or sets the version of this file.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public int version { get; set; }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        /// <value>
        /// The creation time of the file.
        /// </value>
        public DateTime created { get; set; }
    }
}
