namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The kind of vouchers 006's outbox lists reload after a hold, reject or send: the normal
    /// ones, handed as the page to read (GetOutboxTransactions counts pages from 1). No source
    /// gives the number.
    /// </summary>
    public enum TransactionType
    {
        Normal = 1
    }
}
