// Stand-in for Excel's COM automation (Microsoft.Office.Interop.Excel.Application): Excel can't be had here, so
// starting it fails as it does on a machine without Excel.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Application : _Application
    {
        public Application()
        {
            throw new COMException("Excel is not installed on this machine.");
        }

        public Workbooks Workbooks { get; private set; }
        public bool Visible { get; set; }
        public int ODBCTimeout { get; set; }
        public bool Interactive { get; set; }
        public bool DisplayAlerts { get; set; }

        public void Quit() { }
    }
}
