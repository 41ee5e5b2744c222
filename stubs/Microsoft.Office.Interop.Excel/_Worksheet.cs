// Stand-in for Excel's COM automation: the worksheet interface (cells, a range by its corners) that callers cast a sheet to.
namespace Microsoft.Office.Interop.Excel
{
    public interface _Worksheet
    {
        Worksheet.CellIndexer Cells { get; }
        Worksheet.RangeIndexer Range { get; }
        Range UsedRange { get; }
        Range get_Range(object Cell1, object Cell2);
    }
}
