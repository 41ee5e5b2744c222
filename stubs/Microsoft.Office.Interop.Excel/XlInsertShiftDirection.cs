// Stand-in for Excel's COM automation: which way cells move when a row or cells are inserted.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlInsertShiftDirection
    {
        xlShiftDown = -4121,
        xlShiftToRight = -4161
    }
}
