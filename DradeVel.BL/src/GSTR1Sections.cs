using System.Collections.Generic;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// A period's GSTR-1 rows by section, as BLReturnsOnline.GetR1Sections sorts the vouchers (the
    /// lists 015's GSTR-1 screen uploads and shows): the invoices by B2B, B2CL, export and B2CS, the
    /// nil-rated, exempted and non-GST lines apart; the sales notes by registered (CDNR),
    /// unregistered large or export (CDNUR) and the rest, reported with the B2CS rows; the advances
    /// received and adjusted; the documents issued (one a voucher); the delivery-note and unregistered-dealer reverse-charge mappings for
    /// the documents-issued section.
    /// </summary>
    public class GSTR1Sections
    {
        public List<TelbeDex.B2BB2CEXPInvoices> B2B { get; set; } = new List<TelbeDex.B2BB2CEXPInvoices>();
        public List<TelbeDex.B2BB2CEXPInvoices> B2CL { get; set; } = new List<TelbeDex.B2BB2CEXPInvoices>();
        public List<TelbeDex.B2BB2CEXPInvoices> EXP { get; set; } = new List<TelbeDex.B2BB2CEXPInvoices>();
        public List<TelbeDex.B2BB2CEXPInvoices> B2CS { get; set; } = new List<TelbeDex.B2BB2CEXPInvoices>();
        public List<TelbeDex.B2BB2CEXPInvoices> Exempt { get; set; } = new List<TelbeDex.B2BB2CEXPInvoices>();
        public List<CDNRCDNURInvoices> CDNR { get; set; } = new List<CDNRCDNURInvoices>();
        public List<CDNRCDNURInvoices> CDNUR { get; set; } = new List<CDNRCDNURInvoices>();
        public List<CDNRCDNURInvoices> CDNB2CS { get; set; } = new List<CDNRCDNURInvoices>();
        public List<TelbeDex.ATInvoices> AT { get; set; } = new List<TelbeDex.ATInvoices>();
        public List<TelbeDex.ATADJInvoices> ATADJ { get; set; } = new List<TelbeDex.ATADJInvoices>();
        public List<VoucherDocs> VoucherDocs { get; set; } = new List<VoucherDocs>();
        public List<VoucherMapping> DeliveryNotes { get; set; } = new List<VoucherMapping>();
        public List<VoucherMapping> PurReverseChargeURDealer { get; set; } = new List<VoucherMapping>();
    }
}
