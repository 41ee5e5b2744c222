/*
 * Lists the stages of a bank registration as fixed numbers, from Pending (0) to DeActivate (4).
 */
using System;

namespace Focus.CoreTransaction.DataStructs
{
    #region Bank Registration SPs

    [Serializable]
    public enum BankRegistrationStautus
    {
        Pending = 0,
        Registered = 1,
        Pendingforapproval = 2,
        Failed = 3,
        DeActivate = 4
    }
    #endregion
}
