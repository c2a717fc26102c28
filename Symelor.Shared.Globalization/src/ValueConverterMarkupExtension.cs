/*
 * Markup extension that returns its own instance from ProvideValue, so a subclass instance serves
 * directly as the markup value.
 */
using System.Windows.Markup;
using System;

namespace Symelor.Shared.Globalization
{
    public class ValueConverterMarkupExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
