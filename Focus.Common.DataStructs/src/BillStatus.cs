namespace Focus.Common.DataStructs
{
    public enum BillStatus
    {
        // the voucher entry screen's names; no source gives their numbers: numbered on
        NotSet = 0,
        Paid = 1,
        Partial = 2,
        Unpaid = 3,
    }
}
