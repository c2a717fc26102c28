/*
 * Holds a key option paired with its fingerprint bytes, with no checks on either value.
 */
using Symelor.Garlenor.DTO.MediaApplications.Data;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class UserKeyFingerprint
    {
        public DTO.MediaApplications.Data.LegicSecuritySettings.KeyOption KeyOption { get; set; }

        public List<byte> Fingerprint { get; set; }
    }
}
