using System;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications
{
    /// <summary>
    /// Pairs a technology and its RF standard with the data and configuration used for that format.
    /// </summary>
    [Serializable]
    public class TransponderContainer
    {
        #region Properties

        /// <summary>
        /// Gets/Sets the card format
        /// </summary>
        public TxpTechnologyType Technology { get; set; }

        /// <summary>
        /// Gets/Sets the rf standard of the technology that is part of the container
        /// </summary>
        public string RfStandard { get; set; }

        /// <summary>
        /// Gets/Sets the data container
        /// </summary>
        public MediaDataContext DataContext { get; set; }

        /// <summary>
        /// Gets/Sets the card configuration
        /// </summary>
        public CardConfiguration Configuration { get; set; }

        #endregion //Properties
    }
}
