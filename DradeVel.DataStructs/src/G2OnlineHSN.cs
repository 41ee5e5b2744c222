namespace DradeVel.DataStructs
{
    /// <summary>
    /// The GSTR-1 screen's names for the HSN row's quantity and taxable value.
    /// </summary>
    public partial class G2OnlineHSN
    {
        public double Qty { get => TotalQuantity; set => TotalQuantity = value; }
        public double Taxable { get => TaxableValue; set => TaxableValue = value; }
    }
}
