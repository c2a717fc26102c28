/*
 * Binds one flag of a flags enum to a bool, with the parameter giving the flag's integer value.
 * ConvertBack rebuilds the enum from the value stored by the last Convert on the same instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Symelor.Shared.Wpf.ValueConverter
{
    public class FlaggedEnumBooleanConverter : IValueConverter
    {
        #region Members

        int _Value;

        #endregion // Members
        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            _Value = (int)value;
            return ((int)value & (int)parameter) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: stored 5, parameter 4, unchecked gives 5 & ~4 = 1.
            if ((bool)value) { _Value |= (int)parameter; }
            else { _Value &= ~(int)parameter; }

            return Enum.ToObject(targetType, _Value);
        }

        #endregion // Methods
    }
}
