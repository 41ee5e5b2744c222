// Stand-in for Excel's COM automation: the open workbooks of an Excel that can't be started here.
namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        public Workbook Add(object Template)
        {
            return new Workbook();
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null, object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            throw new System.Runtime.InteropServices.COMException("Excel is not installed on this machine.");
        }
    }
}
