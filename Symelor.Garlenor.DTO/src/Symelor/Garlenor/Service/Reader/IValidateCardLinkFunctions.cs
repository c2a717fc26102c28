using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Timing;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Validating and devalidating the CardLink data of a medium.
    /// </summary>
    public interface IValidateCardLinkFunctions
    {
        void DeValidateCardLink(ContextBase context, Media media);
        void ValidateCardLink(ContextBase context, Media media);
        void ValidateCardLink(ContextBase context, Media media, CardLinkDateTime cardLinkDateTime);
    }
}
