using System;

namespace Symelor.Garlenor.DTO.Validation
{
    /// <summary>
    /// Thrown where an object cannot be used because its validation found errors.
    /// </summary>
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationResult ValidationResult { get; private set; }

        public ValidationException(ValidationResult validationResult)
            : base("Validation failed:" + Environment.NewLine + Convert.ToString(validationResult))
        {
            ValidationResult = validationResult;
        }
    }
}
