namespace Focus.CoreTransaction.DataStructs
{
    public class StockEntryStruct
    {
    }
}
