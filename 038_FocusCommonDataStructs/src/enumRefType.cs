namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A bill reference's kind (iRefType of tCore_Refrn_), as the queries and the bill adjustment
    /// write them: 0 a new reference, 1 on account, 2 an adjustment against a reference (the cross
    /// reference that 013's RCM payments join).
    /// </summary>
    public enum enumRefType
    {
        CrossRef = 2
    }
}
