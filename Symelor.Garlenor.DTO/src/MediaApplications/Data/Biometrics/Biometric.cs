using System;

using Symelor.Garlenor.Common.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Biometrics
{
    /// <summary>
    /// Abstract base class for biometrics
    /// </summary>
    [Serializable]
    public abstract class Biometric
    {
        /// <summary>
        /// Serializes a biometric
        /// </summary>
        /// <param name="mediaTechnology">The used media technology is needed for determining the supported serialized data size</param>
        /// <returns>Serialized biometric</returns>
        public abstract byte[] Serialize(MediaTechnology mediaTechnology);
    }
}
