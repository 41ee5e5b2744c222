namespace Focus.Common.DataStructs
{
    public enum RefType
    {

    }
}
