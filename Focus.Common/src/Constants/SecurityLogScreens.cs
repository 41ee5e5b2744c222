namespace Focus.Common.Constants
{
    /// <summary>
    /// The screen (ScreenId) a security log entry names; 011's credit limit by category logs its
    /// window. No source gives the ids: numbered in order.
    /// </summary>
    public enum SecurityLogScreens
    {
        CreditLimitWindow = 1
    }
}
