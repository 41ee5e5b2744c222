namespace Focus.CoreTransaction.DataStructs
{
    public class OtherEODDetails
    {
    }
}
