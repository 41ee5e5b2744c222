namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The screen (ScreenId) a security log entry of a module names; 011's credit profile logs its
    /// screen under the transactions module. No source gives the ids: numbered in order.
    /// </summary>
    public enum LogScreensMenuWise
    {
        CreditManagement = 1
    }
}
