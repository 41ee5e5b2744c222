namespace Focus.Transactions.DataStructs
{
    public enum MessagesToUI
    {

    }
}
