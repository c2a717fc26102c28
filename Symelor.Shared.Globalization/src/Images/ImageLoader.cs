/*
 * Loads bitmaps by path and caches each result in a static dictionary keyed by the exact path
 * string. A path is first tried as a file next to the entry assembly, then as an application
 * resource. Exceptions are logged when logging is on, and the method then returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Globalization.Images
{
    public class ImageLoader
    {
        private static Dictionary<string, BitmapImage> LoadedImages { get; set; }

        static ImageLoader()
        {
            LoadedImages = new Dictionary<string, BitmapImage>();
        }

        public static BitmapImage GetImage(string path)
        {
            if (LoadedImages.ContainsKey(path))
            {
                return LoadedImages[path];
            }

            try
            {
                BitmapImage result = null;
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                string resPath = path.Replace('/', '\\');
                // Drops the first character, normally a leading slash, so "/Images/a.png" becomes
                // "Images\a.png". Without this, Path.Combine would treat the rooted second part as
                // absolute and ignore the assembly folder.
                resPath = resPath.Remove(0, 1);
                string filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(entryAssembly.Location), resPath);

                if (File.Exists(filePath))
                {
                    result = new BitmapImage(new Uri(filePath, UriKind.Absolute));
                }
                else
                {
                    // Falls back to a resource packed into the application, using the path as
                    // originally given, with forward slashes.
                    var resourceInfo = Application.GetResourceStream(new Uri(path, UriKind.Relative));
                    if (resourceInfo != null)
                    {
                        result = new BitmapImage();
                        result.BeginInit();
                        result.StreamSource = resourceInfo.Stream;
                        result.EndInit();
                    }
                }
                // A null result is cached as well, so a missing image is not searched for again on
                // later calls with the same path.
                LoadedImages.Add(path, result);
                return result;

            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }
            }

            return null;
        }
    }
}
