namespace FControls
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Globalization;

    /// <summary>
    /// Converter to be used in the <see cref="Calendar"/>'s <see cref="Style"/>.
    /// </summary>
    public sealed class WeekNumberConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the input value to a value to be put in the output.
        /// </summary>
        /// <param name="values">The values of the binding sources.
        /// The first value is the <see cref="DayOfWeek"/>, the second value is the displayed <see cref="DateTime"/>.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <c>null</c>, the valid <c>null</c> value is used.
        /// </returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // Exactly two bindings are expected: the DayOfWeek and the displayed DateTime.
            if (values.Length != 2)
            {
                throw new ArgumentException("Wrong argument number.");
            }

            if (values[0] is DayOfWeek && values[1] is DateTime)
            {
                DayOfWeek dayOfWeek = (DayOfWeek)values[0];
                DateTime dateTime = (DateTime)values[1];

                // The converter parameter must be an integer string parsed with the invariant
                // culture. A non-string parameter fails the cast, and a non-numeric one fails
                // Parse.
                int parameter_value = Int32.Parse((String)parameter, CultureInfo.InvariantCulture);

                DateTime firstDayOfMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
                // This is the last second of the month. For February 2024 it is 29 February
                // 23:59:59.
                DateTime lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddSeconds(-1);

                // The week rule comes from the binding culture's DateTimeFormat.
                int weekNumber = CalendarDataGenerator.GetWeekNumber(dateTime.Year, dateTime.Month, dayOfWeek, culture.DateTimeFormat.CalendarWeekRule, parameter_value, firstDayOfMonth, lastDayOfMonth);

                if (weekNumber != -1)
                {
                    return weekNumber;
                }
            }

            // Values of other types also yield -1.
            return -1;
        }

        /// <summary>
        /// Unused in the current scenario.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>
        /// <see langword="null"/>.
        /// </returns>
        public Object[] ConvertBack(Object value, Type[] targetType, Object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Converter to be used in the <see cref="Calendar"/>'s <see cref="Style"/>.
    /// </summary>
    public sealed class MonthYearHeaderConverter : IValueConverter
    {
        /// <summary>
        /// Converts the input value to a value to be put in the output.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <c>null</c>, the valid <c>null</c> value is used.
        /// </returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                // A null culture falls back to the thread's current culture.
                if (culture == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }

                if (culture.DateTimeFormat != null)
                {
                    // YearMonthPattern depends on the culture. In en-US, 1 March 2024 gives "March
                    // 2024".
                    return ((DateTime)value).ToString(culture.DateTimeFormat.YearMonthPattern, culture.DateTimeFormat);
                }
            }

            // Any non-DateTime input, including null, gives an empty header.
            return String.Empty;
        }

        /// <summary>
        /// Unused in the current scenario.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>
        /// <see langword="null"/>.
        /// </returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Converter to be used in the <see cref="Calendar"/>'s <see cref="Style"/>.
    /// </summary>
    public sealed class DayHeaderConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts the input value to a value to be put in the output.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <c>null</c>, the valid <c>null</c> value is used.
        /// </returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is DayOfWeek)
            {
                int parameter_value = Int32.Parse((String)parameter, CultureInfo.InvariantCulture);
                // Shifts the day by the parameter modulo 7, so Saturday (6) with parameter 1 gives
                // Sunday (0). A negative sum stays negative under %, so the parameter is expected
                // to be non-negative.
                DayOfWeek result = (DayOfWeek)(((int)value + parameter_value) % 7);

                return result;
            }

            // Non-DayOfWeek input returns null rather than an empty string.
            return null;
        }

        /// <summary>
        /// Unused in the current scenario.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>
        /// <see langword="null"/>.
        /// </returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Converter to be used in the <see cref="Calendar"/>'s <see cref="Style"/>.
    /// </summary>
    public sealed class AbbreviatedDayNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts the input value to a value to be put in the output.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <c>null</c>, the valid <c>null</c> value is used.
        /// </returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is DayOfWeek)
            {
                if (culture == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }

                if (culture.DateTimeFormat != null)
                {
                    // AbbreviatedDayNames starts at Sunday, matching the DayOfWeek numbering used
                    // as the index.
                    return culture.DateTimeFormat.AbbreviatedDayNames[(int)value];
                }
            }

            // Anything other than a DayOfWeek gives an empty string.
            return String.Empty;
        }

        /// <summary>
        /// Unused in the current scenario.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>
        /// <see langword="null"/>.
        /// </returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
