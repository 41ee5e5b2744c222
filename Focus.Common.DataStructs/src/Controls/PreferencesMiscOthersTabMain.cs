namespace Focus.Common.DataStructs.Controls
{
    /// <summary>
    /// The POS masters' miscellaneous preferences (PreferenceCategories.MasterPOS): whether the
    /// postings go in the local currency (010's day end then posts its lines in
    /// Focus.Pos.UI.ProxyLayer.LocalCurrency at its rate). Numbered from 1; no source gives it.
    /// </summary>
    public enum PreferencesMiscOthersTabMain
    {
        TransactionCurrency = 1
    }
}
