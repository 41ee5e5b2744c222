namespace Focus.Common.UI
{
    /// <summary>
    /// The rights (action ids of a menu permission) the voucher print tests: printing, printing
    /// an unauthorised document, reprinting, mailing and changing layouts. No source gives their
    /// ids: numbered from 1.
    /// </summary>
    public enum UserActions
    {
        Print = 1,
        Print_Unauthorised,
        Reprints,
        Email,
        Modify
    }
}
