namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The letter-of-credit screens a security log entry names (ScreenId); no source gives the ids:
    /// numbered on from Screen's.
    /// </summary>
    public enum Screens
    {
        LetterOfCredit = 2,
        LCUtilization,
        /// <summary>011's credit-limit request (a request deleted); numbered on.</summary>
        Credit_limit_Request
    }
}
