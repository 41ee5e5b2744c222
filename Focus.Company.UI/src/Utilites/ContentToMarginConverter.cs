/*
 * Builds a margin from a ContentPresenter's rendered height: its ActualHeight becomes a negative
 * right margin, so a height of 20 yields Thickness(0, 0, -20, 0). Converting back always throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Focus.Company.UI.Utilites
{
    public class ContentToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new Thickness(0, 0, -((ContentPresenter)value).ActualHeight, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
