/*
 * Wraps a list of transponder containers as a serializable object. The list starts empty rather
 * than null, but the setter stores whatever is assigned, including null.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.MediaApplications
{
    [Serializable]
    public class MediaFile
    {
        #region Properties

        private List<TransponderContainer> _TransponderContainers = new List<TransponderContainer>();

        /// <summary>
        /// Gets the container of different formats
        /// </summary>
        public List<TransponderContainer> TransponderContainers
        {
            get { return _TransponderContainers; }
            set { _TransponderContainers = value; }
        }

        #endregion //Properties
    }
}
