namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Screen ids of the credit screens' audit entries (the letters-of-credit summary and the release list); numbered on from Screens'.
    /// </summary>
    public enum eScreenIds
    {
        LCSummary = Screens.LCUtilization + 1,
        ReleaseLC
    }
}
