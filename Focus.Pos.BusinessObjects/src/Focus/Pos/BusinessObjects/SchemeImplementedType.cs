/*
 * Where a scheme was applied: None is 0, then 1 to 3 match SchemeImplTypes.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum SchemeImplementedType
    {
        None,
        LineWise,
        OnBill,
        AtBillSettlement,
    }
}
