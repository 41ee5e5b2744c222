// Stand-in for Excel's COM automation: the application interface (its workbooks and settings) that callers hold Excel by.
namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        Workbooks Workbooks { get; }
        int ODBCTimeout { get; set; }
        bool Interactive { get; set; }
        bool DisplayAlerts { get; set; }
        void Quit();
    }
}
