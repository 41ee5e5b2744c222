namespace DradeVel.UI
{
    /// <summary>
    /// An e-way bill's transport mode as the voucher's TransMode field stores it (1 Road-Regular, 2 Rail, 3 Air,
    /// as 013's BLPreferences.EWayBillFieldsCreation lists it), named as ClsDradeVel.EWayBillGeneration sends the others (Road, Ship).
    /// </summary>
    public enum TransMode
    {
        Road = 1,
        Rail = 2,
        Air = 3
    }
}
