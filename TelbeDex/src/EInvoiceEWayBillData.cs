/*
 * Holds voucher header, party and address values. Every property here has a same-named, same-typed
 * property in EInvoiceData, so values can be copied across name for name. It leaves out item,
 * payment and reference data and keeps only ExportPort from the export values. Plain properties
 * only.
 */
namespace TelbeDex
{
    public class EInvoiceEWayBillData
    {
        public string VoucherNo { get; set; }
        /// <summary>
        /// iDate (int) and VoucherDate (string) are set separately and never cross-checked.
        /// </summary>
        public int iDate { get; set; }
        public string VoucherDate { get; set; }
        public int VoucherType { get; set; }
        public string VoucherName { get; set; }
        public string VoucherAbbr { get; set; }


        /// <summary>
        /// The buyer and buyer-shipping blocks mirror each other field for field; a field added to
        /// one does not appear in the other on its own.
        /// </summary>
        public string BuyerMasterId { get; set; }
        public string BuyerGstin { get; set; }
        public string BuyerLglNm { get; set; }
        public string BuyerTrdNm { get; set; }
        public string BuyerAddr1 { get; set; }
        public string BuyerAddr2 { get; set; }
        public string BuyerLoc { get; set; }
        /// <summary>
        /// Pins are strings, so leading zeros survive.
        /// </summary>
        public string BuyerPin { get; set; }
        public string BuyerState { get; set; }
        public string BuyerPh { get; set; }
        public string BuyerEm { get; set; }

        public string BuyerShippingMasterId { get; set; }
        public string BuyerShippingGstin { get; set; }
        public string BuyerShippingLglNm { get; set; }
        public string BuyerShippingTrdNm { get; set; }
        public string BuyerShippingAddr1 { get; set; }
        public string BuyerShippingAddr2 { get; set; }
        public string BuyerShippingLoc { get; set; }
        public string BuyerShippingPin { get; set; }
        public string BuyerShippingState { get; set; }
        public string BuyerShippingPh { get; set; }
        public string BuyerShippingEm { get; set; }

        public string DispatchNm { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchLoc { get; set; }
        public string DispatchPin { get; set; }
        public string DispatchStcd { get; set; }

        /// <summary>
        /// The shipping block carries a state code (Stcd), not the State name used in the buyer
        /// blocks.
        /// </summary>
        public string ShippingGstin { get; set; }
        public string ShippingLglNm { get; set; }
        public string ShippingTrdNm { get; set; }
        public string ShippingAddr1 { get; set; }
        public string ShippingAddr2 { get; set; }
        public string ShippingLoc { get; set; }
        public string ShippingPin { get; set; }
        public string ShippingStcd { get; set; }

        public string ExportPort { get; set; }
    }
}
