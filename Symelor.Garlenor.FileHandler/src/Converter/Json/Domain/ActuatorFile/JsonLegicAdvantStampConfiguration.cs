/*
 * One LEGIC advant stamp configuration in the JSON form, naming file ids, a segment number, an
 * offset and the stamp bytes.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonLegicAdvantStampConfiguration
    {
        /// <summary>
        /// The byte-typed ids range from 0 to 255 and default to 0 when unset.
        /// </summary>
        public byte cardLinkFileId { get; set; }
        public byte actuatorStatusFileId { get; set; }
        public byte identificationFileId { get; set; }
        public byte traceBackFileId { get; set; }
        public byte segmentNumber { get; set; }
        public ushort cardLinkFileOffset { get; set; }
        public byte[] stamp { get; set; }
        public string supportedFileTypes { get; set; }
        public string identificationFileKind { get; set; }

        public bool useStampAsSearchString { get; set; }

        public string cidIndexes { get; set; }
    }
}
