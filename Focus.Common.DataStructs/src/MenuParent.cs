namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The screen (iScreenId) an alert or menu entry belongs to within its module.
    /// </summary>
    public enum MenuParent
    {
        /// <summary>The credit-limit definition of accounts (011 stores its alerts under screen 14).</summary>
        CreditLimitAccounts = 14,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Invoice = 16,
    }
}
