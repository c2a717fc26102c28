/*
 * Holds the service part of a card link on a medium: its type, administration domain, and lists of
 * blacklist and locker-lock service blocks.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonCardLinkService
    {
        [JsonProperty(Order = 11, PropertyName = "cardLinkType")]
        public string CardLinkType { get; set; }

        [JsonProperty(Order = 12, PropertyName = "administrationDomain")]
        public byte AdministrationDomain { get; set; }

        /// <summary>
        /// Both block lists start empty, so an instance with no blocks serializes them as empty
        /// arrays.
        /// </summary>
        [JsonProperty(Order = 13, PropertyName = "serviceBlacklistBlocks")]
        public List<JsonBlacklistServiceBlock> ServiceBlacklistBlocks = new List<JsonBlacklistServiceBlock>();

        [JsonProperty(Order = 14, PropertyName = "serviceLockerlockBlocks")]
        public List<JsonLockerLockServiceBlock> ServiceLockerlockBlocks = new List<JsonLockerLockServiceBlock>();
    }
}
