/*
 * Pre-order stages from New at 1 to Cancelled at 5; 0 has no name.
 */
using System;


namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum PreOrderStatus
    {
        New = 1,
        Deposit = 2,
        FinalPayment = 3,
        Collected = 4,
        Cancelled = 5,
    }
}
