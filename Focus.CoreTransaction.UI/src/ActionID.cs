namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The rights the stock reconciliation screen tests when it opens (LoadActions: the screen's
    /// action ids the user holds): reconcile, export, post the vouchers. No source gives their
    /// numbers: numbered on after Actions'.
    /// </summary>
    public enum ActionID
    {
        Reconciliation = Actions.LoadStockInGrid + 1,
        Export,
        PostBatchVoucher
    }
}
