/*
 * Kinds of record taking part in POS sync, from member points, vouchers and credit notes to rest
 * menus, schemes and day end. No member has a set value, so MemberPointDefinition is 0 and
 * RestPrinting 27, and inserting a member shifts all later values.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PosSyncTypes
    {
        MemberPointDefinition,
        MemberPointsAcquiredRedemption,
        BBQConversion,
        CreditNote,
        CreditSale,
        GiftVoucherSales,
        GiftVoucherRegistration,
        MemberCardRegistration,
        MessageBroadcasting,
        RestMenu,
        DiscountVoucherRegistration,
        BillSettlementPaidDetails,
        TemplateCustomization,
        SchemeImplementedDetails,
        SchemesDefinition,
        DiscountVoucherSale,
        RestCombos,
        GiftVoucherTransferred,
        DiscountVoucherTransferred,
        HeaderExtraFields,
        ActionApproved,
        ProductRestrictionInBill,
        TransactionTime,
        EmployeeDiscountDefinition,
        SchemeImplementedQuery,
        RestMenuItem,
        DayEnd,
        RestPrinting
    }
}
