namespace Focus.Masters.UI
{
    /// <summary>
    /// The master types the masters studio names: the account master (1, as the formulas'
    /// "acc." variables read it).
    /// </summary>
    public enum StudioSettings
    {
        Account = 1
    }
}
