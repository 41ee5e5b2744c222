namespace Focus.Common.DataStructs
{
    public enum ServiceType
    {
        Option
    }
}
