using System;
using System.Collections.Generic;
using System.Reflection;
using Symelor.Garlenor.DTO.Validation;

namespace Symelor.Garlenor.FileHandler.Validation
{
    /// <summary>
    /// Entry point of the validation of the objects written to or read from GARLENOR files. The
    /// validators are found like the converters: every class in this assembly with a parameterless
    /// constructor that implements IValidator&lt;T&gt; validates the objects of type T.
    /// </summary>
    internal static class ActuatorValidator
    {
        private static readonly object _SyncRoot = new object();
        private static readonly Dictionary<Type, List<IValidator>> _ValidatorsByType = new Dictionary<Type, List<IValidator>>();

        /// <summary>
        /// Validates the object and throws a ValidationException if an error is found.
        /// </summary>
        public static void Validate(object obj)
        {
            ValidationResult validationResult = null;
            Validate(obj, ref validationResult);
            if (validationResult.HasErrors)
            {
                throw new ValidationException(validationResult);
            }
        }

        /// <summary>
        /// Validates the object and adds the issues found to the result, which is created if null.
        /// </summary>
        public static void Validate(object obj, ref ValidationResult validationResult)
        {
            ValidationResult.EnsureNotNull(ref validationResult);
            if (obj == null)
            {
                return;
            }

            foreach (var validator in GetValidators(obj.GetType()))
            {
                validator.Validate(obj, ref validationResult);
            }
        }

        /// <summary>
        /// Adds one issue about a property of target, read from or written to the block of tag.
        /// </summary>
        public static void AddIssue(ref ValidationResult validationResult, ValidationSeverity severity, object target, string property, Tag tag, string message)
        {
            ValidationResult.EnsureNotNull(ref validationResult);
            if (validationResult.Issues == null)
            {
                validationResult.Issues = new List<ValidationIssue>();
            }

            validationResult.Issues.Add(new ValidationIssue
            {
                Severity = severity,
                Message = message,
                PropertyPaths = new[] { target == null ? property : target.GetType().Name + "." + property },
                Tags = tag == null ? null : tag.TagPath
            });
        }

        private static List<IValidator> GetValidators(Type type)
        {
            lock (_SyncRoot)
            {
                if (!_ValidatorsByType.TryGetValue(type, out var validators))
                {
                    validators = new List<IValidator>();
                    var validatorInterface = typeof(IValidator<>).MakeGenericType(type);
                    foreach (var validatorType in Assembly.GetExecutingAssembly().GetTypes())
                    {
                        if (validatorType.IsClass && !validatorType.IsAbstract && !validatorType.IsGenericType &&
                            validatorInterface.IsAssignableFrom(validatorType) &&
                            validatorType.GetConstructor(Type.EmptyTypes) != null)
                        {
                            validators.Add((IValidator)Activator.CreateInstance(validatorType));
                        }
                    }

                    _ValidatorsByType.Add(type, validators);
                }

                return validators;
            }
        }
    }
}
