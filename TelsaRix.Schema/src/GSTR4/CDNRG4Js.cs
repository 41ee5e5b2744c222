/*
 * Flat record with no validation attributes that puts a note's numbers, dates and text fields
 * beside one line's rate and tax amounts. The amounts are doubles rather than decimals, so no
 * two-decimal limit applies and a value such as 0.1 is stored inexactly.
 */
using System;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class CDNRG4Js
    {
        public int VType { get; set; }
        public String ctin { get; set; }
        public String cfs { get; set; }
        public String flag { get; set; }
        public String chksum { get; set; }
        public String ntty { get; set; }
        public String nt_num { get; set; }
        public String nt_dt { get; set; }
        public String p_gst { get; set; }
        public String inum { get; set; }
        public String idt { get; set; }
        public String sply_ty { get; set; }
        public double val { get; set; }
        public String rchrg { get; set; }
        public double rt { get; set; }       
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
