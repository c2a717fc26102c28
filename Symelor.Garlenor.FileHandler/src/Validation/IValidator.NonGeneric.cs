using Symelor.Garlenor.DTO.Validation;

namespace Symelor.Garlenor.FileHandler.Validation
{
    /// <summary>
    ///     Internal interface of GARLENOR validation components.
    /// </summary>
    /// <internal />
    internal interface IValidator
    {
        /// <summary>
        ///     Validates an object.
        /// </summary>
        /// <param name="obj">The object containing the information.</param>
        /// <param name="validationResult">The validation result. Should be filled with validation notifications.</param>
        void Validate(object obj, ref ValidationResult validationResult);
    }
}
