namespace DradeVel.Suggestions
{
    /// <summary>
    /// The masters whose names the GST pages ask for by master type (no source holds the list):
    /// the sub-ledger is master type 50, as the other pages ask ClsTriggersW.GetMasterName for it.
    /// </summary>
    public enum ECompSuggestion
    {
        eCloseSubledgerlist = 50
    }
}
