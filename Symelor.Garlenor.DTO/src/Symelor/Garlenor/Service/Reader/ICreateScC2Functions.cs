using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Making a security card of kind 2.
    /// </summary>
    public interface ICreateScC2Functions
    {
        void CreateScC2(Media media, LegicCardConfiguration configuration, List<byte> stamp);
    }
}
