// Stand-in for Excel's COM automation: border line styles (Excel's values).
namespace Microsoft.Office.Interop.Excel
{
    public enum XlLineStyle
    {
        xlContinuous = 1
    }
}
