/*
 * Turns a task group key into header text: the configuration maps it to a language key, which is
 * translated when that translation exists, otherwise the raw group key is shown.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Shared.Components.TaskPerformer.View
{
    public class TaskGroupValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var groupName = value as string;
            var key = ApplicationConfiguration.Instance.GetTaskGroupLanguageKey(groupName);
            if (TranslationManager.ExistsKey(key))
            {
                return TranslationManager.Translate(key);
            }
            return groupName;
        }

        /// <summary>
        /// One-way converter; converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
