/*
 * Retail transaction kinds with fixed, gapped numbers: PosSales 0, HomeDelivery 2, PreOrder 3,
 * Void 7; 1 and 4 to 6 are unnamed.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum RetailTransactionType
    {
        [Description("PosSales")]
        PosSales = 0,
        [Description("Home Delivery")]
        HomeDelivery = 2,
        [Description("PreOrder")]
        PreOrder = 3,
        [Description("Void")]
        Void = 7
    }
}
