/*
 * Converts a boolean binding value to a Visibility for WPF: true shows the element and false
 * collapses it, so it takes no layout space. The value is unboxed directly, so it must be a bool.
 * Only one-way conversion is supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
namespace Focus.CoreTransaction.UI
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        //Convert method is used to access on boolean datatype//
        public object Convert(object value, Type targertType, object Parameter, CultureInfo culture)
        {
            return ((bool)value ? Visibility.Visible : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only source-to-target conversion is supported, so a two-way binding that pushes a
            // value back fails here.
            throw new NotSupportedException();
        }
    }   
}
