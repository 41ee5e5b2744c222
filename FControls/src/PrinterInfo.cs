namespace FControls
{
    /// <summary>
    /// The page a grid is printed on: its size, orientation, unit and margins.
    /// </summary>
    public class PrinterInfo
    {
        public PrinterInfo()
        {
            Margin = new PrinterMargin();
        }

        public double PageWidth { get; set; }
        public double PageHeight { get; set; }
        public View View { get; set; }
        public Unit Unit { get; set; }
        public PrinterMargin Margin { get; set; }
    }
}
