namespace Focus.Common.DataStructs
{
    public enum ReserveType
    {

    }
}
