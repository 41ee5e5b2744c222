namespace Focus.CoreTransaction.DataStructs
{
    public class Summary
    {
    }
}
