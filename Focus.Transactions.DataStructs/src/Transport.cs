namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Where a voucher is posted from, as 008's cheque discounting hands it to
    /// Transactions.PostVoucher: Local, this server. No source gives the value.
    /// </summary>
    public enum Transport
    {
        Local
    }
}
