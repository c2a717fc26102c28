/*
 * Extends JsonFile for feedback files with the list of card link update results, written at Order
 * 3.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.FeedbackFile
{
    internal class JsonFeedback : JsonFile
    {
        [JsonProperty(Order = 3)]
        public List<JsonCardLinkUpdateFeedback> cardLinkUpdateFeedbacks { get; set; }
    }
}
