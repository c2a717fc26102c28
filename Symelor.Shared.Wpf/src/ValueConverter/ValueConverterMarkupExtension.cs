/*
 * ProvideValue returns the instance itself, so a derived converter can be written inline in XAML.
 */
using System;
using System.Windows.Markup;

namespace Symelor.Shared.Wpf.ValueConverter
{
    public class ValueConverterMarkupExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
