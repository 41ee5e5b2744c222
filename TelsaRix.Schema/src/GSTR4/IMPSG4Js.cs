/*
 * Flat, unvalidated record pairing an import-of-services invoice with one line's rate, taxable
 * value, IGST and cess as doubles; like ImpSItm it has no CGST or SGST field.
 */
using System;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class IMPSG4Js
    {
        public int VType { get; set; }
        public String flag { get; set; }
        public String inum { get; set; }
        public String idt { get; set; }
        public double val { get; set; }
        public String pos { get; set; }
        public String sply_ty { get; set; }
        public double rt { get; set; }        
        public double txval { get; set; }
        public double iamt { get; set; }
        public double csamt { get; set; }
    }
}
