/// <summary>
/// Preference tabs and sections numbered from zero in declared order, so inserting a member shifts
/// every later value.
/// </summary>
public enum PreferencesType
{
    GeneralTab,
    PoleDisplayTab,
    Miscellaneous,
    MiscellaneousOtherTab,
    MiscellaneousTableManagement,
    OutletGeneral,
    OutletGeneralPreOrder,
    OutletGeneralPayment,
    OutletGeneralRefundPolicy,
    OutletGeneralHomeDelivery,
    OutletGeneralDayEnd,
    OutletGeneralRestaurant,
    OutletAccount,
    OutletPrintFormat,
    OutletMemberPointsIntegration,
    Inventory,
    Posting,
    ConsolidatedPosting,
    PaymentIntegration
}
