namespace Focus.Common.DataStructs
{
    public enum ResDocType
    {

    }
}
