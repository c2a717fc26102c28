/*
 * Both Validate overloads only ensure the result object and its Issues list exist. They inspect
 * nothing and add no issue.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;

namespace Symelor.Garlenor.FileHandler.Validation
{
	internal class ActuatorFeedbackValidator : IValidator<ActuatorFeedback>, IValidator
	{
		public void Validate(ActuatorFeedback obj, ref ValidationResult validationResult)
		{
			ValidationResult.EnsureNotNull(ref validationResult);
			// Callers can then append to Issues without null checks.
			if (validationResult.Issues == null)
				validationResult.Issues = new List<ValidationIssue>();
		}

		public void Validate(object obj, ref ValidationResult validationResult)
		{
			ValidationResult.EnsureNotNull(ref validationResult);
			if(validationResult.Issues == null)
				validationResult.Issues = new List<ValidationIssue>();
		}
	}
}
