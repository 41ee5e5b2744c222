namespace DravaTra.DataStructs
{
    /// <summary>
    /// The actions of an MRP menu that a role's rights name (mSec role rights: menu id and action
    /// id); 0 is not an action: the alert look-ups take it as "release, issue and production".
    /// </summary>
    public enum Actions
    {
        VIEW = 1,
        RELEASE,
        ISSUE,
        PRODUCTION,
        AUTHORIZE,
        REJECT,
        APPROVE_RELEASE,
        BOM_PROPAGATE
    }
}
