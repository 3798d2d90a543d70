/*
 * Converts a MediaPlanPermission flags value to a bool for the one flag passed as the converter
 * parameter, and back. Convert keeps the last value it saw in a field, and ConvertBack sets or
 * clears the parameter flag on that kept value, so ConvertBack depends on an earlier Convert call
 * on the same converter instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MediaIntegration.BL.Models.Enums;

namespace MediaIntegration.Converters
{
    /// <summary>
    /// Конвертер для для параметров прав редактирования медиа плана
    /// </summary>
    public class MediaPlanPermissionsValueConverter : IValueConverter
    {
        private MediaPlanPermission _target;

        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (parameter is null || value is null) return DependencyProperty.UnsetValue;

            var flag = (MediaPlanPermission)parameter;
            _target = (MediaPlanPermission)value;
            // For example, value bits 110 with flag 010 give 010, which is nonzero, so the result
            // is true.
            return (flag & _target) != 0;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (parameter is null || value is null) return DependencyProperty.UnsetValue;

            var flag = (MediaPlanPermission)parameter;
            if ((bool)value)
            {
                _target |= flag;
            }
            else
            {
                _target &= ~flag; // Bitwise removal of flags - confusing... but it works.
            }

            return _target;
        }
    }
}
