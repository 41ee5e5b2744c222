/*
 * Flattens a B2CL place of supply, one of its invoices and one set of rate, taxable value, IGST
 * and cess amounts into one serializable record. It adds VType, flag and chksum and carries no
 * validation attributes.
 */
using System;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR1
{
    [Serializable]
    public partial class B2CLJs
    {
        public int VType { get; set; }
        public string pos { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }

        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string etin { get; set; }

        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
    }
}
