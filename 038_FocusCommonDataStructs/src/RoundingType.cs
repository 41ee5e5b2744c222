namespace Focus.Common.DataStructs
{
    public enum RoundingType
    {

    }
}
