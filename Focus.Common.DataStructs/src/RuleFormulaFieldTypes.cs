namespace Focus.Common.DataStructs
{
    /// <summary>
    /// RuleFormulaFieldTypes: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum RuleFormulaFieldTypes
    {
        Header = 0x00000001,
        Product = 0x00000002,
    }
}
