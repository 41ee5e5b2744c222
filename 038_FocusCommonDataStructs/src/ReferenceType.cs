namespace Focus.Common.DataStructs
{
    public enum ReferenceType
    {

    }
}
