/*
 * Flat, unvalidated row joining TXOS_Data's flag with one txos line's rate, turnover and CGST and
 * SGST amounts as doubles.
 */
using System;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class TXOSG4Js
    {
        public String flag { get; set; }
        public double rt { get; set; }        
        public double trnovr { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
    }
}
