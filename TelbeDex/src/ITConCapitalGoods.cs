/*
 * Pairs an Int64 date value with a double percentage under two int ids; the double is binary
 * floating point, unlike the decimal amounts elsewhere.
 */
using System;

namespace TelbeDex
{
    public class ITConCapitalGoods
    {
        public int iITCId { get; set; }
        public int iCDId { get; set; }
        public Int64 Wefdt { get; set; }
        public double fPerofTax { get; set; }
        
    }
}
