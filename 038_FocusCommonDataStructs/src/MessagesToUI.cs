namespace Focus.Common.DataStructs
{
    public enum MessagesToUI
    {

    }
}
