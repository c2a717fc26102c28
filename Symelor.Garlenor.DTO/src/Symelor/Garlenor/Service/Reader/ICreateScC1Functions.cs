using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Making a security card of kind 1.
    /// </summary>
    public interface ICreateScC1Functions
    {
        void CreateScC1(Media media, LegicCardConfiguration configuration, List<byte> stamp);
    }
}
