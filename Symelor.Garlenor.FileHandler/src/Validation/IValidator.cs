using Symelor.Garlenor.DTO.Validation;

namespace Symelor.Garlenor.FileHandler.Validation
{
    /// <summary>
    ///     Internal interface of GARLENOR validation components.
    /// </summary>
    /// <internal />
    internal interface IValidator<T> : IValidator
    {
        /// <summary>
        ///     Validates an object.
        /// </summary>
        /// <param name="obj">The object to validate.</param>
        /// <param name="validationResult">The result that represents the notifications.</param>
        void Validate(T obj, ref ValidationResult validationResult);
    }
}
