using System;
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    /// <summary>
    /// The json lock service right definition.
    /// </summary>
    internal class JsonLockerLockServiceBlock
    {
        /// <summary>
        /// Gets or sets the service function.
        /// </summary>
        /// <value>
        /// The service function.
        /// </value>
        [JsonProperty(Order = 11, PropertyName = "serviceFunction")]
        public byte ServiceFunction { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance if bolt box can be opened.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can open; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(Order = 12, PropertyName = "canOpen")]
        public bool CanOpen { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance bolt box can be closed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can close; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(Order = 13, PropertyName = "canClose")]
        public bool CanClose { get; set; }

        /// <summary>
        /// Gets or sets the time profile number.
        /// </summary>
        /// <value>
        /// The time profile number.
        /// </value>
        [JsonProperty(Order = 14, PropertyName = "timeProfileNumber")]
        public int TimeProfileNumber { get; set; }

        /// <summary>
        /// Gets or sets the group or door number.
        /// </summary>
        /// <value>
        /// The group or door number.
        /// </value>
        [JsonProperty(Order = 15, PropertyName = "groupOrDoorNumber")]
        public ushort? GroupOrDoorNumber { get; set; }
    }
}
