namespace Focus.Common.DataStructs
{
    public enum GroupType
    {
    }
}
