namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The credit management screens a security log entry names (ScreenId). No stored id is given
    /// by the source; numbered in order.
    /// </summary>
    public enum Screen
    {
        PostInterest = 1
    }
}
