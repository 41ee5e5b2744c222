namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The master type ids (iMasterTypeId) 011's credit profile asks pCore_GetMasterQueryString for:
    /// the account master (1, MasterType.Account) and the sub-ledger master (50, the id 032's GST
    /// triggers give it).
    /// </summary>
    public enum EnumMasterTypeId
    {
        LEDGER = 1,
        SUBLEDGER = 50
    }
}
