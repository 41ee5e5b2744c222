namespace Focus.Common.DataStructs
{
    public enum BillStatus
    {

    }
}
