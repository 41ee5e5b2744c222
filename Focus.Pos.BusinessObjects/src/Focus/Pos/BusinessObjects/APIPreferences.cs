/*
 * Flat settings bundle for the POS API: posting account ids, voucher ids, tax and currency setup,
 * day-in values, order-type table ids, payment methods, scheme switches, KDS and printer lists,
 * price variables per order type, and many allow flags for editing bills after print. Every
 * property is a plain auto-property with no checks, so consistency between related fields rests on
 * the code that fills the object. Result and ErrorMsg carry an outcome and message alongside the
 * settings, and the small TaxRatesDtls class holds individual tax-rate rows.
 */
using Focus.Common.DataStructs;
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
    public class APIPreferences
    {
        public int PrintFormatId { get; set; }
        public List<HeaderExtraFields> HeaderExtraFields { get; set; }
        public FillBillPrintData OutletDetails { get; set; }
        /// <summary>
        /// Default account ids for sales, customer, goods exchange, spoilage, card, cash, discount
        /// and e-payment, followed by separate customer and sales accounts for pre-orders.
        /// </summary>
        public int SalesAccnt { get; set; }
        public int CustomerAccnt { get; set; }
        public int GoodsExchangeAccnt { get; set; }
        public int SpoilageAccnt { get; set; }
        public int CardAcc { get; set; }
        public int CashAcc { get; set; }
        public int DiscAccnt { get; set; }
        public int EPaymentAccnt { get; set; }
        public int PreOrderCustomerAccount { get; set; }
        public int PreOrderSalesAccount { get; set; }
        public bool ShowTaxCode { get; set; }
        public bool DoNotAllowPreOrderACInPreOrderSettlement { get; set; }
        public int POSVoucher { get; set; }
        public int PreOrderVoucher { get; set; }
        public bool PostProductionProcessAtDayEnd { get; set; }
        /// <summary>
        /// IsCompCurDifferFrmLocalCur is stored, not derived from the currency fields, so whoever
        /// fills this object must keep it consistent with LocalCurrencyId, CompanyCurrency and
        /// LocalCurrency.
        /// </summary>
        public int LocalCurrencyId { get; set; }
        public decimal CompDefCurExceRate { get; set; }
        public bool IsCompCurDifferFrmLocalCur { get; set; }
        public int DefaultMember { get; set; }
        public int SpoiledGoodsTag { get; set; }
        public int AccountTag { get; set; }
        public int FAMasterTypeId { get; set; }
        public string FATagTableName { get; set; }
        /// <summary>
        /// VAT switch plus default place of supply, jurisdiction and taxable ids; their master type
        /// ids are held separately in PlaceOfSupplyMasterTypeId, JurisdictionMasterTypeId and
        /// TaxCodeMasterTypeId.
        /// </summary>
        public bool PosVATEnabled { get; set; }
        public int PlaceOfSupply { get; set; }
        public int Jurisdiction { get; set; }
        public int Taxable { get; set; }
        public bool CreditNoteVATEnabled { get; set; }
        /// <summary>
        /// DayInDate and DayInTime are plain integers, not DateTime values, so their encoding is
        /// set by the code that fills them.
        /// </summary>
        public bool TransDateAsDayInDate { get; set; }
        public int DayInDate { get; set; }
        public int DayInTime { get; set; }
        public bool AllowPartialKitchenOrderPrint { get; set; }
        public bool AllowVoidItemAfterBillPrint { get; set; }
        public bool AllowEditPreOrder { get; set; }
        public bool AllowItemsAddAfterBillPrint { get; set; }
        public int DefaultEmployee { get; set; }
        public int NumberOfDecimalInFooter { get; set; }
        public int SearchBasedOn { get; set; }
        public bool AdvanceIsMandatory { get; set; }
        public bool AdvanceIsMandatForAll { get; set; }
        /// <summary>
        /// Member type ids are held as strings here, so matching them against an integer member
        /// type id needs a conversion.
        /// </summary>
        public string[] AdvanceIsMandatMemberTypeId { get; set; }
        public bool AllowEditingOfModifiers { get; set; }
        public int DefaultSerachBy { get; set; }
        public int DefaultSearchByMember { get; set; }
        /// <summary>
        /// Round-off is a byte type code paired with a decimal value; no type codes are listed in
        /// this class.
        /// </summary>
        public byte RoundOffType { get; set; }
        public decimal RoundoffValue { get; set; }
        public bool InputUnitsInTran { get; set; }
        public int LocationId { get; set; }
        public bool AllowSplitAfterBillPrint { get; set; }
        public bool AllowComplimentaryAfterBillPrint { get; set; }
        public bool AllowVoidItemPrint { get; set; }
        public int DecimalInQty { get; set; }
        public short EODAppliesTo { get; set; }
        public bool AllowManualInputRate { get; set; }
        public bool AllowManualInputIfRateZero { get; set; }
        public List<VoucherExtraFieldsInformation> VoucherExtraFldInfo { get; set; }
        public RestBodyPanel CusomizationFieldDetails { get; set; }
        public CurrencyDetails CompanyCurrency { get; set; }
        public CurrencyDetails LocalCurrency { get; set; }
        public bool DeliveryTimeMandatory { get; set; }
        public bool DeliveryTimeInterval { get; set; }
        public int PlaceOfSupplyMasterTypeId { get; set; }
        public int JurisdictionMasterTypeId { get; set; }
        public int TaxCodeMasterTypeId { get; set; }
        public int NATaxCodeMasterId { get; set; }
        public bool PostCustomerAccountAttachedToMember { get; set; }
        public short BufferTimeTableFreeAfterBillSettlement { get; set; }
        public BillSettlementScreenFields BillSettlementScreenFields { get; set; }
        public bool AllowMultipleCurrencies { get; set; }
        public bool AllowDenForPaymnt { get; set; }
        /// <summary>
        /// TaxRate holds local TaxRatesDtls rows while ERPTaxRate is fully qualified to the common
        /// TaxRates type; the two arrays are separate and nothing here keeps them in step.
        /// </summary>
        public TaxRatesDtls[] TaxRate { get; set; }
        public Focus.Common.DataStructs.TaxRates[] ERPTaxRate { get; set; }
        public bool DoNotShowExtraFieldPopupIfInfoFilled { get; set; }
        public bool AllowDirectBillSettForTakeAway { get; set; }

        /// <summary>
        /// Table ids for home delivery, take-away and pre-order.
        /// </summary>
        public int HomeDeliveryTableId { get; set; }
        public int TakeAwayTableId { get; set; }
        public int PreOrderTableId { get; set; }

        /// <summary>
        /// Allowed payment methods for regular and pre-order settlement are single strings, not
        /// lists, so their separator and codes come from whoever builds them.
        /// </summary>
        public string AllowdPaymntMethds { get; set; }
        public string PreorderPayMethods { get; set; }

        public ColumnsNeeded Columns { get; set; }


        public ItemCutOffBinding[] ItemCutOffTimings { get; set; }


        public int SellingRateTagMasterTypeId { get; set; }
        public int SellingRateTag { get; set; }

        public bool SelectCounterToPostForAllDevice { get; set; }
        public int SelectedCounterToPostForAllDevice { get; set; }

        /// <summary>
        /// Outcome flag and message, in the same shape as the Result and ErrorMsg pair on
        /// APIItemPriceResult.
        /// </summary>
        public bool Result { get; set; }
        public string ErrorMsg { get; set; }
        public string OrderTypeCaption { get; set; }
        public bool ApprovalCodeForCreditCard { get; set; }
        public bool ApprovalCodeForDebitCard { get; set; }
        public int SalesPrintFormatId { get; set; }
        public bool AskForConfirmationBeforePrinting { get; set; }
        public bool SelectionMemberByCardThroughCardSwipe { get; set; }
        public bool EnableKitchenDisplaySystem { get; set; }

        // Schemes
        public bool ImplementSchemeUnitWise { get; set; }
        public bool ImplSchAtBillStlmnt { get; set; }
        public bool PromptForFreeItemsLineWise { get; set; }
        public bool ApplyCollDateSchemes { get; set; }
        public bool ConsiderDefinedDateTimeToApplySchemes { get; set; }
        /// <summary>
        /// A byte rather than a bool, so it can hold more than two settings.
        /// </summary>
        public byte DoNotAlowSchemesOnExchngeOrSpoilageTran { get; set; }
        public bool ApplySchemeAtOrderTime { get; set; }
        public bool ApplyRateBasedOnQty { get; set; }
        public bool ConsiderFirstOrderTimeImplementSchemes { get; set; }
        public ValidSchemes SchemesInformation { get; set; }

        public bool ShowModifiersAlphabetically { get; set; }
        public int MinCharectersToSearch { get; set; }

        public bool EnableLocalPrinting { get; set; }
        public string TokenNumberIsLabel { get; set; }
        public bool SettleUsingTokenNumber { get; set; }
        public bool WritePosLog22 { get; set; }
        public bool EnableBatchNumbers { get; set; }
        public bool AllowKDSPrinterSelectionWhileOrdering { get; set; }

        /// <summary>
        /// Kitchen display data: default KDS ids, products stopped at the outlet, and the printers
        /// offered as id-name pairs.
        /// </summary>
        public List<KdsIdDtls> DefaultKdsDetails { get; set; }
        public KitchenProductStatus[] OutletStoppedKdsDetails { get; set; }
        public List<IdNamePair> PrinterDetails { get; set; }

        /// <summary>
        /// CheckNegStock and CheckNegStockFlag are independent fields; nothing here keeps the bool
        /// and the short value in step.
        /// </summary>
        public bool CheckNegStock { get; set; }
        public short CheckNegStockFlag { get; set; }
        public bool DisablePrintToOrderPrintBill { get; set; }
        public bool ShowBillEODInReprint { get; set; }
        public int[] ManagerApproval { get; set; }
        public short TimeSlotIntervalForBooking { get; set; }

        /// <summary>
        /// One price variable id per order type: take-away, dine-in, home delivery and food court.
        /// </summary>
        public int TakeAwayPriceVariable { get; set; }
        public int DineInPriceVariable { get; set; }
        public int HomeDeliveryPriceVariable { get; set; }
        public int FoodCourtPriceVariable { get; set; }

        public bool ComplimentaryItemAssignDiscountGross { get; set; }
        public bool ShowItemNarration { get; set; }
        public CommonPos CommonPosData { get; set; }

        public int KitchenCommentsMasterTypeId { get; set; }
        public List<IdNamePairPos> KitchenCommentsMaster { get; set; }
    }
    /// <summary>
    /// One tax-rate row with its percentage in dPerc, keyed by jurisdiction, place, tax category,
    /// tax code and type; EffectiveDate is an integer, not a DateTime.
    /// </summary>
    public class TaxRatesDtls
    {
        public int EffectiveDate { get; set; }
        public int iJurisdiction { get; set; }
        public decimal dPerc { get; set; }
        public int iPlace { get; set; }
        public int iTaxCat { get; set; }
        public int iTaxCode { get; set; }
        public int iType { get; set; }
    }
}
