// Stand-in for Excel's COM automation: vertical alignments (Excel's values).
namespace Microsoft.Office.Interop.Excel
{
    public enum XlVAlign
    {
        xlVAlignTop = -4160,
        xlVAlignCenter = -4108
    }
}
