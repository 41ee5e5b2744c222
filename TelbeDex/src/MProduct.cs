namespace TelbeDex
{
    /// <summary>
    /// The member of MProduct (031) that the GST triggers (032's e-way bill lines) set and read and
    /// 031 does not hold: the line's taxable value, from which the tax amounts are worked out at
    /// the product's rates.
    /// </summary>
    public partial class MProduct
    {
        public decimal TaxableValue { get; set; }
    }
}
