namespace Focus.QC.DataStructs
{
    /// <summary>
    /// Field ids of the QC preferences (cCore_PreferenceVal, category QualityControl) the code
    /// reads; no source gives them: numbered in order.
    /// </summary>
    public enum QCPreferences
    {
        AcceptCriteria,
        SaveOriginalQuantity
    }
}
