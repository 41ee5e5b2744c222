using System.Collections.Generic;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The lists GSTR1W.NoteAndB2CLists builds its note, B2CS and B2CL rows from, and the company setting it
    /// rounds by. No source fills them: they stay empty (the pieces' methods then hand back null)
    /// and RoundOff stays 0 (no rounding).
    /// </summary>
    public partial class GSTR1W
    {
        List<CDNRCDNURInvoices> lstCDNURTransactions = new List<CDNRCDNURInvoices>();
        List<B2BB2CEXPInvoices> lstTransactionsSchema = new List<B2BB2CEXPInvoices>();
        GSTR1WSettings objGSTR1IXVEBEX = new GSTR1WSettings();
    }

    /// <summary>The settings GSTR1W.NoteAndB2CLists reads through objGSTR1IXVEBEX.</summary>
    public class GSTR1WSettings
    {
        public GSTR1WCompany objCompany { get; set; } = new GSTR1WCompany();
    }

    /// <summary>
    /// The company's rounding of GST invoice values as GSTR1W.NoteAndB2CLists reads it: 1 keeps the round-off
    /// amount, 2 also keeps other charges and discount and rounds note values to whole rupees.
    /// </summary>
    public class GSTR1WCompany
    {
        public int RoundOff { get; set; }
    }
}
