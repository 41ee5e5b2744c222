namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Where a carton stands (tCore_Cartons.iStatus): not found, packed and in stock, shipped.
    /// No source gives the numbers: in that order from 0.
    /// </summary>
    public enum CartonStatus
    {
        NotFound,
        Packed,
        Dispatched
    }
}
