namespace DradeVel.DataStructs
{
    /// <summary>
    /// An e-way bill's supply type as the voucher's eTransType field stores it and as the e-way bill
    /// SMS names it (its name is the SMS code), in the order of BLPreferences.GetEWayBillETransType:
    /// 0 none, 1–9 outward, 10–16 inward.
    /// </summary>
    public enum ETransType
    {
        NA = 0,
        OSUP = 1,
        OEXP = 2,
        OJOB = 3,
        OSCD = 4,
        ORNK = 5,
        OFOU = 6,
        OEOF = 7,
        OLNS = 8,
        OOTH = 9,
        ISUP = 10,
        IIMP = 11,
        ISCD = 12,
        IJWR = 13,
        ISLR = 14,
        IEOF = 15,
        IOTH = 16
    }
}
