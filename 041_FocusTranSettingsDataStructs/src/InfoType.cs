namespace Focus.TranSettings.DataStructs
{
    public enum InfoType
    {
    }
}
