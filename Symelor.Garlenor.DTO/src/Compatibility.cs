using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// This class delivers a complete list of all available compatibilities.<br/>
    /// Every additional compatibility that has to be checked MUST be added in
    /// this enumeration.<br/>
    /// </summary>
    public static class Compatibility
    {
        /// <summary>
        /// Compatibility criterion for PD1370 and PD1364.<br/>
        /// </summary>
        public static readonly PD1364CompatibleAttribute PD1364 = new PD1364CompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and PD1460.<br/>
        /// </summary>
        public static readonly PD1460CompatibleAttribute PD1460 = new PD1460CompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and Media.<br/>
        /// </summary>
        public static readonly MediaCompatibleAttribute Media = new MediaCompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and LEGIC Media.<br/>
        /// </summary>
        public static readonly LegicMediaCompatibleAttribute LegicMedia = new LegicMediaCompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and Elolegic.<br/>
        /// </summary>
        public static readonly ElolegicCompatibleAttribute Elolegic = new ElolegicCompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and Elostar.<br/>
        /// </summary>
        public static readonly ElostarCompatibleAttribute Elostar = new ElostarCompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and BWEB9108.<br/>
        /// </summary>
        public static readonly Bweb9108CompatibleAttribute Bweb9108 = new Bweb9108CompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and BELRETIX.<br/>
        /// </summary>
        public static readonly BelreTixCompatibleAttribute BelreTix = new BelreTixCompatibleAttribute();
        /// <summary>
        /// Compatibility criterion for PD1370 and CHW4000.<br/>
        /// </summary>
        public static readonly CHW4000CompatibleAttribute CHW4000 = new CHW4000CompatibleAttribute();
    }

    /// <summary>
    /// This class is the base class for all compatibility attributes.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public class CompatibilityAttribute : Attribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for PD1364 and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class PD1364CompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for PD1460 and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class PD1460CompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for Media and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class MediaCompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for LEGIC Media and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class LegicMediaCompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for Elolegic and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class ElolegicCompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for Elostar and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class ElostarCompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for BWEB9108 and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class Bweb9108CompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for BELRETIX and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class BelreTixCompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This class is the compatibility attributes class for CHW4000 and PD1370.<br/>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class CHW4000CompatibleAttribute : CompatibilityAttribute
    {
    }

    /// <summary>
    /// This is the base class for all compatibility checks.<br/>
    /// </summary>
    [Serializable]
    public abstract class MappingCompatibleAttribute : Attribute
    {
        /// <summary>
        /// Checks if the source object is compatible the required <see cref="Compatibility">compatibilities</see>.<br/>
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <returns>Returns true if the source object is compatible the required compatibilities.</returns>
        public abstract bool IsCompatible(object source);
    }
}
