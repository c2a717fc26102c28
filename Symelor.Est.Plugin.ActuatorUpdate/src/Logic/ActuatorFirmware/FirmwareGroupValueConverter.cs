using System;
using System.Globalization;
using System.Windows.Data;

namespace Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware
{
    /// <summary>
    /// Groups the packages by the programmer folder their group names, so packages of the
    /// computer and of the programmer fall into the same groups.
    /// </summary>
    public class FirmwareGroupValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string group = value as string;

            return (group != null && group.Length > 4) ? group.Substring(0, 4) : group;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
