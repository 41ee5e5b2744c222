/*
 * Flattens a B2B receiver, one of its invoices and one set of rate and tax amounts into a single
 * serializable record with no validation attributes, adding VType, flag, chksum and updby. Here
 * opd is an int, while B2BInv holds it as a string, so moving the value between them needs a
 * conversion.
 */
using System;

namespace TelsaRix.Schema.Models.GSTR1
{
    [Serializable]
    public partial class B2BJs
    {
        public int VType { get; set; }
        public string ctin { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string etin { get; set; }
        public string inv_typ { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public string updby { get; set; }
        public string cflag { get; set; }
        public int opd { get; set; }
        public string cfs { get; set; }
        public string irn { get; set; }
        public string irngendate { get; set; }
    }
}
