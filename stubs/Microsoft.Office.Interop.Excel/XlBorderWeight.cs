// Stand-in for Excel's COM automation: border weights (Excel's values).
namespace Microsoft.Office.Interop.Excel
{
    public enum XlBorderWeight
    {
        xlThin = 2
    }
}
