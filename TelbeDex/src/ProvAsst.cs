/*
 * Holds an order number and Int64 order date. It also has two pairs of Int64 bounds (Wef and Wet),
 * the second pair with its own bExtendProvAsst flag, all under int ids iPAId and iCDId.
 */
using System;

namespace TelbeDex
{
    public class ProvAsst
    {
        public int iPAId { get; set; }
        public int iCDId { get; set; }
        public bool bProvAsst { get; set; }
        public string sOrderNo { get; set; }
        public Int64 iOrderDate { get; set; }
        public Int64 iProvAsstWef { get; set; }
        public Int64 iProvAsstWet { get; set; }
        public bool bExtendProvAsst { get; set; }
        public Int64 iExtProvAsstWef { get; set; }
        public Int64 iExtProvAsstWet { get; set; }
    }
}
