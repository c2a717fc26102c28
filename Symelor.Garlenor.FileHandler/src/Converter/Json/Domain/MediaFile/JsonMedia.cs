/*
 * Names the media file root type; every member it has comes from JsonMediaFile.
 */
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{

    internal class JsonMedia : JsonMediaFile
    {
    }
}
