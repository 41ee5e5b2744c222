/*
 * Flat, unvalidated record carrying CDNUR's note and invoice fields, typ included, beside one
 * line's rate and tax amounts, all held as doubles. Unlike CDNRG4Js it has no rchrg, ctin or cfs
 * field.
 */
using System;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class CDNURG4Js
    {
        public int VType { get; set; }
        public String chksum { get; set; }
        public String flag { get; set; }
        public String typ { get; set; }
        public String ntty { get; set; }
        public String nt_num { get; set; }
        public String nt_dt { get; set; }
        public String p_gst { get; set; }
        public String inum { get; set; }
        public String idt { get; set; }
        public String sply_ty { get; set; }
        public double val { get; set; }        
        public double rt { get; set; }       
        public double txval { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double iamt { get; set; }
        public double csamt { get; set; }
    }
}
