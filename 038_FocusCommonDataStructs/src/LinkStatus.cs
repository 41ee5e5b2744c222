namespace Focus.Common.DataStructs
{
    public enum LinkStatus
    {

    }
}
