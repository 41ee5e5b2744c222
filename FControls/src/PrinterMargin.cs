namespace FControls
{
    /// <summary>
    /// The four margins of a printed page.
    /// </summary>
    public class PrinterMargin
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }
}
