namespace Focus.Common.DataStructs
{
    public enum AdjustBy
    {

    }
}
