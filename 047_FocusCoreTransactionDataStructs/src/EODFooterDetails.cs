namespace Focus.CoreTransaction.DataStructs
{
    public class EODFooterDetails
    {
    }
}
