namespace DradeVel.UI
{
    /// <summary>
    /// The transport mode Ship-ODC of the voucher's TransMode field (6, as 013's BLPreferences.EWayBillFieldsCreation lists it).
    /// </summary>
    public enum EWayBillTransMode
    {
        ShipODC = 6
    }
}
