namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// How a voucher is posted, as 008's cheque discounting hands it to Transactions.PostVoucher:
    /// PostOnly, posted without printing or mailing. No source gives the value.
    /// </summary>
    public enum VoucherPostMode
    {
        PostOnly
    }
}
