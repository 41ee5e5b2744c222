/*
 * ProvAsst holds, per company iCDId, an on/off flag, an order number and date, a Wef and Wet pair
 * and an extended pair, each date as a long with a string twin. ProvAsstProducts lists master
 * items against a ProvAsst by the shared iPAId, with a checked flag.
 */
namespace DradeVel.DataStructs
{
    public class ProvAsst
    {
        public int iPAId { get; set; }
        public int iCDId { get; set; }
        public bool bProvAsst { get; set; }
        public string sOrderNo { get; set; }
        public long iOrderDate { get; set; }
        public string sOrderDate { get; set; }
        public long iProvAsstWef { get; set; }
        public string sProvAsstWef { get; set; }
        public long iProvAsstWet { get; set; }
        public string sProvAsstWet { get; set; }
        public bool bExtendProvAsst { get; set; }
        public long iExtProvAsstWef { get; set; }
        public string sExtProvAsstWef { get; set; }
        public long iExtProvAsstWet { get; set; }
        public string sExtProvAsstWet { get; set; }

    }

    public class ProvAsstProducts
    {
        public int iPId { get; set; }
        public int iMasterId { get; set; }
        public int iPAId { get; set; }
        public string sName { get; set; }
        public bool IsChecked { get; set; }
    }
}
