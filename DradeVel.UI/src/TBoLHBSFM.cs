namespace DradeVel.UI
{
    /// <summary>
    /// The master an e-invoice mapping's value is read from when its sColumn holds a master type: the account (038's MasterType.Account).
    /// </summary>
    public enum TBoLHBSFM
    {
        Account = 1
    }
}
