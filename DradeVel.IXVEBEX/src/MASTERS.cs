using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The master types SetSalDate creates accounts and products under (MasterTypes' ids).
    /// </summary>
    public enum MASTERS
    {
        ID_LEDGER = MasterTypes.Account,
        ID_PRODUCT = MasterTypes.Product
    }
}
