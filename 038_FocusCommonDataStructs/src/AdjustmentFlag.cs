namespace Focus.Common.DataStructs
{
    public enum AdjustmentFlag
    {

    }
}
