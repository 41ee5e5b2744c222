namespace DradeVel.DataStructs
{
    /// <summary>
    /// A column of the selling price book export (GetSellerPriceBookHeaders, GetRateMasterFields):
    /// its caption, the API name of the value and its index (032 GSTController reads the saved mapping as a list of them). Not 007's PriceBookHeader.
    /// </summary>
    public class PriceBookHeader
    {
        public string DisplayColumn { get; set; }
        public string sAPIName { get; set; }
        public int sIndex { get; set; }
    }
}
