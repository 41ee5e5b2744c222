namespace DradeVel.DataStructs
{
    /// <summary>
    /// An e-way bill's transaction type, as the voucher's header stores it and the e-way bill popup
    /// lists it: regular (1), bill to–ship to (2), bill from–dispatch from (3), both (4).
    /// </summary>
    public enum EWBTransType
    {
        regular = 1,
        shipToBillTo = 2,
        billFromDispatchFrom = 3,
        billToShipToBilFromDispFrom = 4,
        // 015's ClsDradeVel's names: bill to - ship to, bill from - dispatch from (a sales credit
        // note reads them the other way) and the combination
        BillToDispatchFrm = shipToBillTo,
        BillFrmDispatchTo = billFromDispatchFrom,
        CombBillFrmDispatchTo = billToShipToBilFromDispFrom
    }
}
