namespace Focus.Common.DataStructs
{
    public enum AccountTypes
    {

    }
}
