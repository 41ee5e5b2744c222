/*
 * Formats a bound value as a date using the current culture's short date pattern for one-way
 * display; ConvertBack always returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using OleDb = System.Data.OleDb;
using Focus.Common.DataStructs;
using Focus.Common;

namespace Focus.CoreTransaction.UI
{
    #region
    public class StringConverter : System.Windows.Data.IValueConverter
    {
       /// <summary>
       /// The pattern is read once per converter instance, so a culture change after construction
       /// does not alter the output.
       /// </summary>
       string _format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToString();
        public object Convert(object value, Type TargetType, object Parameter, CultureInfo info)
        {

            return System.Convert.ToDateTime( value).ToString(_format);
        }
        public object ConvertBack(object value, Type TargetType, object Parameter, CultureInfo info)
        {
            return null;
        }
    }
    #endregion
}
