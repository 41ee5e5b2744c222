// Stand-in for Excel's COM automation: the font of a range.
namespace Microsoft.Office.Interop.Excel
{
    public class Font
    {
        public object Color { get; set; }
        public object Size { get; set; }
        public object Underline { get; set; }
    }
}
