/*
 * Reports the outcome of one card link update in a feedback file: card uid and type, time, hash
 * and a text status.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.FeedbackFile
{
    internal class JsonCardLinkUpdateFeedback
    {
        public string uid { get; set; }

        public string uidType { get; set; }

        public DateTime dateTime { get; set; }

        public uint hash { get; set; }

        public string status { get; set; }
    }
}
