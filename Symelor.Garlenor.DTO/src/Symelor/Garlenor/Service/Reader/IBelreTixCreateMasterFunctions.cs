using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Making master media A, B and T.
    /// </summary>
    public interface IBelreTixCreateMasterFunctions
    {
        /// <summary>
        /// Each master type has one form without a stamp and one with a stamp given as a byte list.
        /// </summary>
        void CreateMasterA(Media media);
        void CreateMasterA(Media media, List<byte> stamp);
        void CreateMasterB(Media media);
        void CreateMasterB(Media media, List<byte> stamp);
        void CreateMasterT(Media media);
        void CreateMasterT(Media media, List<byte> stamp);
    }
}
