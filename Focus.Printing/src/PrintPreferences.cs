using System;

namespace Focus.Printing
{
    /// <summary>
    /// The company's print preferences a print run takes (read by the caller from
    /// cCore_PreferenceVal/Text): zero values as numbers, the numeric separator, booleans, the
    /// default currency, and the file format of the page images ("png" when none is set).
    /// </summary>
    [Serializable]
    public class PrintPreferences
    {
        /// <summary>
        /// 1: a zero value prints as the number; 0: it prints blank (Print.Zeroqty_print).
        /// </summary>
        public int Print_PrintZeroValueAsNumeric { get; set; }

        public int Misc_NumericSeparator { get; set; }

        public int Print_PrintBooleanAs { get; set; }

        public int Misc_DefaultCurrencyId { get; set; }

        /// <summary>
        /// The page images' format and file extension (png, jpg, bmp, gif).
        /// </summary>
        public string FileFormat { get; set; }
    }
}
