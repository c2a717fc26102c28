using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Reading the medium on the reader and its data.
    /// </summary>
    public interface IReadFunctions
    {
        Media GetMedia(ContextBase context);
        void SetGetMediaOptions(ContextBase context, bool readCID, bool readCardLink);
        CID ReadCID(ContextBase context, Media media);
        T Read<T>(ContextBase context, Media media) where T : class;
        byte[] ReadSerializedData(ContextBase context, byte dataStructureType, byte[] stamp, int fileId, uint? offset);
    }
}
