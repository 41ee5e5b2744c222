/*
 * Gives POS method names fixed numbers. Most members take no value and so get the one before plus
 * one, while explicit values start new blocks, such as 555, 600, 800 for table layout, 850 for
 * menu templates, 900 for templates, 1000 for combos and 1031 for KDS members. Some pinned members
 * sit far from their number neighbours and fill gaps elsewhere, so a member's value, not its line,
 * decides where it falls. Checked block by block, no two members share a value.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum PosMethods
    {
        /// <summary>
        /// The first run has no explicit value, so TestService is 0 and the run ends with
        /// GetLastPurchaseRate at 12.
        /// </summary>
        TestService,
        GetStarProducts,
        GetIsCompanyClosed,
        GetProductDetails,
        GetUnitAndQuantityWiseRate,
        GetProductDetailsUsingBarode,
        GetAllDocumentNo,
        GetDiscrepancyVouchers,
        GetUnitName,
        SaveSecondScreenDetails,
        GetSecondScreenDetails,
        GetProductsDataInThread,
        GetLastPurchaseRate,
        /// <summary>
        /// LoadCreditNoteVoucher restarts numbering at 555, so SaveQRCodeSettingsTab is 556 and the
        /// run climbs one per line to GetReSyncRecord at 597.
        /// </summary>
        LoadCreditNoteVoucher = 555,
        SaveQRCodeSettingsTab,
        GetQRCodeSettingsTab,
        LoadQRCodeDefinition,
        SaveQRCodeDefinition,
        DeleteQRCodeDefinition,
        ImportPaymentDetail,
        SaveExtendValidity,
        GetRequiredInformation,
        ExportPaymentDetail,
        ValidateGiftVoucherSoldTransfer,
        VerifyMemberOTP,
        SendOTPToMember,
        GetOutletMemberPointIntegrationTab,
        GetOutletAccountTab,
        GetOutletPrintFormatTab,
        GetOutletGeneralTab,
        SaveOutletMemberPointIntegrationTab,
        SaveOutletAccountTab,
        SaveOutletPrintFormatTab,
        SaveOutletGeneralTab,
        GetDiscountVoucherList,
        GetAllBatchPrintingReports,
        GetDayEndRelatedInformation,
        IsMemberCardNumberValid,
        UpdateItemCutOffTiming,
        GetInitialRecord,
        DeleteItemCutOffTiming,
        SaveItemCutOffTiming,
        GetMasterFieldsValue,
        GetMasterFields,
        GetCardChagresField,
        GetPaymentIntegration,
        GetMemberPointIntegration,
        PostVoucherTopup,
        GetAccountLedgerBalance,
        GetDayEndStatus,
        PostDayEnd,
        ImportDayEnd,
        GetAccountMasterFields,
        ResyncDayEnd,
        ExportDayEnd,
        GetReSyncRecord,
        /// <summary>
        /// Pinned to 599; the 598 between this and GetReSyncRecord belongs to
        /// GetBatchPrintingReports, declared further down.
        /// </summary>
        GetDayInEndStatus = 599,
        /// <summary>
        /// RepostMakeToOrder starts the longest implicit run at 600, and FindMemberNameCode ends it
        /// at 710. Adding or removing a member inside this run moves every value after it; for
        /// example, an insert before GetPosMissingRecord turns it from 604 into 605.
        /// </summary>
        RepostMakeToOrder = 600,
        UpdateSelectedMemberRecordForResync,
        GetMemberRecordDetailsForResync,
        UpdateMemberRecordForSync,
        GetPosMissingRecord,
        DeletePOSPrinterConfigDetail,
        SavePOSPrinterConfig,
        GetPOSPrinterConfigDetail,
        ImportEmployeeDiscountDefinition,
        ExportEmployeeDiscountDefinition,
        GetEmployeeDiscountDefinition,
        DeleteEmployeeDiscountDefinition,
        SaveEmployeeDiscountDefinition,
        UpdateVoidAdjustmentVoucherStatus,
        GetVoidAdjustmentItems,
        GetHeaderExtraFieldsForPrinting,
        LoadPreviousYearSalesReturnVoucher,
        GetCardWiseAmounts,
        GetSelectedEODForPrint,
        SearchDayEnd,
        GetSalesNetAmtWithoutGST,
        SaveDayOut,
        GetPOSVoucherAmount,
        GetDayOutDetails,
        ImportSchemeMapping,
        SaveDayIn,
        GetOpeningBalAndVoucher,
        GetAdjustedAmountOfCreditSale,
        UpdateOpeningRecord,
        SaveOpeningBalance,
        GetCreditNoteRecord,
        SaveGvSalesRecord,
        SaveCreditNote,
        SaveDeKittingRecord,
        UpdateKitRecord,
        SaveKitRecord,
        SaveCashInOutRecord,
        PostBBQConversionVouchers,
        DeleteSchemesMapping,
        GetAllSchemesMapping,
        SaveSchemesMapping,
        GetConversionUnitListOfBaseUnit,
        GetMemberCreditSaleRecords,
        ImportActionsApproved,
        ExportActionsApproved,
        CheckFieldAlreadyExist,
        DeleteHeaderExtraFields,
        GetAllHeaderExtraFields,
        SaveHeaderExtraFields,
        SaveHeaderFields,
        GetAllEODUsers,
        GetMAXAmountInDrawer,
        DeletePosExternalModule,
        GetPosExternalModuleRecord,
        SavePosExternalModule,
        ImportTransferredDiscountVoucher,
        ExportTransferredDiscountVoucher,
        ImportTransferredGiftVoucher,
        ExportTransferredGiftVoucher,
        ValidateVoucherSeriesSoldOrNot,
        ValidateTransferredGvStartingSeries,
        ValidateBetweenSeriesForOulet,
        SaveDiscountVoucherTransfer,
        ValidateDvStartingSeries,
        SaveGiftVoucherTransfer,
        CheckDuplicateCode,
        GetRequiredDataOfVoucherReprint,
        CheckNewColumnExistOrNot,
        GetReturnRemarks,
        DeActivatePramotionalDefinition,
        CheckPramotionalDefinitionDate,
        GetLastBillForSalesReturnPrint,
        GetRequiredDataOfVoucher,
        GetMasterFieldsIds,
        GetProductMasterFieldsValue,
        GetProductMasterFields,
        GetProductsBySearchTypeForPage_New,
        GetProductGroupwiseTree,
        GetMemberTypeIdName,
        GetBatchPrintingTemplates,
        GetHomeDeliveryForEODPageWise,
        GetCountOfPendingHomeDelivery,
        GetDayInDateTime,
        GetDiscVoucherRegPageWise,
        LoadBillVoucher,
        GetLastBillForPrint,
        GetAllTransaction,
        GetGiftVoucher,
        GetMemberAccumuletedPoints,
        ImportGiftVoucherRegistration,
        ExportGiftVoucherRegistration,
        ImportGiftVoucherSale,
        ExportGiftVoucherSale,
        GetEndingSeries,
        ImportMemberCard,
        ExportMemberCard,
        GetDefinitionInfo,
        DeleteCardDetail,
        GetCardSeriesRecord,
        GetBillPrintData,
        GetAllVouchers,
        GetSelectedVoucher,
        UpdateCashInOutRecord,
        DeleteCashInOutRecord,
        SaveTransaction,
        ExportOpeningBalIntoXML,
        ImportOpeningBalFromXML,
        ImportDataIntoTable,
        RecallTransaction,
        VoidTransaction,
        FindMemberNameCode,
        /// <summary>
        /// GetOnlyOutForTree jumps to 712, leaving 711 unused, and the run after it ends with
        /// GetPrintFormats at 719.
        /// </summary>
        GetOnlyOutForTree=712,
        ShowAllDefinition,
        GetPointsDefinitionByValidTill,
        GetPointDefinitionById,
        GetMiscellaneousTableManagementTab,
        GetPosPreferences,
        GetTblManagementPreferences,
        GetPrintFormats,

        /// <summary>
        /// This group is pinned value by value and fills gaps elsewhere: 769 sits between
        /// CheckPriceBookExists at 768 and GetProductsByCodeExcel at 770, and 778 to 782 follow
        /// GetSalesmanIdName at 777.
        /// </summary>
        GetAllBodyFields = 769,
        GetExternalModuleTemplates = 778,
        GetBatchPrintingReports=598,
        GetTaxcodeDefaultValue=779,
        GetDynamicOrderTypes=780,
        /// <summary>
        /// VerifyPassCode, SendVerificationPassCode and GetManagerList take 100 to 102, well clear
        /// of the 0 to 12 run at the top.
        /// </summary>
        VerifyPassCode = 100,
        SendVerificationPassCode = 101,
        GetManagerList = 102,
        GetTableInformation = 781,
        GetEmployeeSalesByRestrictionType = 782,

        /// <summary>
        /// The three advance search members take 720 to 722, just after GetPrintFormats at 719.
        /// </summary>
        GetMembersByAdvanceSearch=720,
        GetProductsByAdvanceSearchPageWise=721,
        GetTransactionsByAdvanceSearchPageWise=722,

        /// <summary>
        /// From 726 the run goes on to GetEmployeesByBarcode at 733, and LoadMemberPastOrders is
        /// pinned to the next number, 734.
        /// </summary>
        LoadBillVoucherPageWise=726,
        GetMembersBySearchTypeForPage,
        GetMemberRecordByPhoneForPage,
        GetProductsBySearchTypeForPage,
        GetProductsByIdsForPage,
        GetEmployeesBySearchTypeForPage,
        GetEmployeeById,
        GetEmployeesByBarcode,

        LoadMemberPastOrders=734,
        /// <summary>
        /// Pinned to 736, which leaves 735 unused and makes LoadPreviousYearVoucher 737.
        /// </summary>
        GetPreOrderDetailsPageWise=736,
        LoadPreviousYearVoucher,

        /// <summary>
        /// LoadDeliveryAddresses is 738 and SaveDeliveryAddress 739; the next block starts at 746,
        /// leaving 740 to 745 unused.
        /// </summary>
        LoadDeliveryAddresses=738,
        SaveDeliveryAddress,
        GetHomeDeliverPickListPageWise=746,
        GetRestHomeDeliverPickListPageWise,
        UpdateHomeDeliveryTransactionId,
        /// <summary>
        /// This run goes from 751 to GetMembersBySearchTypeForCreditSale at 761.
        /// </summary>
        SaveAllDetailsAfterBillSettlement=751,
        GetPaidCurrencyDetails,
        GetCurrencyList,
        GetCurrencyCode,
        GetAllBillSetScreenFields,
        GetMemberPointsRedemptionCount,
        GetPaidGiftVoucherDetails,
        CheckEPaymentTransIdExists,
        InitializeSocket,
        CheckCreditSaleAdjustedWhileEditingTransaction,
        GetMembersBySearchTypeForCreditSale,

        /// <summary>
        /// These three are 766 to 768; 769 goes to GetAllBodyFields further up, and
        /// GetProductsByCodeExcel is pinned at 770 right after it.
        /// </summary>
        CheckProductExistsInSchemesApplied=766,
        CheckMemDiscExists,
        CheckPriceBookExists,
        GetProductsByCodeExcel = 770,

        /// <summary>
        /// Product restriction members run from 771 to 776, and GetSalesmanIdName ends the run at
        /// 777, directly below the 778 to 782 group pinned higher in the enum.
        /// </summary>
        SaveProductRestrictions=771,
        DeleteProductRestrictions,
        LoadProductRestrictionRecords,
        ExportProductRestriction,
        ImportProductRestriction,
        GetProductRestrictionRecords,
        GetSalesmanIdName,

        /// <summary>
        /// Table layout and reservation members run from 800 to MarkFreeTable at 809;
        /// GetTableCapacity and GetSectionPriceIndex are pinned apart at 951 and 952.
        /// </summary>
        GetTableLayout = 800,
        SaveTableLayout,
        GetCancelReservationList,
        CancelReservations,
        GetMoveReservationList,
        MoveReservation,
        CheckTblReservation,
        GetResvTblAllotment,
        AllotTblsAgainistResv,
        MarkFreeTable,
        GetTableCapacity=951,
        GetSectionPriceIndex=952,

        /// <summary>
        /// GetProductModifiers is 811 and the run ends with GetWaiterByBarcode at 824, leaving 810
        /// unused.
        /// </summary>
        GetProductModifiers=811,
        GetWaiterBySearchTypeForPage,
        CheckModifiersExists,
        GetVoidRemarks,
        GetCreditSaleRecords,
        GetGuestRecord,
        GetRestTableIds,
        GetEmployeeId,
        LogedInUserInfo,
        SearchMemberByCard,
        GetTableGuestInfo,
        GetSectionsList,
        GetTransferOrderData,
        GetWaiterByBarcode,

        /// <summary>
        /// Menu template members run from 850 to UpdateSubCategoryWidth at 862.
        /// </summary>
        GetMenuTemplateDetails = 850,
        SaveRestCategoryDetails,
        GetMenuCategoryDetails,
        GetProductsUnderCategory,
        SaveRestMenuItemDetails,
        GetMenuItemDetails,
        GetSubCategoryProductDetailsPageWise,
        CheckProductExistsInSubCategory,
        CheckCategoryNameExists,
        ChangeMenuItemSequence,
        DeleteCategoryOrSubCategoryOrMenuItems,
        ImportRestMenuToNewTemplate,
        UpdateSubCategoryWidth,

        /// <summary>
        /// Template and display members run from 900 to GetProductsImages at 912.
        /// </summary>
        GetTemplates = 900,
        GetBottomPanelToDisplay,
        GetShortcutsPanelToDisplay,
        GetRestMenuToDisplay,
        GetRestBodyFields,
        GetTransactionData,
        GetCountOfPendingVouchers,
        GetListOfPendingVouchers,
        ExportCustomizedTemplate,
        GetStockFromOpenOrders,
        GetModuleTypeForTemplate,
        GetProductsStock,
        GetProductsImages,

        /// <summary>
        /// Credit sale export and import are 921 and 922, and the rest menu export and import
        /// members follow at 923 to 926.
        /// </summary>
        ExportCreditSale=921,
        ImportCreditSale=922,
        ExportRestMenu,
        ExportRestMenuItem,
        ImportRestMenu,
        ImportRestMenuItem,

        GetMobLoginSettings=990,

        /// <summary>
        /// Combo, course and item members run from 1000 to ComboIsInTransaction at 1015.
        /// </summary>
        GetRestComboDetails=1000,
        SaveRestComboDetails,
        GetComboDetailsById,
        CheckDuplicateName,
        SaveRestCourseDetails,
        GetRestCourseDetailsById,
        GetAllCourseOfCombo,
        SaveRestItemDetails,
        GetRestItemDetailsById,
        GetAllItemOfCourse,
        GetAllCourse,
        SaveExistingCourseInCombo,
        DeleteCouserOrItems,
        ChangeRestItemSequence,
        CheckItemAlreadyExistInCombo,
        ComboIsInTransaction,

        /// <summary>
        /// KDS members run from 1031 to GetAllKdsDetailsOfItem at 1039.
        /// </summary>
        GetKDSDetails = 1031,
        SaveKDSConfigurationDetails,
        GetKDSConfigurationDetails,
        GetKdsNotificationCount,
        GetKdsNotificationsCount,
        UpdateKdsNotificationsCount,
        LoadKitchenRelatedProductInfo,
        ChangeKitchenProductStatus,
        GetAllKdsDetailsOfItem,

        /// <summary>
        /// Pinned to 1041, skipping 1040; any new pinned number has to avoid every value taken
        /// above.
        /// </summary>
        GetPrintingDocument=1041
    }
}
