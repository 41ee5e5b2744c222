/*
 * Per-company percentage of tax, fPerofTax as a double, with a Wefdt date as both long and string.
 */
namespace DradeVel.DataStructs
{
    public class ITConCapitalGoods
    {
        public int iITCId { get; set; }
        public int iCDId { get; set; }
        public long Wefdt { get; set; }
        public string sWefdt { get; set; }
        public double fPerofTax { get; set; }
    }
}
