using System;
namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.TraceBackFile
{
    /// <summary>
    /// a data transfer object for the single entry of a TraceBack.
    /// </summary>
    internal class JsonTraceBackEntry
    {
        /// <summary>
        /// Gets or sets the event code.
        /// </summary>
        /// <value>
        /// The event code.
        /// </value>
        public byte eventCode { get; set; }

        /// <summary>
        /// Gets or sets the date time.
        /// </summary>
        /// <value>
        /// The date time.
        /// </value>
        public DateTime dateTime { get; set; }

        /// <summary>
        /// Gets or sets the uid as string.
        /// </summary>
        /// <value>
        /// The uid.
        /// </value>
        public string uid { get; set; }

        /// <summary>
        /// Gets or sets the media technology.
        /// </summary>
        /// <value>
        /// The media technology.
        /// </value>
        public byte mediaTechnology { get; set; }

        /// <summary>
        /// Gets or sets the source as string.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public string source { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the battery is low.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the is battery is low; otherwise, <c>false</c>.
        /// </value>
        public bool isBatteryLow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the media has a clock error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the media has clock error; otherwise, <c>false</c>.
        /// </value>
        public bool hasClockError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the lock is open or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the bolt is open; otherwise, <c>false</c>.
        /// </value>
        public bool? isBoltOpen { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the pinpad battery low.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the pinpad battery low; otherwise, <c>false</c>.
        /// </value>
        public bool isPinPadBatteryLow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the access was with a pin.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the access was with pin; otherwise, <c>false</c>.
        /// </value>
        public bool isWithPin { get; set; }
    }
}
