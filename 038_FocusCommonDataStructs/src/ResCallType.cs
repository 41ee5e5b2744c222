namespace Focus.Common.DataStructs
{
    public enum ResCallType
    {

    }
}
