namespace Focus.Common.DataStructs
{
    public enum LinkStatus
    {
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Closed = 0,
        NotClosed = 1,
        Open = 2,
        Partial = 3,
    }
}
