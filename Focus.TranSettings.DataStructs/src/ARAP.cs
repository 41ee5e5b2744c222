namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the receivables/payables category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum ARAP
    {
        ReceivableTag,
        PayableTag,
        // 011's credit limits: the account's limits used, the limits by FA tag, approval by FA tag,
        // and whether an approved change is permanent; numbered on.
        UseAccountCreditLimits,
        UseFATagsForCreditLimits,
        CREDITLIMITAPPROVEDBYFATAGWISE,
        CREDITLIMITCHANGEPERMANENT
    }
}
