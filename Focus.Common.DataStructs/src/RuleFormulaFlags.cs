namespace Focus.Common.DataStructs
{
    /// <summary>
    /// RuleFormulaFlags: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum RuleFormulaFlags
    {
        bUdfPreloadFormula = 0x00000001,
    }
}
