namespace DradeVel.UI
{
    /// <summary>
    /// How an RCM record was made (iPurPmtType, as ClsDradeVel.OnSaveRCMVoucherData sets it): 0 the item (purchase) path, whose tax goes to each row.
    /// </summary>
    public enum PurPmtMode
    {
        NotApplicable = 0
    }
}
