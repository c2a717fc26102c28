using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The card configuration and the LEGIC technologies the reader works with.
    /// </summary>
    public interface ICardConfiguration
    {
        CardConfiguration CardConfiguration { set; }
        CommunicationTechnology LegicCommunicationTechnology { get; set; }
    }
}
