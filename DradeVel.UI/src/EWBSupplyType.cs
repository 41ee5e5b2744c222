namespace DradeVel.UI
{
    /// <summary>
    /// An e-way bill's supply type as the voucher's SupplyType field stores it (0 Inward, 1 Outward, as 013's BLPreferences.EWayBillFieldsCreation lists it).
    /// </summary>
    public enum EWBSupplyType
    {
        INWARD = 0,
        OUTWARD = 1
    }
}
