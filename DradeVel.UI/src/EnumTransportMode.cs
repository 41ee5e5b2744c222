namespace DradeVel.UI
{
    /// <summary>
    /// An e-way bill's transport mode as the voucher's TransMode field stores it (0 NA, 1 Road-Regular, 2 Rail, 3 Air, 4 Ship, 5 Road-ODC, 6 Ship-ODC, as 013's BLPreferences.EWayBillFieldsCreation lists it); INTRANSIT the road ODC (5), which ClsDradeVel checks with the road.
    /// </summary>
    public enum EnumTransportMode
    {
        ROAD = 1,
        RAIL = 2,
        AIR = 3,
        SHIP = 4,
        INTRANSIT = 5
    }
}
