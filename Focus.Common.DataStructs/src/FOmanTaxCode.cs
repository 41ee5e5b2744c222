namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FOmanTaxCode: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum FOmanTaxCode
    {
        OutsideScope = 1,
        TaxExempted = 2,
        ZeroRate = 3,
    }
}
