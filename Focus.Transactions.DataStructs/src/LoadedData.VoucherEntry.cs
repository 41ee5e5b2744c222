namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// LoadedData's piece: the loaded document row as the voucher entry matches it against a body
    /// row's LData (Head: the document's transaction, Body: its row), and whether the row takes
    /// part in the footer calculation (then the extra rows keep its finance suspension).
    /// </summary>
    public partial class LoadedData
    {
        public long Head
        {
            get { return transactionId; }
            set { transactionId = value; }
        }

        public int Body
        {
            get { return BodyId; }
            set { BodyId = value; }
        }

        public bool UseForCalculation { get; set; }
    }
}
