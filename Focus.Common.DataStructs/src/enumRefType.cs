namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A bill reference's kind (iRefType of tCore_Refrn_), as the queries and the bill adjustment
    /// write them: 0 a new reference, 1 on account, 2 an adjustment against a reference (the cross
    /// reference that 013's RCM payments join).
    /// </summary>
    public enum enumRefType
    {
        CrossRef = 2,
        // 028's bill adjustment: a new reference (0) and the on-account row (1, which the window
        // also writes as NONE: a row with no reference)
        NEWREF = 0,
        ONACCOUNT = 1,
        NONE = 1,
    }
}
