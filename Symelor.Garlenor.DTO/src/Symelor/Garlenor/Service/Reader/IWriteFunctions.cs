using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Writing data to the medium on the reader.
    /// </summary>
    public interface IWriteFunctions
    {
        void Write(MediaDataContext context, Media media);
        int WriteSerializedData(ContextBase context, byte dataStructureType, byte[] stamp, int fileId, byte[] data, uint? offset, int? totalBytesToWrite);
    }
}
