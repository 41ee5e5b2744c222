// Stand-in for Excel's COM automation: a workbook of an Excel that can't be started here.
namespace Microsoft.Office.Interop.Excel
{
    public class Workbook : _Workbook
    {
        public Workbook()
        {
            Sheets = new Sheets();
            ActiveSheet = new Worksheet();
            Sheets.Add("Sheet1", ActiveSheet);
        }

        public Sheets Sheets { get; private set; }
        /// <summary>The same sheets (Excel gives both names).</summary>
        public Sheets Worksheets { get { return Sheets; } }
        public Worksheet ActiveSheet { get; private set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            throw new System.Runtime.InteropServices.COMException("Excel is not installed on this machine.");
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
        }
    }
}
