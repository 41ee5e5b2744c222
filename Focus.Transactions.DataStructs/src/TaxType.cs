namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// TaxType: the tax kinds 028's voucher entry screen compares a row's tax type with; no source
    /// gives their numbers: numbered in name order.
    /// </summary>
    public enum TaxType
    {
        Exempt = 1,
        InputExempt = 2,
        ProportionateInput = 3,
        RCM = 4,
        ReverseCharge = 5,
        ZeroRated = 6,
    }
}
