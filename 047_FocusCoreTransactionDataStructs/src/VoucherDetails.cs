namespace Focus.CoreTransaction.DataStructs
{
    public class VoucherDetails
    {
    }
}
