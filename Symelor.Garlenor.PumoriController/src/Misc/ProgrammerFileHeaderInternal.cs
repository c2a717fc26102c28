using System;

using FileHandlerBase = Symelor.Garlenor.DTO.Programmer.Content.ProgrammerFileHeader;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Wrapper for the internal file header structure <seealso cref="FileHandlerBase"/>.
    /// Used to extend the structure.
    /// </summary>
    [Serializable]
    class ProgrammerFileHeaderInternal : FileHandlerBase
    {
        /// <summary>
        /// Gets or sets the parent key plan.
        /// </summary>
        /// <value>
        /// The parent key plan.
        /// </value>
        public ProgrammerKeyPlanInternal ParentKeyPlan { get; internal set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Shows only Name and FileName; a null value is rendered by string.Format as empty
            // text.
            return string.Format("Name: {0}; FileName: {1}", Name, FileName);
        }
    }
}
