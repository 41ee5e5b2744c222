namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// FieldProperties' piece: a footer column's VAT kind (0: no VAT; a deduction with no VAT
    /// posted to a second account clears the row's quantity) and whether the column only
    /// contributes to the footer (it is not spread back onto the first body row).
    /// </summary>
    public partial class FieldProperties
    {
        public byte VATType { get; set; }

        public bool FooterContribution { get; set; }
    }
}
