/*
 * One-way converter that formats a List<byte> as text with a formatting extension method chosen by
 * the converter parameter. A null value, or any value that is not a List<byte>, gives an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Shared.Wpf.ValueConverter
{
    public class ListOfByteToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A byte[] or any other collection type fails this cast and ends in the empty
                // string.
                var data = value as List<byte>;
                if (data != null)
                {
                    // The parameter must match a method name exactly. A null, non-string or
                    // unknown parameter falls through to ToHexStringBigEndian.
                    if (parameter != null && parameter.Equals("ToHexStringDebugBigEndian"))
                        return data.ToArray().ToHexStringDebugBigEndian();
                    if (parameter != null && parameter.Equals("ToHexStringSpacedBigEndian"))
                        return data.ToArray().ToHexStringSpacedBigEndian();
                    if (parameter != null && parameter.Equals("ToHexStringBigEndian"))
                        return data.ToArray().ToHexStringBigEndian();
                    if (parameter != null && parameter.Equals("ToHexStringLittleEndian"))
                        return data.ToArray().ToHexStringLittleEndian();
                    if (parameter != null && parameter.Equals("ToDecimalStringBigEndian"))
                        return data.ToArray().ToDecimalStringBigEndian();
                    if (parameter != null && parameter.Equals("ToDecimalByteStringBigEndian"))
                        return data.ToArray().ToDecimalByteStringBigEndian();
                    if (parameter != null && parameter.Equals("ToDecimalByteStringDebugBigEndian"))
                        return data.ToArray().ToDecimalByteStringDebugBigEndian();
                    
                    return data.ToArray().ToHexStringBigEndian();
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that write back from the target throw here, so use it one-way only.
            throw new NotImplementedException();
        }
    }
}
