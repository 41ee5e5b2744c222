// Stand-in for Excel's COM automation: colour indexes (Excel's values).
namespace Microsoft.Office.Interop.Excel
{
    public enum XlColorIndex
    {
        xlColorIndexAutomatic = -4105
    }
}
