/*
 * Serializable reason codes numbered from zero; None is the default and the rest name a voucher
 * outcome or an exception.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum HoldRecalVoidReason
    {
        None,
        POSVoucherSettled,
        POSVoucherPostingFailed,
        Exception,
        POSVoucherModified
    }
}
