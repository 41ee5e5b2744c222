namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// A bill's reference kind (BillAdjustment.iRefType) as 028's bill adjustment compares it:
    /// a new reference 0 (ReferenceType's value).
    /// </summary>
    public enum BiilAdjustmentRefTypes
    {
        NewRef = 0,
    }
}
