namespace DradeVel.DataStructs
{
    /// <summary>
    /// The masters the GST web pages name by kind: TerritoryM, the sub-ledger master (50) whose own
    /// name the liability pages show in place of "Sub Ledger", as the other pages ask
    /// ClsTriggersW.GetMasterName for master 50.
    /// </summary>
    public enum eTriggers
    {
        TerritoryM = 50
    }
}
