namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Flags of a user's login status (mSec_Users.iStatus): a locked account has bit 2 set.
    /// </summary>
    public enum Logins
    {
        Locked = 2
    }
}
