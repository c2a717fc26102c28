using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;


namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Attribute class that represents the classes used for file type mapping.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes",
			Justification = "Somehow a base class for custom attributes shouldn't be sealed!")]
    [Serializable]
    public class ActuatorFileMappingAttribute: MappingCompatibleAttribute
    {
        /// <summary>
        /// The file types handled in the mapping.
        /// </summary>
        public FileType[] FileTypes { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileTypes">The file types handled.</param>
        public ActuatorFileMappingAttribute(params FileType[] fileTypes)
        {
            // A null params array becomes empty, and IsCompatible then always returns false.
            FileTypes = fileTypes ?? new FileType[] {};
        }

        /// <summary>
        /// Determines whether the specified provided source object is compatible and 
        /// which can be handled by the current attribute.
        /// </summary>
        /// <param name="source">The source.</param>
        public override bool IsCompatible(object source)
        {
            // An attribute with no file types matches nothing.
            if (FileTypes.Length == 0)
            {
                return false;
            }

            var fileBase = source as ActuatorFileBase;
            // Accepts either a whole file, using its header, or a bare header; a file whose header
            // is null falls through to the attribute check.
            var fileHeader = (fileBase == null) ? source as ActuatorHeader : fileBase.Header;
            
            if (fileHeader != null)
            {
                return FileTypes.Contains(fileHeader.FileType);                
            }

            // Anything without a header is matched by its own mapping attribute, and all of its
            // file types must be in this set.
            var attributes = (ActuatorFileMappingAttribute[])source.GetType().GetCustomAttributes(GetType(), false);

            // Requires exactly one attribute; with none or with several, the source does not
            // match.
            return (attributes.Length == 1) && attributes[0].FileTypes.All(fileType => FileTypes.Contains(fileType));
        }
    }
}
