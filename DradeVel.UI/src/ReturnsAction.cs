namespace DradeVel.UI
{
    /// <summary>
    /// The action taken on a return's invoice, as the GSTR-2B screen shows it from a row's Action
    /// number. The names are BLReturnsFiling's statuses in its order; no source gives their numbers,
    /// so they are numbered in that order from 1: 0 is no action (no name, an empty status), as
    /// BLGSTR2B gives 1 to an invoice already claimed (filed) and 0 to the rest.
    /// </summary>
    public enum ReturnsAction
    {
        Accept = 1,
        Delete,
        Modify,
        Pending,
        Reject
    }
}
