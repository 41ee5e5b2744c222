/*
 * Holds one note row with receiver, document type, place and rate fields in settable properties.
 * Nothing is checked or computed.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelCDNRInvoices
    {
        public string GSTIN { get; set; }
        public string ReceiverName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string DocType { get; set; }
        public string PlaceofSupply { get; set; }
        public string ReverseCharge { get; set; }
        public string NoteSupplyType { get; set; }
        /// <summary>
        /// InvValue is stored as given, not totalled from TaxableValue and Cess.
        /// </summary>
        public double InvValue { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }
}
