// Stand-in for Excel's COM automation: the workbook interface (its sheets, save under a name, close) of an Excel that can't be started here.
namespace Microsoft.Office.Interop.Excel
{
    public interface _Workbook
    {
        Sheets Sheets { get; }
        Worksheet ActiveSheet { get; }
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }
}
