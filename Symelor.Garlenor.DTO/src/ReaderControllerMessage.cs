/*
 * Message from a reader controller: a numeric code, text and timestamp, formatted for logging by
 * ToString.
 */
using Symelor.Shared.Common.Timing;
using System;
using System.Text;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class ReaderControllerMessage
    {
        public DateTime MessageTimeStamp { get; set; }

        public int MessageCode { get; set; }

        public string MessageText { get; set; }

        /// <summary>
        /// Leaves MessageTimeStamp at default(DateTime), unlike the other constructor.
        /// </summary>
        public ReaderControllerMessage()
        {

        }

        public ReaderControllerMessage(int messageCode, string messageText)
        {
            this.MessageCode = messageCode;
            this.MessageText = messageText;
            // The value from TimeStamp.Now is cast to DateTime at construction, so it records when
            // the message was built.
            this.MessageTimeStamp=(DateTime)TimeStamp.Now;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="ReaderControllerMessage"/>.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="ReaderControllerMessage"/>.</returns>
        public override string ToString()
        {
            // The timestamp uses the current culture's default format. A code of 42 with text
            // "Ready" yields "<timestamp>; Messagecode: 42 ; Ready".
            var returnValue = new StringBuilder(this.MessageTimeStamp.ToString());
            returnValue.Append("; Messagecode: ");
            returnValue.Append(this.MessageCode);
            returnValue.Append(" ; ");
            returnValue.Append(this.MessageText);

            return returnValue.ToString();
        }
    }
}
