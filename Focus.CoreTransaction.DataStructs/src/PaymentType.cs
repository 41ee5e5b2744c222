/*
 * Numbers the payment kinds from 1, so an unset field reads 0, which names no member.
 */
using System;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    public enum PaymentType
    {
        OWN = 1,
        TPA = 2,
        NEFT = 3,
        IMPS = 4,
        RTGS = 5,
    }
}
