/*
 * Serializable kinds of footer field behaviour with Description captions; PleaseSelect is the zero
 * default and the numbering has explicit jumps.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum FieldBehaviour
    {
        [Description("Please Select...")]
        PleaseSelect = 0,
        [Description("Scheme Discount")]
        SchemeDiscount,
        [Description("Card Charges")]
        CardCharges,
        [Description("Round Off")]
        RoundOff,
        [Description("Open Food Items")]
        OpenFoodItems,
        /// <summary>
        /// ServiceCharge is set to 6 and Others to 5, so declared order differs from numeric order;
        /// OpenFoodItems stays at 4.
        /// </summary>
        [Description("Service Charge")]
        ServiceCharge = 6,
        [Description("Others")]
        Others = 5,
        /// <summary>
        /// CoverCharges restarts the count at 7, giving PremiumCharges 8 through CreditNoteFooter
        /// 15.
        /// </summary>
        [Description("Cover Charges")]
        CoverCharges = 7,
        [Description("Premium Charges")]
        PremiumCharges,
        [Description("Sales Return Charges")]
        SalesReturnCharges,
        [Description("Home Delivery Charges")]
        HomeDeliveryCharges,
        [Description("PreOrder Advance")]
        PreOrderAdvance,
        /// <summary>
        /// TaxCodeFooter (12) and TaxCode (22) share the caption Tax Code, so the number, not the
        /// caption, tells them apart.
        /// </summary>
        [Description("Tax Code")]
        TaxCodeFooter,
        [Description("E-Payment Charges")]
        EPaymentCharges,
        [Description("VAT Discount")]
        VATDiscount,

        [Description("Credit Note")]
        CreditNoteFooter,

        /// <summary>
        /// Values 16 to 21 are unused; the tax group runs from 22 to 29 and ProportionateFooterData
        /// is 30.
        /// </summary>
        [Description("Tax Code")]
        TaxCode = 22,
        [Description("GST")]
        GST = 23,
        [Description("VAT")]
        VAT = 24,
        [Description("CGST")]
        CGST = 25,
        [Description("SGST")]
        SGST = 26,
        [Description("MRP")]
        MRP = 27,
        [Description("KFC")]
        KFC = 28,
        [Description("Cess")]
        Cess = 29,
        [Description("Proportionate Footer Data")]
        ProportionateFooterData = 30
    }
}
