/*
 * Keeps a programmer file's name, path, full name, modification time and raw bytes in plain
 * settable properties, and renders itself as "path/name" for display.
 */
using System;


namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Used to store a programmer file information.
    /// </summary>
    public class ProgrammerFile
    {
        public string Name
        {
            get;
            set;
        }
        public string Path
        {
            get;
            set;
        }
        public string FullFileName
        {
            get;
            set;
        }
        public DateTime Modified
        {
            get;
            set;
        }
        /// <summary>
        /// Internal, so only code in this assembly can read or set the bytes.
        /// </summary>
        internal byte[] Data
        {
            get;
            set;
        }

        /// <summary>
        /// Path "cards" and Name "a.bin" give "cards/a.bin"; a null or empty Name gives just the
        /// Path.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(this.Name))
            {
                return this.Path;
            }

            return string.Format("{0}/{1}", this.Path, this.Name);
        }
    }
}
