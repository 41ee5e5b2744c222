// Stand-in for Excel's COM automation: a workbook of an Excel that can't be started here.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        public Workbook()
        {
            Sheets = new Dictionary<string, Worksheet> { { "Sheet1", new Worksheet() } };
            ActiveSheet = Sheets["Sheet1"];
        }

        public Dictionary<string, Worksheet> Sheets { get; private set; }
        public Worksheet ActiveSheet { get; private set; }
    }
}
