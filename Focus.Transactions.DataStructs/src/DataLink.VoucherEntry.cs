namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// DataLink's piece: which document of the link the entry stands for (1: the base document
    /// whose reference the voucher entry opens).
    /// </summary>
    public partial class DataLink
    {
        public int DocId { get; set; }
    }
}
