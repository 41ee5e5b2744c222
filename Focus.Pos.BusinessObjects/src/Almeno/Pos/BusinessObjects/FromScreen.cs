/*
 * Serializable codes for the screen a call comes from, each given an explicit value.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum FromScreen
    {
        ReprintBill = 0,
        SearchTransaction = 1,
        PosCustOther = 2,
        GiftVoucherSale = 3,
        RefundSettlement = 4,
        TableManagement = 5,
        Schemes = 6,
        FreeSchemes = 7,
        SchemeDiscounts = 8,
        SchemeSets = 9,
        SchemesApplied = 10,
        BillSettlement = 11,
        /// <summary>
        /// wndMainScreenCust is 800 and wndCreditSale 92, outside the run of 0 to 15 used by the
        /// other members.
        /// </summary>
        wndMainScreenCust = 800,
        wndCreditSale = 92,
        NewRetailMainScreen = 12,
        HomeDeliveryPickList = 13,
        SalesReturn = 14,
        PrePaidTopUp=15
    }
}
