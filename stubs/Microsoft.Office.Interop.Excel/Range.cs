// Stand-in for Excel's COM automation: a range of cells with its value, formatting and borders.
namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        public Range()
        {
            Interior = new Interior();
            Font = new Font();
        }

        public object Value2 { get; set; }
        public object FormulaR1C1 { get; set; }
        public object NumberFormat { get; set; }
        public object HorizontalAlignment { get; set; }
        public object VerticalAlignment { get; set; }
        public Interior Interior { get; private set; }
        public Font Font { get; private set; }

        /// <summary>
        /// Gives this same range, where Excel gives the range's columns.
        /// </summary>
        public Range Columns
        {
            get { return this; }
        }

        public Range EntireRow
        {
            get { return this; }
        }

        /// <summary>
        /// Does nothing here; so do Merge, AutoFit and BorderAround.
        /// </summary>
        public object Insert(object Shift, object CopyOrigin = null)
        {
            return null;
        }

        public object Merge()
        {
            return null;
        }

        public object AutoFit()
        {
            return null;
        }

        public object BorderAround(object LineStyle, XlBorderWeight Weight, XlColorIndex ColorIndex, object Color)
        {
            return null;
        }
    }
}
