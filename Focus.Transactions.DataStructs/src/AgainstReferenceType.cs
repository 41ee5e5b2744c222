namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// A bill's reference kind (BillAdjustment.iRefType) as 028's bill adjustment compares it:
    /// on account 1, against a reference 2, a miscellaneous adjustment 3 (ReferenceType's
    /// values); a TDS reference takes the free 4 (no source gives it).
    /// </summary>
    public enum AgainstReferenceType : byte
    {
        OnAccount = 1,
        AgainstRef = 2,
        MiscAdj = 3,
        TDS = 4,
    }
}
