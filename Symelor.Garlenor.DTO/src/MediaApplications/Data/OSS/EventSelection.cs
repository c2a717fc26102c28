using Symelor.Garlenor.DTO.Timing;
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// A single event stored on the media.
    /// </summary>
    [Serializable]
    public class EventSelection
    {
        /// <summary>
        /// Gets or sets the time of the event.
        /// </summary>
        public CardLinkDateTime EventTime { get; set; }


        /// <summary>
        /// Gets or sets the door ID.
        /// </summary>
        public int DoorID { get; set; }


        /// <summary>
        /// Gets or sets the event ID.
        /// </summary>
        public int EventID { get; set; }


        /// <summary>
        /// Gets or sets the event info.
        /// </summary>
        public int EventInfo { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="EventSelection"/> class with the current time.
        /// </summary>
        public EventSelection()
        {
            // Defaults to the local current time, not UTC.
            EventTime = (CardLinkDateTime)DateTime.Now;
            DoorID = 0;
            EventID = 0;
            EventInfo = 0;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="EventSelection"/> class.
        /// </summary>
        /// <param name="doorID">The door ID.</param>
        /// <param name="eventTime">The time of the event.</param>
        /// <param name="eventID">The event ID.</param>
        /// <param name="eventInfo">The event info.</param>
        public EventSelection(int doorID, DateTime eventTime, int eventID, int eventInfo)
        {
            EventTime = (CardLinkDateTime)eventTime;
            DoorID = doorID;
            EventID = eventID;
            EventInfo = eventInfo;
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            string text = string.Empty;
            string doorText = DoorID.ToString();

            // Fixed-width columns: DoorID is padded to 14 characters. EventID and EventInfo are
            // uppercase hex with at least two digits, so 10 prints as "0A". Values above 255 print
            // more digits than Serialize stores.
            text += doorText.PadRight(14);
            text += EventTime.ToString() + "   ";
            text += EventID.ToString("X2") + "         ";
            text += EventInfo.ToString("X2");

            return text;
        }
    }
}
