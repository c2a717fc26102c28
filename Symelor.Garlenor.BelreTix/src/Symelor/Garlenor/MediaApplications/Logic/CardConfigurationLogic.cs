using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;

namespace Symelor.Garlenor.MediaApplications.Logic
{
    /// <summary>
    /// Looks segments and user keys up in a LEGIC card configuration and packs the configuration
    /// for storing it on a card.
    /// </summary>
    public class CardConfigurationLogic
    {
        private static readonly object _InstanceLock = new object();
        private static CardConfigurationLogic _Instance;

        private CardConfigurationLogic()
        {
        }

        public static CardConfigurationLogic Instance
        {
            get
            {
                lock (_InstanceLock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new CardConfigurationLogic();
                    }

                    return _Instance;
                }
            }
        }

        /// <summary>
        /// The first configured segment of type T, or the first subdivided segment holding a part of
        /// type T, whose stamp starts with the given stamp (any stamp when null). The offset picks
        /// the part of a subdivided segment (any part when null).
        /// </summary>
        public BaseSegmentType FirstOrDefaultSegment<T>(LegicCardConfiguration configuration) where T : BaseSegmentType
        {
            return FirstOrDefaultSegment<T>(configuration, null, null);
        }

        public BaseSegmentType FirstOrDefaultSegment<T>(LegicCardConfiguration configuration, List<byte> stamp) where T : BaseSegmentType
        {
            return FirstOrDefaultSegment<T>(configuration, stamp, null);
        }

        public BaseSegmentType FirstOrDefaultSegment<T>(LegicCardConfiguration configuration, List<byte> stamp, uint? offset) where T : BaseSegmentType
        {
            if (configuration == null || configuration.Segments == null)
            {
                return null;
            }

            return configuration.Segments.FirstOrDefault(segment => HasStamp(segment, stamp) &&
                (segment is T || HasPart<T>(segment, offset)));
        }

        /// <summary>
        /// The first subdivided segment whose stamp starts with the given stamp and which holds a
        /// part of type T (at the given offset, any when null).
        /// </summary>
        public BaseSegmentType FirstOrDefaultSegmentPartInSubDividedSegment<T>(LegicCardConfiguration configuration, List<byte> stamp, uint? offset) where T : BaseSegmentType
        {
            if (configuration == null || configuration.Segments == null)
            {
                return null;
            }

            return configuration.Segments.FirstOrDefault(segment => HasStamp(segment, stamp) && HasPart<T>(segment, offset));
        }

        /// <summary>
        /// All segments a card ID can be read from.
        /// </summary>
        public List<BaseSegmentType> GetAllIdentificationTypeSegments(LegicCardConfiguration configuration)
        {
            if (configuration == null || configuration.Segments == null)
            {
                return null;
            }

            return configuration.Segments.Where(segment => segment is IdentificationSegment || segment is KGHSegment ||
                segment is AdvantIDSegment || segment is LegicAccessSegment || segment is EDataIdentificationSegment ||
                segment is CustomIdentificationSegment).ToList();
        }

        /// <summary>
        /// The index of the user key whose stamp the segment stamp starts with, or null when there
        /// are no settings or no key fits.
        /// </summary>
        public ushort? GetUserKeyIndex(LegicSecuritySettings legicSecuritySettings, List<byte> stamp)
        {
            if (legicSecuritySettings == null || legicSecuritySettings.Keys == null || stamp == null)
            {
                return null;
            }

            foreach (KeyValuePair<ushort, KeyContainer> key in legicSecuritySettings.Keys)
            {
                if (key.Value != null && key.Value.Stamp != null && key.Value.Stamp.Count > 0 &&
                    key.Value.Stamp.Count <= stamp.Count && stamp.Take(key.Value.Stamp.Count).SequenceEqual(key.Value.Stamp))
                {
                    return key.Key;
                }
            }

            return null;
        }

        public byte[] GetCompressedConfiguration(byte[] configuration)
        {
            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(configuration, 0, configuration.Length);
                }

                return output.ToArray();
            }
        }

        /// <summary>
        /// Unpacks the configuration; bytes behind the packed data (the rest of the segment) are
        /// not read.
        /// </summary>
        public byte[] DecompressConfigData(byte[] data)
        {
            using (var input = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        public LegicCardConfiguration GetLegicCardConfigurationFromXmlDocument(XmlDocument document)
        {
            var serializer = new XmlSerializer(typeof(LegicCardConfiguration));
            using (var reader = new XmlNodeReader(document))
            {
                return serializer.Deserialize(reader) as LegicCardConfiguration;
            }
        }

        private static bool HasStamp(BaseSegmentType segment, List<byte> stamp)
        {
            if (segment == null)
            {
                return false;
            }

            if (stamp == null)
            {
                return true;
            }

            return segment.StampData != null && segment.StampData.Count >= stamp.Count &&
                segment.StampData.Take(stamp.Count).SequenceEqual(stamp);
        }

        private static bool HasPart<T>(BaseSegmentType segment, uint? offset)
        {
            var subDividedSegment = segment as SubDividedSegment;

            return subDividedSegment != null && subDividedSegment.SegmentParts != null &&
                subDividedSegment.SegmentParts.Any(part => part.SegmentType == typeof(T) && (!offset.HasValue || part.Offset == offset.Value));
        }
    }
}
