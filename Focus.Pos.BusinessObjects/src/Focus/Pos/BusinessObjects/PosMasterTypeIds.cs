/// <summary>
/// Holds the Pos Master type ids declared in the Database.
/// </summary>
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// These values must match the master type ids declared in the database.
    /// </summary>
    public static class PosMasterTypeIds
    {
        public const int EmployeeMasterType = 800;
        public const int EPaymentMasterType = 1117;
    }
}
