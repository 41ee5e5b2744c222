namespace Focus.CoreTransaction.UI.PosService
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PosServicesClient : System.ServiceModel.ClientBase<Focus.CoreTransaction.UI.PosService.IPosServices>, Focus.CoreTransaction.UI.PosService.IPosServices {
        
        public PosServicesClient() {
        }
        
        public PosServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PosServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PosServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PosServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SetSessions(System.Collections.Generic.Dictionary<string, Focus.Common.DataStructs.Session> m_Sessions) {
            base.Channel.SetSessions(m_Sessions);
        }
        
        public int GetCompanyId(string strSessionId) {
            return base.Channel.GetCompanyId(strSessionId);
        }
        
        public int GetLoginId(string strSessionId) {
            return base.Channel.GetLoginId(strSessionId);
        }
        
        public void SetSessionLastAccessed(string strSessionId, long iDateTime) {
            base.Channel.SetSessionLastAccessed(strSessionId, iDateTime);
        }
        
        public void LogoutSession(string strSessionId) {
            base.Channel.LogoutSession(strSessionId);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetBodyPanelNameComboBox(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetBodyPanelNameComboBox(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetFieldIdFromFocus(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetFieldIdFromFocus(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetBodyPanelFieldId(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetBodyPanelFieldId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetColMapIdFromPos(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetColMapIdFromPos(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustCommon GetAttributesToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustCommon request) {
            return base.Channel.GetAttributesToDisplay(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetAttributedProduct(Focus.CoreTransaction.UI.PosService.RequestCustCommon request) {
            return base.Channel.GetAttributedProduct(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ExportCustTemplate(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request) {
            return base.Channel.ExportCustTemplate(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ExportHeaderExtraFields(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request) {
            return base.Channel.ExportHeaderExtraFields(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ImportCustTemplate(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request) {
            return base.Channel.ImportCustTemplate(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ImportHeaderExtraFields(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request) {
            return base.Channel.ImportHeaderExtraFields(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustExportImport CheckImportTemplateExists(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request) {
            return base.Channel.CheckImportTemplateExists(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ExportPosTemplatesSync(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request) {
            return base.Channel.ExportPosTemplatesSync(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ImportPosTemplatesSync(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request) {
            return base.Channel.ImportPosTemplatesSync(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustTransaction SaveTransSchemesApplied(Focus.CoreTransaction.UI.PosService.RequestCustTransaction request) {
            return base.Channel.SaveTransSchemesApplied(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustTransaction CheckTransSchemeApplied(Focus.CoreTransaction.UI.PosService.RequestCustTransaction request) {
            return base.Channel.CheckTransSchemeApplied(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustTransaction GetSchemesAppliedByTransactionId(Focus.CoreTransaction.UI.PosService.RequestCustTransaction request) {
            return base.Channel.GetSchemesAppliedByTransactionId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustTransSchemesAppliedImportExport ExportSchemesAppliedByTransaction(Focus.CoreTransaction.UI.PosService.RequestCustTransSchemesAppliedImportExport Request) {
            return base.Channel.ExportSchemesAppliedByTransaction(Request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustTransSchemesAppliedImportExport ImportSchemesAppliedByTransaction(Focus.CoreTransaction.UI.PosService.RequestCustTransSchemesAppliedImportExport Request) {
            return base.Channel.ImportSchemesAppliedByTransaction(Request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseExample SaveExample(Focus.CoreTransaction.UI.PosService.RequestExample request) {
            return base.Channel.SaveExample(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseExample GetExample(Focus.CoreTransaction.UI.PosService.RequestExample request, int ID) {
            return base.Channel.GetExample(request, ID);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseTreeDisplayTypes GetTreeDisplayTypes(Focus.CoreTransaction.UI.PosService.RequestTreeDisplayTypes request) {
            return base.Channel.GetTreeDisplayTypes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseHomeDelivery InsertHomeDelivery(Focus.CoreTransaction.UI.PosService.RequestHomeDelivery request) {
            return base.Channel.InsertHomeDelivery(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseHomeDelivery GetHomeDeliveryDetails(Focus.CoreTransaction.UI.PosService.RequestHomeDelivery request) {
            return base.Channel.GetHomeDeliveryDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseHomeDelivery InsertHomeDeliveryFeedback(Focus.CoreTransaction.UI.PosService.RequestHomeDelivery request) {
            return base.Channel.InsertHomeDeliveryFeedback(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMemberNameCodeList(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetMemberNameCodeList(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMemberPhoneList(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetMemberPhoneList(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMembersBySearchType(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetMembersBySearchType(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetEmployee(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetEmployee(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetFilterSource(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetFilterSource(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetProductsByAdvanceSearch(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetProductsByAdvanceSearch(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMembersByAdvanceSearch(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetMembersByAdvanceSearch(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMembersByAdvanceSearch_Old(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request) {
            return base.Channel.GetMembersByAdvanceSearch_Old(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetTransactionsByAdvanceSearch(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetTransactionsByAdvanceSearch(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetAlternativeOrRelativeProducts(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request) {
            return base.Channel.GetAlternativeOrRelativeProducts(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg GetProductPromotionalMessage(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request) {
            return base.Channel.GetProductPromotionalMessage(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg GetProductPromotionalMessages(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request) {
            return base.Channel.GetProductPromotionalMessages(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg InsertProductPromotionalMessage(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request) {
            return base.Channel.InsertProductPromotionalMessage(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg UpdateProductPromotionalMessage(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request) {
            return base.Channel.UpdateProductPromotionalMessage(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseItemSchemes FilterItemPromotionMsgs(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request) {
            return base.Channel.FilterItemPromotionMsgs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails RevertMemberPoints(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request) {
            return base.Channel.RevertMemberPoints(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetProductNamesAndMemberName(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request) {
            return base.Channel.GetProductNamesAndMemberName(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetVoucherExtraFieldsAndAbbrevation(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request) {
            return base.Channel.GetVoucherExtraFieldsAndAbbrevation(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetUniqueIdOfHeaderExtraField(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request) {
            return base.Channel.GetUniqueIdOfHeaderExtraField(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetJVVoucherNumber(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request) {
            return base.Channel.GetJVVoucherNumber(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetJVVoucherNumbers(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request) {
            return base.Channel.GetJVVoucherNumbers(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetReturnedProductsQuantity(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request) {
            return base.Channel.GetReturnedProductsQuantity(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreOrderDetails GetPreOrderDetails(Focus.CoreTransaction.UI.PosService.RequestPreOrderDetails request) {
            return base.Channel.GetPreOrderDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreOrderDetails GetAccumulatedPoints(Focus.CoreTransaction.UI.PosService.RequestPreOrderDetails request) {
            return base.Channel.GetAccumulatedPoints(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProduct UpdateProductPriceInPriceBook(Focus.CoreTransaction.UI.PosService.RequestProduct request) {
            return base.Channel.UpdateProductPriceInPriceBook(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProduct DeleteProductPriceFromPriceBook(Focus.CoreTransaction.UI.PosService.RequestProduct request) {
            return base.Channel.DeleteProductPriceFromPriceBook(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetNumberOfDecimals(Focus.CoreTransaction.UI.PosService.RequestCommonPos request) {
            return base.Channel.GetNumberOfDecimals(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetUserTransactionLimit(Focus.CoreTransaction.UI.PosService.RequestCommonPos request) {
            return base.Channel.GetUserTransactionLimit(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetProductCodes(Focus.CoreTransaction.UI.PosService.RequestCommonPos request) {
            return base.Channel.GetProductCodes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetDayInDateTime(Focus.CoreTransaction.UI.PosService.RequestCommonPos request) {
            return base.Channel.GetDayInDateTime(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBillSettlement GetCurrencyDetails(Focus.CoreTransaction.UI.PosService.RequestBillSettlement request) {
            return base.Channel.GetCurrencyDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBillSettlement GetDiscountVoucherForBillSettlement(Focus.CoreTransaction.UI.PosService.RequestBillSettlement request) {
            return base.Channel.GetDiscountVoucherForBillSettlement(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBillSettlement SaveRefundDetails(Focus.CoreTransaction.UI.PosService.RequestBillSettlement request) {
            return base.Channel.SaveRefundDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePaymentDetailsImportExport ExportPaymentDetailsByTransaction(Focus.CoreTransaction.UI.PosService.RequestPaymentDetailsImportExport request) {
            return base.Channel.ExportPaymentDetailsByTransaction(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSetsImportExport ExportSetsData(Focus.CoreTransaction.UI.PosService.RequestSetsImportExport request) {
            return base.Channel.ExportSetsData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSetsImportExport ImportSetsData(Focus.CoreTransaction.UI.PosService.RequestSetsImportExport request) {
            return base.Channel.ImportSetsData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetTblManagementPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetTblManagementPreferences(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPosPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetPosPreferences(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseTable OccupiedTransferTable(Focus.CoreTransaction.UI.PosService.RequestTable request) {
            return base.Channel.OccupiedTransferTable(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseTable FreeTablesAfterSettlement(Focus.CoreTransaction.UI.PosService.RequestTable request) {
            return base.Channel.FreeTablesAfterSettlement(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutlets GetOutletTree_Counter(Focus.CoreTransaction.UI.PosService.RequestOutlets request) {
            return base.Channel.GetOutletTree_Counter(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutlets GetOutlet_Groups(Focus.CoreTransaction.UI.PosService.RequestOutlets request) {
            return base.Channel.GetOutlet_Groups(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutlets GetOutlet_Leafs(Focus.CoreTransaction.UI.PosService.RequestOutlets request) {
            return base.Channel.GetOutlet_Leafs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProducts GetProducts_OldMethod(Focus.CoreTransaction.UI.PosService.RequestProducts request) {
            return base.Channel.GetProducts_OldMethod(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProducts(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProducts(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnLeafIds(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductsListBasedOnLeafIds(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnGroupId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductsListBasedOnGroupId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductGroupsWithUnits(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductGroupsWithUnits(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetUnitsConversionListBasedOnGroupId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetUnitsConversionListBasedOnGroupId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnGroupIdWithUnits(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductsListBasedOnGroupIdWithUnits(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnLeafIdsWithUnits(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductsListBasedOnLeafIdsWithUnits(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMemberNameAndCode(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request) {
            return base.Channel.GetMemberNameAndCode(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseItemSchemes GetAllSchemesMatchingByItemID(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request) {
            return base.Channel.GetAllSchemesMatchingByItemID(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseItemSchemes GetPOSSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request) {
            return base.Channel.GetPOSSchemes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProducts ConvertProdIdsToTable(Focus.CoreTransaction.UI.PosService.RequestItemSchemes request) {
            return base.Channel.ConvertProdIdsToTable(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSingleResult GetCumulativeBillQty(Focus.CoreTransaction.UI.PosService.RequestSchemes request) {
            return base.Channel.GetCumulativeBillQty(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseValidSchemes GetValidSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request) {
            return base.Channel.GetValidSchemes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSingleResult GetPerviousBillsValues(Focus.CoreTransaction.UI.PosService.RequestSchemes request) {
            return base.Channel.GetPerviousBillsValues(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSingleResult SearchProductsInPerviousBills(Focus.CoreTransaction.UI.PosService.RequestSchemes request) {
            return base.Channel.SearchProductsInPerviousBills(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseValidSchemes GetValidSchemesBySchemeIds(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request) {
            return base.Channel.GetValidSchemesBySchemeIds(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ExportSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request) {
            return base.Channel.ExportSchemesData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ImportSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request) {
            return base.Channel.ImportSchemesData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ExportFreeSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request) {
            return base.Channel.ExportFreeSchemesData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ExportSchemesDiscountData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request) {
            return base.Channel.ExportSchemesDiscountData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ImportFreeSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request) {
            return base.Channel.ImportFreeSchemesData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ImportSchemesDiscountData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request) {
            return base.Channel.ImportSchemesDiscountData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetUnitsByProductId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetUnitsByProductId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePosMenu GetPosMenuData(Focus.CoreTransaction.UI.PosService.RequestPosMenu request) {
            return base.Channel.GetPosMenuData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences SavePreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.SavePreferences(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences SavePreference(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.SavePreference(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetPreferences(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetAllAccounts(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetAllAccounts(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetGenlTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetGenlTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetGeneralPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetGeneralPreferences(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetDrivrAndPortsTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetDrivrAndPortsTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetMiscTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetMiscTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetMiscOthrsTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetMiscOthrsTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetInvntryBatchNosTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetInvntryBatchNosTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPrefOutletsTabSetngs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetPrefOutletsTabSetngs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetInvntryTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetInvntryTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetAccountTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetAccountTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetOutletTabPrefsByOutletID(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetOutletTabPrefsByOutletID(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProdnProcessVochr GetVoucherTypes(Focus.CoreTransaction.UI.PosService.RequestProdnProcessVochr request) {
            return base.Channel.GetVoucherTypes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferencesAccntsTab GetAccountsTabDetails(Focus.CoreTransaction.UI.PosService.RequestPreferencesAccntsTab request) {
            return base.Channel.GetAccountsTabDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPostingTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.GetPostingTabPrefs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseVoucher GetVoucherType(Focus.CoreTransaction.UI.PosService.RequestVoucher request) {
            return base.Channel.GetVoucherType(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletsGroup GetOutletListHavingPrefncesDefined(Focus.CoreTransaction.UI.PosService.RequestOutletsGroup request) {
            return base.Channel.GetOutletListHavingPrefncesDefined(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences UpdateOutletPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.UpdateOutletPreferences(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferences CopyOutletPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request) {
            return base.Channel.CopyOutletPreferences(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferencesImportExport ExportPreferencesData(Focus.CoreTransaction.UI.PosService.RequestPreferencesImportExport request) {
            return base.Channel.ExportPreferencesData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePreferencesImportExport ImportPreferencesData(Focus.CoreTransaction.UI.PosService.RequestPreferencesImportExport request) {
            return base.Channel.ImportPreferencesData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustTemplate SaveTemplate(Focus.CoreTransaction.UI.PosService.RequestCustTemplate request) {
            return base.Channel.SaveTemplate(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustTemplate GetTemplateId(Focus.CoreTransaction.UI.PosService.RequestCustTemplate request) {
            return base.Channel.GetTemplateId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLayout GetLayouts(Focus.CoreTransaction.UI.PosService.RequestCustLayout request) {
            return base.Channel.GetLayouts(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLayout SaveLayout(Focus.CoreTransaction.UI.PosService.RequestCustLayout request) {
            return base.Channel.SaveLayout(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLayout UpdateLayout(Focus.CoreTransaction.UI.PosService.RequestCustLayout request) {
            return base.Channel.UpdateLayout(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLayout DeleteLayout(Focus.CoreTransaction.UI.PosService.RequestCustLayout request) {
            return base.Channel.DeleteLayout(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLayout ExportPosCustmization(Focus.CoreTransaction.UI.PosService.RequestCustLayout request) {
            return base.Channel.ExportPosCustmization(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLayout ImportPosCustmization(Focus.CoreTransaction.UI.PosService.RequestCustLayout request) {
            return base.Channel.ImportPosCustmization(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel GetButtonsByTemplateID(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request) {
            return base.Channel.GetButtonsByTemplateID(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel SaveBottomPanel(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request) {
            return base.Channel.SaveBottomPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel UpdateBottomPanel(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request) {
            return base.Channel.UpdateBottomPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel DeleteBottomPanel(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request) {
            return base.Channel.DeleteBottomPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel GetFooterPanelToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request) {
            return base.Channel.GetFooterPanelToDisplay(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel SaveLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request) {
            return base.Channel.SaveLeftPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel DeleteLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request) {
            return base.Channel.DeleteLeftPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel GetLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request, int BottomPanelID) {
            return base.Channel.GetLeftPanel(request, BottomPanelID);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanelDisplay GetLeftPanelToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanelDisplay request, int BottomPanelID, int RowNumber, ref int RowCount, ref int TotalRecCount) {
            return base.Channel.GetLeftPanelToDisplay(request, BottomPanelID, RowNumber, ref RowCount, ref TotalRecCount);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustShortcutsDisplay GetShortcutsDisplayFromDb(Focus.CoreTransaction.UI.PosService.RequestCustShortcutsDisplay request, int BottomPanelID) {
            return base.Channel.GetShortcutsDisplayFromDb(request, BottomPanelID);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel GetFooterPanelShortcuts(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request) {
            return base.Channel.GetFooterPanelShortcuts(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel SaveDefaultLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request) {
            return base.Channel.SaveDefaultLeftPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel DeleteDefaultLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request) {
            return base.Channel.DeleteDefaultLeftPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel GetDefaultLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request, int TemplateID) {
            return base.Channel.GetDefaultLeftPanel(request, TemplateID);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel GetDefaultFooterButton(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request, int TemplateID) {
            return base.Channel.GetDefaultFooterButton(request, TemplateID);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanelDisplay GetDefaultLeftPanelToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanelDisplay request, int TemplateID, int ParentID, int RowNumber, ref int RowCount, ref int TotalRecCount) {
            return base.Channel.GetDefaultLeftPanelToDisplay(request, TemplateID, ParentID, RowNumber, ref RowCount, ref TotalRecCount);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanelParent GetDefLeftPanelParentID(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanelParent request) {
            return base.Channel.GetDefLeftPanelParentID(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanelParent GetDefLeftPanelParentName(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanelParent request, int ProductID) {
            return base.Channel.GetDefLeftPanelParentName(request, ProductID);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustProductsDisplay GetProductsShortcutsImageFromDb(Focus.CoreTransaction.UI.PosService.RequestCustProductsDisplay request, int TemplateId, ref short ButtonType) {
            return base.Channel.GetProductsShortcutsImageFromDb(request, TemplateId, ref ButtonType);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel SaveBodyPanel(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.SaveBodyPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel DeleteBodyPanel(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.DeleteBodyPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetBodyPanel(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetBodyPanel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetLineWiseFields(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetLineWiseFields(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetFooterInputs(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetFooterInputs(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetVoucherFieldsFromERP(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetVoucherFieldsFromERP(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetColMapIdFromFocus(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request) {
            return base.Channel.GetColMapIdFromFocus(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry UpdateKitPrice(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.UpdateKitPrice(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry DeleteKitPrice(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.DeleteKitPrice(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetDekittingDocNumbers(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.GetDekittingDocNumbers(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry DeleteDekittingRecord(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.DeleteDekittingRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetDekittingRecord(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.GetDekittingRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetCardTypeName(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request) {
            return base.Channel.GetCardTypeName(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMembersRecord(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request) {
            return base.Channel.GetMembersRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMembers(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request) {
            return base.Channel.GetMembers(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetSelectedMembersRecord(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request) {
            return base.Channel.GetSelectedMembersRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMemberInfoById(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request) {
            return base.Channel.GetMemberInfoById(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberCardReg SaveCardDetail(Focus.CoreTransaction.UI.PosService.RequestMemberCardReg request) {
            return base.Channel.SaveCardDetail(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberCardReg UpdateCardDetail(Focus.CoreTransaction.UI.PosService.RequestMemberCardReg request) {
            return base.Channel.UpdateCardDetail(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberCardReg GetCardSeriesRecord(Focus.CoreTransaction.UI.PosService.RequestMemberCardReg request) {
            return base.Channel.GetCardSeriesRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseShiftMaster GetShiftRecord(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request) {
            return base.Channel.GetShiftRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseShiftMaster SaveShift(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request) {
            return base.Channel.SaveShift(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseShiftMaster UpdateShift(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request, int ID) {
            return base.Channel.UpdateShift(request, ID);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseShiftMaster DeleteShift(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request) {
            return base.Channel.DeleteShift(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletGroup UpdateOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request, int iId, int iMasterId) {
            return base.Channel.UpdateOutlet(request, iId, iMasterId);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletGroup GetOutletRecord(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request) {
            return base.Channel.GetOutletRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletGroup GetCalenderDetail(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request) {
            return base.Channel.GetCalenderDetail(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletGroup SaveOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request) {
            return base.Channel.SaveOutlet(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletGroup SearchOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request, string sName) {
            return base.Channel.SearchOutlet(request, sName);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletGroup DeleteOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request) {
            return base.Channel.DeleteOutlet(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletGroup GetCurrencyDetailOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request) {
            return base.Channel.GetCurrencyDetailOutlet(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGvReg GetGiftVoucherById(Focus.CoreTransaction.UI.PosService.RequestGvReg request) {
            return base.Channel.GetGiftVoucherById(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGvReg GetStartingSeries(Focus.CoreTransaction.UI.PosService.RequestGvReg request) {
            return base.Channel.GetStartingSeries(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGvReg SaveGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGvReg request) {
            return base.Channel.SaveGiftVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGvReg UpdateGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGvReg request) {
            return base.Channel.UpdateGiftVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGvReg DeleteGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGvReg request) {
            return base.Channel.DeleteGiftVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGvReg CheckValidation(Focus.CoreTransaction.UI.PosService.RequestGvReg request) {
            return base.Channel.CheckValidation(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ExportGVRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request) {
            return base.Channel.ExportGVRegData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ImportGVRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request) {
            return base.Channel.ImportGVRegData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberType GetAllMemberTypeRecord(Focus.CoreTransaction.UI.PosService.RequestMemberType request) {
            return base.Channel.GetAllMemberTypeRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberType GetMemberTypeByName(Focus.CoreTransaction.UI.PosService.RequestMemberType request, string memberTypeName) {
            return base.Channel.GetMemberTypeByName(request, memberTypeName);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemesByName(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes) {
            return base.Channel.GetSchemesByName(requestSchemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemeDetailsByID(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes) {
            return base.Channel.GetSchemeDetailsByID(requestSchemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes) {
            return base.Channel.GetSchemes(requestSchemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemeDetailsByIDWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes) {
            return base.Channel.GetSchemeDetailsByIDWithUnits(requestSchemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes SaveSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes) {
            return base.Channel.SaveSchemes(requestschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes SaveSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes) {
            return base.Channel.SaveSchemesWithUnits(requestschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes UpdateSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes) {
            return base.Channel.UpdateSchemes(requestschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes UpdateSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes) {
            return base.Channel.UpdateSchemesWithUnits(requestschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemes DeleteSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes) {
            return base.Channel.DeleteSchemes(requestschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes GetFreeSchemesByName(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.GetFreeSchemesByName(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes GetFreeSchemeDetailsByID(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.GetFreeSchemeDetailsByID(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes GetFreeeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.GetFreeeSchemes(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes SaveFreeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.SaveFreeSchemes(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes SaveFreeSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.SaveFreeSchemesWithUnits(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes UpdateFreeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.UpdateFreeSchemes(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes UpdateFreeSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.UpdateFreeSchemesWithUnits(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes DeleteFreeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes) {
            return base.Channel.DeleteFreeSchemes(requestfreeschemes);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetByID_OldMethod(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.GetSchemeSetByID_OldMethod(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetByID(Focus.CoreTransaction.UI.PosService.RequestIdNamePair request) {
            return base.Channel.GetSchemeSetByID(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSets_OldMethod(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.GetSchemeSets_OldMethod(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseIdNamePair GetSchemeSets(Focus.CoreTransaction.UI.PosService.RequestIdNamePair request) {
            return base.Channel.GetSchemeSets(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetByIDWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.GetSchemeSetByIDWithUnits(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetInfo(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.GetSchemeSetInfo(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet SaveSchemeSet(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.SaveSchemeSet(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet SaveSchemeSetWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.SaveSchemeSetWithUnits(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet UpdateSchemeSet(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.UpdateSchemeSet(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet UpdateSchemeSetWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.UpdateSchemeSetWithUnits(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet DeleteSchemeSet(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.DeleteSchemeSet(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeSet CheckExistenceOfSetInTransaction(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset) {
            return base.Channel.CheckExistenceOfSetInTransaction(requestschemeset);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef GetSchemeDiscountBodyListByHeaderID(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.GetSchemeDiscountBodyListByHeaderID(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef GetSchemeDiscountBodyListByHeaderIDWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.GetSchemeDiscountBodyListByHeaderIDWithUnits(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef GetSchemeDiscountDefsByType(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.GetSchemeDiscountDefsByType(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseEmployeeTypes GetEmployeeTypes(Focus.CoreTransaction.UI.PosService.RequestEmployeeTypes request) {
            return base.Channel.GetEmployeeTypes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePaymentType GetPaymentTypes(Focus.CoreTransaction.UI.PosService.RequestPaymentType request) {
            return base.Channel.GetPaymentTypes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponsePaymentType GetCardTypesByPaymentType(Focus.CoreTransaction.UI.PosService.RequestPaymentType request) {
            return base.Channel.GetCardTypesByPaymentType(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBank GetBanks(Focus.CoreTransaction.UI.PosService.RequestBank request) {
            return base.Channel.GetBanks(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBankCardType GetBanksByCardType(Focus.CoreTransaction.UI.PosService.RequestBankCardType request) {
            return base.Channel.GetBanksByCardType(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef SaveSchemesDiscDef(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.SaveSchemesDiscDef(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef SaveSchemesDiscDefWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.SaveSchemesDiscDefWithUnits(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef UpdateSchemesDiscDef(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.UpdateSchemesDiscDef(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef UpdateSchemesDiscDefWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.UpdateSchemesDiscDefWithUnits(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef DeleteSchemesDiscDef(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.DeleteSchemesDiscDef(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef CheckForSchemeNameDuplicate(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request) {
            return base.Channel.CheckForSchemeNameDuplicate(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesBulkUpdate GetSchemesDefinedInAllScreens(Focus.CoreTransaction.UI.PosService.RequestSchemesBulkUpdate request) {
            return base.Channel.GetSchemesDefinedInAllScreens(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseSchemesBulkUpdate BulkUpdateSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemesBulkUpdate request) {
            return base.Channel.BulkUpdateSchemes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsGroup(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductsGroup(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProducts_GroupWise_New(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProducts_GroupWise_New(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductGroups(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductGroups(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsByParentId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request) {
            return base.Channel.GetProductsByParentId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseProductsCategory GetProductsCategory(Focus.CoreTransaction.UI.PosService.RequestProductsCategory request) {
            return base.Channel.GetProductsCategory(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseOutletsGroup GetOutlets(Focus.CoreTransaction.UI.PosService.RequestOutletsGroup request) {
            return base.Channel.GetOutlets(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBase ServeRequest(Focus.CoreTransaction.UI.PosService.RequestBase request) {
            return base.Channel.ServeRequest(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher SaveDiscVoucherSale(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request) {
            return base.Channel.SaveDiscVoucherSale(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher ValidateStartingSeries(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request) {
            return base.Channel.ValidateStartingSeries(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher GetRegisteredVoucherDetails(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request) {
            return base.Channel.GetRegisteredVoucherDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher UpdateDiscountVoucher(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request) {
            return base.Channel.UpdateDiscountVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher DeleteDiscountVoucher(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request) {
            return base.Channel.DeleteDiscountVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher SaveDiscountVoucher(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request) {
            return base.Channel.SaveDiscountVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher GetDiscountVoucherDefinition(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request) {
            return base.Channel.GetDiscountVoucherDefinition(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ExportDiscVoucherRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request) {
            return base.Channel.ExportDiscVoucherRegData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ImportDiscVoucherRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request) {
            return base.Channel.ImportDiscVoucherRegData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBBQConversion DeleteProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request) {
            return base.Channel.DeleteProductMapping(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBBQConversion GetAllMappingRecord(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request) {
            return base.Channel.GetAllMappingRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBBQConversion SaveProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request) {
            return base.Channel.SaveProductMapping(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBBQConversion ExportProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request) {
            return base.Channel.ExportProductMapping(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseBBQConversion ImportProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request) {
            return base.Channel.ImportProductMapping(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseReprintBill LoadBillVoucher(Focus.CoreTransaction.UI.PosService.RequestTransactionFilter request) {
            return base.Channel.LoadBillVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetNewMessagesCount(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.GetNewMessagesCount(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteSelectedMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.DeleteSelectedMessage(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ViewSelectedMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.ViewSelectedMessage(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteOldMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.DeleteOldMessage(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetNewMessages(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.GetNewMessages(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ViewConversation(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.ViewConversation(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetOlgMessageForRead(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.GetOlgMessageForRead(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetDataForMessageBroadCast(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.GetDataForMessageBroadCast(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast UpdateMessageRecords(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.UpdateMessageRecords(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast SaveMessageRecord(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.SaveMessageRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.DeleteMessage(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteMsgOfOneMonth(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.DeleteMsgOfOneMonth(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetMessageForOutlet(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.GetMessageForOutlet(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetDataForMsgBroadCastingOutletWise(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.GetDataForMsgBroadCastingOutletWise(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ImportMsgBroadCastingData(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.ImportMsgBroadCastingData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ExportMsgBroadCastingData(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request) {
            return base.Channel.ExportMsgBroadCastingData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetCounterListOfOutlet(Focus.CoreTransaction.UI.PosService.RequestCashInOut request) {
            return base.Channel.GetCounterListOfOutlet(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetMaxTransactionId(Focus.CoreTransaction.UI.PosService.RequestCashInOut request) {
            return base.Channel.GetMaxTransactionId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetAccountsDetails(Focus.CoreTransaction.UI.PosService.RequestCashInOut request) {
            return base.Channel.GetAccountsDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetCounterDetails(Focus.CoreTransaction.UI.PosService.RequestCashInOut request) {
            return base.Channel.GetCounterDetails(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetDenomination(Focus.CoreTransaction.UI.PosService.RequestCashInOut request) {
            return base.Channel.GetDenomination(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints DeleteOpeningBalSelectedRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.DeleteOpeningBalSelectedRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ExportMemberPointsOpenBal(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.ExportMemberPointsOpenBal(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportMemberPointsOpenBal(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.ImportMemberPointsOpenBal(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportPointsAcquiredRedmption(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.ImportPointsAcquiredRedmption(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ExportPointsAcquiredRedmption(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.ExportPointsAcquiredRedmption(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetActiveCardNoOfMember(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetActiveCardNoOfMember(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportOpeningBalanceFromExcel(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.ImportOpeningBalanceFromExcel(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetBalanceRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetBalanceRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints DeleteOpeningBalanceRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.DeleteOpeningBalanceRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetOpeningPointsMAXId(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetOpeningPointsMAXId(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetMembersInitRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetMembersInitRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetPostedPointsOfVoucher(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetPostedPointsOfVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportMemberPointsData(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.ImportMemberPointsData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ExportMemberPointsData(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.ExportMemberPointsData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints DeleteProduct(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.DeleteProduct(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints SaveMemberPointsAcquired(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.SaveMemberPointsAcquired(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetPointsDefinitionByMemberType(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetPointsDefinitionByMemberType(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetCalculatedMemberPoints(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetCalculatedMemberPoints(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints SaveMemberPointRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.SaveMemberPointRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetAllInitialRecordMemberPoint(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request) {
            return base.Channel.GetAllInitialRecordMemberPoint(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale ValidateGvStartingSeries(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.ValidateGvStartingSeries(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale DeleteGiftVoucherSale(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.DeleteGiftVoucherSale(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetOutletCounterName(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.GetOutletCounterName(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetMemberDetailById(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.GetMemberDetailById(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetAllInitialRecordGvSale(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.GetAllInitialRecordGvSale(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GiftVoucherSoldOrNot(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.GiftVoucherSoldOrNot(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetGiftVoucherForBillSettlement(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.GetGiftVoucherForBillSettlement(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetLatestStartingSeries(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request) {
            return base.Channel.GetLatestStartingSeries(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMasterCustomization SaveMasterCutomization(Focus.CoreTransaction.UI.PosService.RequestMasterCustomization request) {
            return base.Channel.SaveMasterCutomization(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMasterCustomization GetMasterCustomization(Focus.CoreTransaction.UI.PosService.RequestMasterCustomization request) {
            return base.Channel.GetMasterCustomization(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseMasterCustomization DeleteCustMasterBodyRecord(Focus.CoreTransaction.UI.PosService.RequestMasterCustomization request) {
            return base.Channel.DeleteCustMasterBodyRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCreditNote ImportCreditNoteData(Focus.CoreTransaction.UI.PosService.RequestCreditNote request) {
            return base.Channel.ImportCreditNoteData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCreditNote ExportCreditNoteData(Focus.CoreTransaction.UI.PosService.RequestCreditNote request) {
            return base.Channel.ExportCreditNoteData(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCreditNote DeleteCreditNote(Focus.CoreTransaction.UI.PosService.RequestCreditNote request) {
            return base.Channel.DeleteCreditNote(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCreditNote BillNoCreditedAlready(Focus.CoreTransaction.UI.PosService.RequestCreditNote request) {
            return base.Channel.BillNoCreditedAlready(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCreditNote GetAllRecords(Focus.CoreTransaction.UI.PosService.RequestCreditNote request) {
            return base.Channel.GetAllRecords(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition GetRegisteredGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request) {
            return base.Channel.GetRegisteredGiftVoucher(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition GetCurrencyDetail(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request) {
            return base.Channel.GetCurrencyDetail(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition SaveGiftVoucherDefinition(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request) {
            return base.Channel.SaveGiftVoucherDefinition(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition GetGvDefinationRecord(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request) {
            return base.Channel.GetGvDefinationRecord(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition UpdateGiftVoucherDefinition(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request) {
            return base.Channel.UpdateGiftVoucherDefinition(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition DeleteGvDefination(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request) {
            return base.Channel.DeleteGvDefination(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCompany CheckCompanyExists(Focus.CoreTransaction.UI.PosService.RequestCompany request) {
            return base.Channel.CheckCompanyExists(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseCompany CreateCompanyLanguageTables(Focus.CoreTransaction.UI.PosService.RequestCompany request) {
            return base.Channel.CreateCompanyLanguageTables(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry UpdateKitQuantity(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.UpdateKitQuantity(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetKitNamesAndBarCodes(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.GetKitNamesAndBarCodes(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetKitDataAndDocNumbers(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.GetKitDataAndDocNumbers(request);
        }
        
        public Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetKitDataAccoringTodDocNumber(Focus.CoreTransaction.UI.PosService.RequestKitEntry request) {
            return base.Channel.GetKitDataAccoringTodDocNumber(request);
        }
    }
}
