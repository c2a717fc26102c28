using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Site key packets and the masters made from them.
    /// </summary>
    public interface ISiteKeyFunctions
    {
        /// <summary>
        /// Two reads of a site key packet by index, both returning raw bytes.
        /// </summary>
        byte[] ReadSpecifiedSiteKeyPacket(ContextBase context, Media media, int index);
        byte[] ReadSiteKeyPacket(ContextBase context, Media media, int index);
        /// <summary>
        /// Packets and fingerprints are both given as dictionaries keyed by int.
        /// </summary>
        void CreateProgrammingMaster(ContextBase context, Media media, Dictionary<int, byte[]> siteKeyPackets, Dictionary<int, byte[]> siteKeyFingerPrints, UID parentUid);
        void CreateKca(ContextBase context, Media media);
        void SetSiteKeyPacket(ContextBase context, int index, byte[] specifiedEncryptedSiteKeyPacket);
    }
}
