namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// A bill-wise row's reference type as BillAdjustment.iRefType stores it (0 new, as
    /// ReferenceType.New).
    /// </summary>
    public enum eReferenceTypes
    {
        NEW = 0
    }
}
