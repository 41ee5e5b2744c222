namespace Focus.Common.DataStructs
{
    /// <summary>
    /// TaxVATGroup: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum TaxVATGroup
    {
        NonResidence = 1,
    }
}
