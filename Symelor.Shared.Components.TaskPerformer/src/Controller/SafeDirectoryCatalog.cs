/*
 * Builds a MEF catalog from every .dll under a directory and its subdirectories, wrapping each
 * file in an AssemblyCatalog and keeping only those that export at least one part inside one
 * AggregateCatalog, which Parts exposes. Type-load failures are logged per file and the scan goes
 * on, so every file is tried before one FileLoadException reports the directory as failed; any
 * other exception ends the constructor at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Components.TaskPerformer.Controller
{
    public class SafeDirectoryCatalog : ComposablePartCatalog
    {
        #region Fields

        /// <summary>
        /// Holds only the assembly catalogs that yielded parts; filled once in the constructor.
        /// </summary>
        private readonly AggregateCatalog _Catalog;

        #endregion

        #region Parts

        public override IQueryable<ComposablePartDefinition> Parts
        {
            get { return _Catalog.Parts; }
        }

        #endregion

        public SafeDirectoryCatalog(string directory)
        {
            var files = Directory.EnumerateFiles(directory, "*.dll", SearchOption.AllDirectories);
            _Catalog = new AggregateCatalog();
            bool throwException = false;

            foreach (var file in files)
            {
                try
                {
                    var catalog = new AssemblyCatalog(file);

                    // Enumerating Parts inside the try lets load errors from reading the
                    // assembly's types be caught per file; assemblies with zero parts are not
                    // added.
                    if (catalog.Parts.ToList().Count > 0)
                        _Catalog.Catalogs.Add(catalog);
                }
                catch (ReflectionTypeLoadException e)
                {
                    // The throw is deferred so the remaining files are still scanned and logged
                    // before the constructor fails.
                    throwException = true;

                    string loaderExceptions = String.Empty;
                    if (e.LoaderExceptions != null)
                    {
                        foreach (var loaderException in e.LoaderExceptions)
                        {
                            loaderExceptions += loaderException.ToString() + "\n";
                        }
                    }
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "Error while loading dlls from '" + directory + "':\n" + e.ToString()
                            + "\nLoaderExceptions:\n" + loaderExceptions);
                    }
                }
            }

            if (throwException)
            {
                string message = "DirectoryCatalog(" + directory + ") Loading failed!";
                throw new System.IO.FileLoadException(message, directory);
            }
        }
    }
}
