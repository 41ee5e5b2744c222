/*
 * Three plain values: two int ids and a field name string.
 */
namespace TelbeDex
{
    public class GSTCustomization
    {
        public int iCustId { get; set; }
        public int iReportType { get; set; }
        public string sFocusFieldName { get; set; }
    }
}
