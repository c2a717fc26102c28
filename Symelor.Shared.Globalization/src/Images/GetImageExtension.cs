/*
 * XAML markup extension that turns a path written in markup into a bitmap by handing it to
 * ImageLoader.GetImage whenever a value is requested.
 */
using System.Windows.Markup;
using System;

namespace Symelor.Shared.Globalization.Images
{
    public class GetImageExtension : MarkupExtension
    {
        [ConstructorArgument("Path")]
        public string Path { get; set; }

        public GetImageExtension(string path)
        {
            Path = path;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ImageLoader.GetImage(Path);
        }
    }
}
