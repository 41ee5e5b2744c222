namespace TelbeDex
{
    /// <summary>
    /// The member of MAccount (031) that the GST module reads and 031 does not hold: the account's
    /// GST state master id (0 when the account has no GST state).
    /// </summary>
    public partial class MAccount
    {
        public int StateMasterId { get; set; }
    }
}
