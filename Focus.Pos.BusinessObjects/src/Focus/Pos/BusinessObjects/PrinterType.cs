/*
 * Print job kinds by position: Bill 0, Order 1, VoidItem 2, BillSettlement 3, New 4,
 * VoidTransaction 5 and TableTransfer 6; four of them carry Description text.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum PrinterType
    {
        Bill, 
        Order,
        [Description("Void Item")]
        VoidItem,
        [Description("Bill Settlement")]
        BillSettlement,
        New,
        [Description("Void Transaction")]
        VoidTransaction,
        [Description("Table Transfer")]
        TableTransfer
    }
}
