namespace DravaTra.DataStructs
{
    /// <summary>
    /// A voucher's document fields the QC document fields leave aside: its date and its number.
    /// Not in the source: numbered in order.
    /// </summary>
    public enum Doc
    {
        Date,
        MasterNo
    }
}
