// Stand-in for Excel's COM automation: the open workbooks of an Excel that can't be started here.
namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        public Workbook Add(object Template)
        {
            return new Workbook();
        }
    }
}
