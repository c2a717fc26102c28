using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Only AsDefined follows the configured validation time; Now ignores it and Devalidate
    /// switches validation off.
    /// </summary>
    public enum CardLinkValidationOption : int
    {
        /// <summary>The actuator is immediately released, the CardLink validation time defined in the CardLink Configuration File is ignored. This coresponds to the behaviour of EloDesign firmware 4.0 where no time duration can be specified, the actuator is immediately released after media check.</summary>
        Now               = 0,
        /// <summary>Activation according to Validation Type Field of CardLink Definition, no changes to the actual CardLink settings.</summary>
        AsDefined = 1,
        /// <summary>Deactivation of CardLink validation, no changes to the actual CardLink settings.</summary>
        Devalidate = 2,
        NotValid = Devalidate,
        UseValue = AsDefined,
        ValidationIndex = 3,
        UseBoltBoxTime = 4
    }
}
