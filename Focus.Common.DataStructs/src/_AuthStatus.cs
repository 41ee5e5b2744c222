namespace Focus.Common.DataStructs
{
    public enum _AuthStatus
    {
        Authorized,
        Authorised = Authorized,
        // 008's budget rows (iStatus): pending, rejected, stopped; approved as authorized, none as pending;
        // no source gives the numbers: numbered on.
        Pending = Authorized + 1,
        Rejected,
        Stopped,
        Approved = Authorized,
        None = Pending,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Authentic = 7,
        Cancelled = 8,
        SuspendAtFA = 9,
        // 006's inter-company postings: a line authorized (as Authorized) or not yet (as Pending)
        Auth = Authorized,
        UnAuthorise = Pending,
        // 028's posting details: a row put on hold (left out of the postings shown); numbered on
        Hold = 10,
        // 028's voucher print: a deleted line (its suspended net is left out); numbered on
        Deleted = 11,
    }
}
