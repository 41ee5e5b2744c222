namespace DradeVel.DataStructs
{
    /// <summary>
    /// The master type a party's GST details are kept on (BL_General.GetMasterTagFieldValue's tag):
    /// the account master 1 or, with sub-ledgers on GST, the sub-ledger master 50 (the tag column
    /// iTag50 the GST queries join, see GLTags).
    /// </summary>
    public enum MaintainBy
    {
        Accounts = 1,
        SubLedger = 50
    }
}
