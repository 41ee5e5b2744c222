namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// A bill's reference kind (BillAdjustment.iRefType) as 028's bill adjustment compares it:
    /// a new reference 0, an adjustment against a sales invoice 2 (ReferenceType's values).
    /// </summary>
    public enum BillRefType
    {
        NewRef = 0,
        AgstSI = 2,
    }
}
