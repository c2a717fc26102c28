using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Represents a folder structure of programmer folder /files starting with the root folder.
    /// </summary>
    public class ProgrammerDirectory
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is root.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is root; otherwise, <c>false</c>.
        /// </value>
        public bool IsRoot { get; set; }

        /// <summary>
        /// Gets or sets the sub folders.
        /// </summary>
        /// <value>
        /// The sub folders.
        /// </value>
        public List<ProgrammerDirectory> SubDirectories { get; set; }

        /// <summary>
        /// Gets or sets the files.
        /// </summary>
        /// <value>
        /// The files.
        /// </value>
        public List<ProgrammerFile> Files { get; set; }

        /// <summary>
        /// Adds the directory information.
        /// </summary>
        /// <param name="infoText">The information text.</param>
        /// <param name="level">The level.</param>
        private void AddDirectoryInfo(StringBuilder infoText, int level)
        {
            // Depth-first: each subdirectory is printed and fully expanded before the next, and at
            // every level subdirectories come before files. Null lists are skipped.
            if (SubDirectories != null)
            {
                foreach (ProgrammerDirectory directory in SubDirectories)
                {
                    AddIndent(infoText, level);
                    infoText.Append("└-[");
                    infoText.Append(directory.Name);
                    infoText.AppendLine("]");
                    // Children are one level deeper, which adds one "|  " guide to their indent.
                    directory.AddDirectoryInfo(infoText, level + 1);
                }
            }

            if (Files != null)
            {
                foreach (ProgrammerFile file in Files)
                {
                    AddIndent(infoText, level);
                    infoText.Append("└-o ");
                    infoText.AppendLine(file.Name);
                }
            }
        }

        /// <summary>
        /// Adds the indent.
        /// </summary>
        /// <param name="infoText">The information text.</param>
        /// <param name="level">The level.</param>
        private void AddIndent(StringBuilder infoText, int level)
        {
            // Level 1 gives a single space and level 3 gives " |  |  "; each level past the first
            // adds one guide column.
            infoText.Append(" ");

            for (int i = 0; i < level - 1; i++)
            {
                infoText.Append("|  ");
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Returns null when Name is unset.
            return Name;
        }

        /// <summary>
        /// Gets the directory and file structure.
        /// </summary>
        /// <returns></returns>
        public string GetDirectoryAndFileStructure()
        {
            // The root's own name is never printed; its contents start at level 1, directly under
            // "[ROOT]".
            StringBuilder directoryStructure = new StringBuilder("[ROOT]");
            directoryStructure.AppendLine();
            AddDirectoryInfo(directoryStructure, 1);

            if (Logger.IsOn)
            {
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, directoryStructure.ToString());
            }

            return directoryStructure.ToString();
        }
    }
}
