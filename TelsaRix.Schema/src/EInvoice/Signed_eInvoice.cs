/*
 * Two payload shapes: data as a raw string or as a typed eInvoice_Data, each with an iss string.
 */
namespace TelsaRix.Schema.Models.EInvoice
{
    public class Signed_eInvoice
    {
        public string data { get; set; }
        public string iss { get; set; }
    }
    public class Signed_eInvoiceData
    {
        public eInvoice_Data data { get; set; }
        public string iss { get; set; }
    }
}
