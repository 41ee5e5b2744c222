namespace DradeVel.DataStructs
{
    /// <summary>
    /// A voucher's business type as its BusinessTypes field stores it (0 B2B, 1 B2C, 2 EXP, 3 IMP, as 013's preferences list it).
    /// 015's ClsDradeVel.VoucherValidation names it so; 016's GSTR2AW.cs names it BusinessType, GSTR4OfflineW.JsonExcelRowUpdates Businesstype
    /// (an alias line in each).
    /// </summary>
    public enum SelectBusinessTypes
    {
        B2B = 0,
        B2C = 1,
        EXP = 2,
        IMP = 3
    }
}
