/*
 * RF settings for the reader: flag sets for ISO 15693 and ISO 14443A, other settings, and two
 * switches. The constructor supplies the defaults.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class RfidOptions
    {
        public Iso15693Configuration Iso15693Configuration { get; set; }

        public Iso14443AConfiguration Iso14443AConfiguration { get; set; }

        public OtherRfConfiguration OtherRfConfiguration { get; set; }

        public bool IsLegicRfEnabled { get; set; }

        public bool IsReducedPower { get; set; }

        public RfidOptions()
        {
            // The flags are combined with OR, so each value can hold several options at once. Both
            // ISO standards start enabled with anticollision on.
            Iso15693Configuration = Iso15693Configuration.DataRateHigh | Iso15693Configuration.ModulationFull | Iso15693Configuration.AntiCollisionOn1 | Iso15693Configuration.Enable;
            Iso14443AConfiguration = Iso14443AConfiguration.AntiCollisionOn | Iso14443AConfiguration.Enable;
            // Zero value, so no other RF option is set.
            OtherRfConfiguration = default(OtherRfConfiguration);
            // LEGIC RF starts on, at full power.
            IsLegicRfEnabled = true;
            IsReducedPower = false;
        }
    }
}
