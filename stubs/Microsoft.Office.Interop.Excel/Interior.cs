// Stand-in for Excel's COM automation: the fill of a range.
namespace Microsoft.Office.Interop.Excel
{
    public class Interior
    {
        public object Color { get; set; }
    }
}
