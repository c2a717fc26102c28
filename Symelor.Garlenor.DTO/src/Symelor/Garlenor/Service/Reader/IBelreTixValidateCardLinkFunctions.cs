using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Timing;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Validating and devalidating the CardLink data of the segment with a stamp.
    /// </summary>
    public interface IBelreTixValidateCardLinkFunctions
    {
        void DeValidateCardLink(Media media, List<byte> stamp);
        void ValidateCardLink(Media media, List<byte> stamp);
        void ValidateCardLink(Media media, CardLinkDateTime cardLinkDateTime, List<byte> stamp);
        void ValidateCardLink(Media media, CardLinkDateTime cardLinkDateTime, List<byte> stamp, uint? offset);
    }
}
