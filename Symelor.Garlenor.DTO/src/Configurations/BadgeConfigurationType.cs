/*
 * Two byte codes select the DESFire or Classic badge configuration, and each code also has a
 * shorter alias name.
 */
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.Configurations
{
    [MediaCompatible]
    public enum BadgeConfigurationType : byte
    {
        /// <summary>
        /// Numbering starts at 1.
        /// </summary>
        [MediaCompatible]
        DesfireBadgeConfiguration = 1,
        [MediaCompatible]
        ClassicBadgeConfiguration = 2,
        [MediaCompatible]
        DesFireConfiguration = DesfireBadgeConfiguration,
        [MediaCompatible]
        ClassicConfiguration = ClassicBadgeConfiguration,
    }
}
