/*
 * Links a target name to a mapped field and holds a JSON value as text; all three start null.
 */
namespace TelbeDex
{
    public class ExtraMapping
    {
        public string sEInvoiceName { get; set; }
        public string sFocusMappedField { get; set; }
        public string JsonValue { get; set; }
    }
}
