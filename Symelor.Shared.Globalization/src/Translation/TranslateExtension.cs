/*
 * XAML markup extension that does not resolve text at load time. It binds the target one-way to
 * the Value property of a new TranslationData for the key, so the displayed text comes from that
 * object.
 */
using System.Windows.Data;
using System.Windows.Markup;
using System;

namespace Symelor.Shared.Globalization.Translation
{
    public class TranslateExtension : MarkupExtension
    {
        [ConstructorArgument("Key")]
        public string Key { get; set; }

        public TranslateExtension()
        { }
        public TranslateExtension(string key)
        {
            Key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Binding binding = new Binding("Value");
            binding.Source = new TranslationData(Key);
            binding.Mode = BindingMode.OneWay;
            return binding.ProvideValue(serviceProvider);
        }
    }
}
