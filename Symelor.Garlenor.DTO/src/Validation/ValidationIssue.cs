using System;

namespace Symelor.Garlenor.DTO.Validation
{
    /// <summary>
    /// One finding of a validation: how severe, what, and where (property paths and file tags).
    /// </summary>
    [Serializable]
    public class ValidationIssue
    {
        public ValidationSeverity Severity { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The properties concerned, each as a path from the validated object.
        /// </summary>
        public string[] PropertyPaths { get; set; }

        /// <summary>
        /// The tag values of the file blocks concerned.
        /// </summary>
        public ushort[] Tags { get; set; }

        public override string ToString()
        {
            return string.Format(
                "{0}: {1} ({2}; {3})",
                Severity,
                Message,
                PropertyPaths == null ? string.Empty : string.Join(" / ", PropertyPaths),
                Tags == null ? string.Empty : string.Join(" / ", Tags));
        }
    }
}
