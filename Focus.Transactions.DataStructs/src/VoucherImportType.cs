namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// How ImportTransactions treats a voucher whose number already stands: add it as new or
    /// overwrite the one that stands.
    /// </summary>
    public enum VoucherImportType
    {
        AddNew = 0,
        Overwrite = 1
    }
}
