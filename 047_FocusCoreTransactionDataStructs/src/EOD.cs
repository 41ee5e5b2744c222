namespace Focus.CoreTransaction.DataStructs
{
    public class EOD
    {
    }
}
