/*
 * Inverts a boolean for one-way WPF bindings, such as enabling a control while a flag is false.
 * The value is unboxed directly, so it must be a bool.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Focus.CoreTransaction.UI
{
    #region NegatingConverter
    public class NegatingConverter : IValueConverter
    {
        public object Convert(object value, Type targertType, object Parameter, CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    } 
    #endregion
}
