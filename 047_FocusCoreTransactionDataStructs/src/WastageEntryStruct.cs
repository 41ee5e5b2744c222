namespace Focus.CoreTransaction.DataStructs
{
    public class WastageEntryStruct
    {
    }
}
