namespace Focus.Common.DataStructs
{
    public enum VTTYPE
    {

    }
}
