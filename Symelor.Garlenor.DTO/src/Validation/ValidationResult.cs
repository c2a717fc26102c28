using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symelor.Garlenor.DTO.Validation
{
    /// <summary>
    /// The issues found while validating or converting an object.
    /// </summary>
    [Serializable]
    public class ValidationResult
    {
        public List<ValidationIssue> Issues { get; set; }

        /// <summary>
        /// True when an issue has the severity Error.
        /// </summary>
        public bool HasErrors
        {
            get { return Issues != null && Issues.Any(issue => issue != null && issue.Severity == ValidationSeverity.Error); }
        }

        public ValidationResult()
        {
            Issues = new List<ValidationIssue>();
        }

        /// <summary>
        /// Creates the result where the caller has none yet.
        /// </summary>
        public static void EnsureNotNull(ref ValidationResult validationResult)
        {
            if (validationResult == null)
            {
                validationResult = new ValidationResult();
            }
        }

        /// <summary>
        /// One issue a line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            if (Issues != null)
            {
                foreach (ValidationIssue issue in Issues)
                {
                    text.AppendLine(Convert.ToString(issue));
                }
            }
            return text.ToString();
        }
    }
}
