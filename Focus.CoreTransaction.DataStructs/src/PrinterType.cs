/*
 * Lists printer roles numbered 0 to 4, Bill first and New last.
 */
using System;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    public enum PrinterType
    {
        Bill,
        Order,
        Void,
        BillSettlement,
        New
    }
}
