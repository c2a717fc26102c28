/*
 * Holds a list of TimeStamp values with a Persistent flag, plus a ToString that renders the list
 * for inspection.
 */
using System;
using System.Collections.Generic;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.SecurityChip
{
    [Serializable]
    public class SiteKeyTimeStamps
    {
        private List<TimeStamp> _TimeStamps;
        private bool _Persistent;

        public bool Persistent
        {
            get { return _Persistent; }
            set { _Persistent = value; }
        }

        public List<TimeStamp> TimeStamps
        {
            get { return _TimeStamps; }
            set { _TimeStamps = value; }
        }

        /// <summary>
        /// Starts with an empty list, so callers can add entries straight away.
        /// </summary>
        public SiteKeyTimeStamps ()
        {
            _TimeStamps = new List<TimeStamp>();
        }

        public override string ToString ()
        {
            // The setter accepts null, so both a null list and an empty list yield the same fixed
            // text.
            if (_TimeStamps == null || _TimeStamps.Count == 0)
            {
                return "SiteKeyTimeStamps is empty";
            }
            else
            {
                string siteKeyTimeStamps = "SiteKeyTimeStamps contents:";

                foreach (TimeStamp ts in _TimeStamps)
                {
                    // Each entry goes on its own line after the header; for example, two stamps
                    // give three lines.
                    siteKeyTimeStamps += "\n" + ts.ToString();
                }
                return siteKeyTimeStamps;
            }
        }

    }
}
