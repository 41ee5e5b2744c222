namespace Focus.CoreTransaction.UI.PosService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PosService.IPosServices")]
    public interface IPosServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISessionMgmt/SetSessions", ReplyAction="http://tempuri.org/ISessionMgmt/SetSessionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Focus.Common.DataStructs.InvalidSessionException), Action="http://tempuri.org/ISessionMgmt/SetSessionsInvalidSessionExceptionFault", Name="InvalidSessionException", Namespace="http://schemas.datacontract.org/2004/07/Focus.Common.DataStructs")]
        void SetSessions(System.Collections.Generic.Dictionary<string, Focus.Common.DataStructs.Session> m_Sessions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISessionMgmt/GetCompanyId", ReplyAction="http://tempuri.org/ISessionMgmt/GetCompanyIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Focus.Common.DataStructs.InvalidSessionException), Action="http://tempuri.org/ISessionMgmt/GetCompanyIdInvalidSessionExceptionFault", Name="InvalidSessionException", Namespace="http://schemas.datacontract.org/2004/07/Focus.Common.DataStructs")]
        int GetCompanyId(string strSessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISessionMgmt/GetLoginId", ReplyAction="http://tempuri.org/ISessionMgmt/GetLoginIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Focus.Common.DataStructs.InvalidSessionException), Action="http://tempuri.org/ISessionMgmt/GetLoginIdInvalidSessionExceptionFault", Name="InvalidSessionException", Namespace="http://schemas.datacontract.org/2004/07/Focus.Common.DataStructs")]
        int GetLoginId(string strSessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISessionMgmt/SetSessionLastAccessed", ReplyAction="http://tempuri.org/ISessionMgmt/SetSessionLastAccessedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Focus.Common.DataStructs.InvalidSessionException), Action="http://tempuri.org/ISessionMgmt/SetSessionLastAccessedInvalidSessionExceptionFault", Name="InvalidSessionException", Namespace="http://schemas.datacontract.org/2004/07/Focus.Common.DataStructs")]
        void SetSessionLastAccessed(string strSessionId, long iDateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISessionMgmt/LogoutSession", ReplyAction="http://tempuri.org/ISessionMgmt/LogoutSessionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Focus.Common.DataStructs.InvalidSessionException), Action="http://tempuri.org/ISessionMgmt/LogoutSessionInvalidSessionExceptionFault", Name="InvalidSessionException", Namespace="http://schemas.datacontract.org/2004/07/Focus.Common.DataStructs")]
        void LogoutSession(string strSessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetBodyPanelNameComboBox", ReplyAction="http://tempuri.org/IPosServices/GetBodyPanelNameComboBoxResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetBodyPanelNameComboBox(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFieldIdFromFocus", ReplyAction="http://tempuri.org/IPosServices/GetFieldIdFromFocusResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetFieldIdFromFocus(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetBodyPanelFieldId", ReplyAction="http://tempuri.org/IPosServices/GetBodyPanelFieldIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetBodyPanelFieldId(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetColMapIdFromPos", ReplyAction="http://tempuri.org/IPosServices/GetColMapIdFromPosResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetColMapIdFromPos(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAttributesToDisplay", ReplyAction="http://tempuri.org/IPosServices/GetAttributesToDisplayResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustCommon GetAttributesToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustCommon request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAttributedProduct", ReplyAction="http://tempuri.org/IPosServices/GetAttributedProductResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetAttributedProduct(Focus.CoreTransaction.UI.PosService.RequestCustCommon request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportCustTemplate", ReplyAction="http://tempuri.org/IPosServices/ExportCustTemplateResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ExportCustTemplate(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportHeaderExtraFields", ReplyAction="http://tempuri.org/IPosServices/ExportHeaderExtraFieldsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ExportHeaderExtraFields(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportCustTemplate", ReplyAction="http://tempuri.org/IPosServices/ImportCustTemplateResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ImportCustTemplate(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportHeaderExtraFields", ReplyAction="http://tempuri.org/IPosServices/ImportHeaderExtraFieldsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ImportHeaderExtraFields(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CheckImportTemplateExists", ReplyAction="http://tempuri.org/IPosServices/CheckImportTemplateExistsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustExportImport CheckImportTemplateExists(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportPosTemplatesSync", ReplyAction="http://tempuri.org/IPosServices/ExportPosTemplatesSyncResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ExportPosTemplatesSync(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportPosTemplatesSync", ReplyAction="http://tempuri.org/IPosServices/ImportPosTemplatesSyncResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustExportImport ImportPosTemplatesSync(Focus.CoreTransaction.UI.PosService.RequestCustExportImport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveTransSchemesApplied", ReplyAction="http://tempuri.org/IPosServices/SaveTransSchemesAppliedResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustTransaction SaveTransSchemesApplied(Focus.CoreTransaction.UI.PosService.RequestCustTransaction request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CheckTransSchemeApplied", ReplyAction="http://tempuri.org/IPosServices/CheckTransSchemeAppliedResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustTransaction CheckTransSchemeApplied(Focus.CoreTransaction.UI.PosService.RequestCustTransaction request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemesAppliedByTransactionId", ReplyAction="http://tempuri.org/IPosServices/GetSchemesAppliedByTransactionIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustTransaction GetSchemesAppliedByTransactionId(Focus.CoreTransaction.UI.PosService.RequestCustTransaction request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportSchemesAppliedByTransaction", ReplyAction="http://tempuri.org/IPosServices/ExportSchemesAppliedByTransactionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustTransSchemesAppliedImportExport ExportSchemesAppliedByTransaction(Focus.CoreTransaction.UI.PosService.RequestCustTransSchemesAppliedImportExport Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportSchemesAppliedByTransaction", ReplyAction="http://tempuri.org/IPosServices/ImportSchemesAppliedByTransactionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustTransSchemesAppliedImportExport ImportSchemesAppliedByTransaction(Focus.CoreTransaction.UI.PosService.RequestCustTransSchemesAppliedImportExport Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveExample", ReplyAction="http://tempuri.org/IPosServices/SaveExampleResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseExample SaveExample(Focus.CoreTransaction.UI.PosService.RequestExample request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetExample", ReplyAction="http://tempuri.org/IPosServices/GetExampleResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseExample GetExample(Focus.CoreTransaction.UI.PosService.RequestExample request, int ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetTreeDisplayTypes", ReplyAction="http://tempuri.org/IPosServices/GetTreeDisplayTypesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseTreeDisplayTypes GetTreeDisplayTypes(Focus.CoreTransaction.UI.PosService.RequestTreeDisplayTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/InsertHomeDelivery", ReplyAction="http://tempuri.org/IPosServices/InsertHomeDeliveryResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseHomeDelivery InsertHomeDelivery(Focus.CoreTransaction.UI.PosService.RequestHomeDelivery request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetHomeDeliveryDetails", ReplyAction="http://tempuri.org/IPosServices/GetHomeDeliveryDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseHomeDelivery GetHomeDeliveryDetails(Focus.CoreTransaction.UI.PosService.RequestHomeDelivery request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/InsertHomeDeliveryFeedback", ReplyAction="http://tempuri.org/IPosServices/InsertHomeDeliveryFeedbackResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseHomeDelivery InsertHomeDeliveryFeedback(Focus.CoreTransaction.UI.PosService.RequestHomeDelivery request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMemberNameCodeList", ReplyAction="http://tempuri.org/IPosServices/GetMemberNameCodeListResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMemberNameCodeList(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMemberPhoneList", ReplyAction="http://tempuri.org/IPosServices/GetMemberPhoneListResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMemberPhoneList(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMembersBySearchType", ReplyAction="http://tempuri.org/IPosServices/GetMembersBySearchTypeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMembersBySearchType(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetEmployee", ReplyAction="http://tempuri.org/IPosServices/GetEmployeeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetEmployee(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFilterSource", ReplyAction="http://tempuri.org/IPosServices/GetFilterSourceResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetFilterSource(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsByAdvanceSearch", ReplyAction="http://tempuri.org/IPosServices/GetProductsByAdvanceSearchResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetProductsByAdvanceSearch(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMembersByAdvanceSearch", ReplyAction="http://tempuri.org/IPosServices/GetMembersByAdvanceSearchResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetMembersByAdvanceSearch(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMembersByAdvanceSearch_Old", ReplyAction="http://tempuri.org/IPosServices/GetMembersByAdvanceSearch_OldResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMembersByAdvanceSearch_Old(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetTransactionsByAdvanceSearch", ReplyAction="http://tempuri.org/IPosServices/GetTransactionsByAdvanceSearchResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetTransactionsByAdvanceSearch(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAlternativeOrRelativeProducts", ReplyAction="http://tempuri.org/IPosServices/GetAlternativeOrRelativeProductsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSearchTypes GetAlternativeOrRelativeProducts(Focus.CoreTransaction.UI.PosService.RequestSearchTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductPromotionalMessage", ReplyAction="http://tempuri.org/IPosServices/GetProductPromotionalMessageResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg GetProductPromotionalMessage(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductPromotionalMessages", ReplyAction="http://tempuri.org/IPosServices/GetProductPromotionalMessagesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg GetProductPromotionalMessages(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/InsertProductPromotionalMessage", ReplyAction="http://tempuri.org/IPosServices/InsertProductPromotionalMessageResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg InsertProductPromotionalMessage(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateProductPromotionalMessage", ReplyAction="http://tempuri.org/IPosServices/UpdateProductPromotionalMessageResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProdPromotionalMsg UpdateProductPromotionalMessage(Focus.CoreTransaction.UI.PosService.RequestProdPromotionalMsg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/FilterItemPromotionMsgs", ReplyAction="http://tempuri.org/IPosServices/FilterItemPromotionMsgsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseItemSchemes FilterItemPromotionMsgs(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/RevertMemberPoints", ReplyAction="http://tempuri.org/IPosServices/RevertMemberPointsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails RevertMemberPoints(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductNamesAndMemberName", ReplyAction="http://tempuri.org/IPosServices/GetProductNamesAndMemberNameResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetProductNamesAndMemberName(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetVoucherExtraFieldsAndAbbrevation", ReplyAction="http://tempuri.org/IPosServices/GetVoucherExtraFieldsAndAbbrevationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetVoucherExtraFieldsAndAbbrevation(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetUniqueIdOfHeaderExtraField", ReplyAction="http://tempuri.org/IPosServices/GetUniqueIdOfHeaderExtraFieldResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetUniqueIdOfHeaderExtraField(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetJVVoucherNumber", ReplyAction="http://tempuri.org/IPosServices/GetJVVoucherNumberResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetJVVoucherNumber(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetJVVoucherNumbers", ReplyAction="http://tempuri.org/IPosServices/GetJVVoucherNumbersResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetJVVoucherNumbers(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetReturnedProductsQuantity", ReplyAction="http://tempuri.org/IPosServices/GetReturnedProductsQuantityResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSalesReturnDetails GetReturnedProductsQuantity(Focus.CoreTransaction.UI.PosService.RequestSalesReturnDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPreOrderDetails", ReplyAction="http://tempuri.org/IPosServices/GetPreOrderDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreOrderDetails GetPreOrderDetails(Focus.CoreTransaction.UI.PosService.RequestPreOrderDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAccumulatedPoints", ReplyAction="http://tempuri.org/IPosServices/GetAccumulatedPointsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreOrderDetails GetAccumulatedPoints(Focus.CoreTransaction.UI.PosService.RequestPreOrderDetails request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateProductPriceInPriceBook", ReplyAction="http://tempuri.org/IPosServices/UpdateProductPriceInPriceBookResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProduct UpdateProductPriceInPriceBook(Focus.CoreTransaction.UI.PosService.RequestProduct request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteProductPriceFromPriceBook", ReplyAction="http://tempuri.org/IPosServices/DeleteProductPriceFromPriceBookResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProduct DeleteProductPriceFromPriceBook(Focus.CoreTransaction.UI.PosService.RequestProduct request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetNumberOfDecimals", ReplyAction="http://tempuri.org/IPosServices/GetNumberOfDecimalsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetNumberOfDecimals(Focus.CoreTransaction.UI.PosService.RequestCommonPos request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetUserTransactionLimit", ReplyAction="http://tempuri.org/IPosServices/GetUserTransactionLimitResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetUserTransactionLimit(Focus.CoreTransaction.UI.PosService.RequestCommonPos request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductCodes", ReplyAction="http://tempuri.org/IPosServices/GetProductCodesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetProductCodes(Focus.CoreTransaction.UI.PosService.RequestCommonPos request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDayInDateTime", ReplyAction="http://tempuri.org/IPosServices/GetDayInDateTimeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCommonPos GetDayInDateTime(Focus.CoreTransaction.UI.PosService.RequestCommonPos request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCurrencyDetails", ReplyAction="http://tempuri.org/IPosServices/GetCurrencyDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBillSettlement GetCurrencyDetails(Focus.CoreTransaction.UI.PosService.RequestBillSettlement request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDiscountVoucherForBillSettlement", ReplyAction="http://tempuri.org/IPosServices/GetDiscountVoucherForBillSettlementResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBillSettlement GetDiscountVoucherForBillSettlement(Focus.CoreTransaction.UI.PosService.RequestBillSettlement request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveRefundDetails", ReplyAction="http://tempuri.org/IPosServices/SaveRefundDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBillSettlement SaveRefundDetails(Focus.CoreTransaction.UI.PosService.RequestBillSettlement request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportPaymentDetailsByTransaction", ReplyAction="http://tempuri.org/IPosServices/ExportPaymentDetailsByTransactionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePaymentDetailsImportExport ExportPaymentDetailsByTransaction(Focus.CoreTransaction.UI.PosService.RequestPaymentDetailsImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportSetsData", ReplyAction="http://tempuri.org/IPosServices/ExportSetsDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSetsImportExport ExportSetsData(Focus.CoreTransaction.UI.PosService.RequestSetsImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportSetsData", ReplyAction="http://tempuri.org/IPosServices/ImportSetsDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSetsImportExport ImportSetsData(Focus.CoreTransaction.UI.PosService.RequestSetsImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetTblManagementPreferences", ReplyAction="http://tempuri.org/IPosServices/GetTblManagementPreferencesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetTblManagementPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPosPreferences", ReplyAction="http://tempuri.org/IPosServices/GetPosPreferencesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPosPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/OccupiedTransferTable", ReplyAction="http://tempuri.org/IPosServices/OccupiedTransferTableResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseTable OccupiedTransferTable(Focus.CoreTransaction.UI.PosService.RequestTable request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/FreeTablesAfterSettlement", ReplyAction="http://tempuri.org/IPosServices/FreeTablesAfterSettlementResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseTable FreeTablesAfterSettlement(Focus.CoreTransaction.UI.PosService.RequestTable request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutletTree_Counter", ReplyAction="http://tempuri.org/IPosServices/GetOutletTree_CounterResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutlets GetOutletTree_Counter(Focus.CoreTransaction.UI.PosService.RequestOutlets request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutlet_Groups", ReplyAction="http://tempuri.org/IPosServices/GetOutlet_GroupsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutlets GetOutlet_Groups(Focus.CoreTransaction.UI.PosService.RequestOutlets request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutlet_Leafs", ReplyAction="http://tempuri.org/IPosServices/GetOutlet_LeafsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutlets GetOutlet_Leafs(Focus.CoreTransaction.UI.PosService.RequestOutlets request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProducts_OldMethod", ReplyAction="http://tempuri.org/IPosServices/GetProducts_OldMethodResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProducts GetProducts_OldMethod(Focus.CoreTransaction.UI.PosService.RequestProducts request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProducts", ReplyAction="http://tempuri.org/IPosServices/GetProductsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProducts(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsListBasedOnLeafIds", ReplyAction="http://tempuri.org/IPosServices/GetProductsListBasedOnLeafIdsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnLeafIds(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsListBasedOnGroupId", ReplyAction="http://tempuri.org/IPosServices/GetProductsListBasedOnGroupIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnGroupId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductGroupsWithUnits", ReplyAction="http://tempuri.org/IPosServices/GetProductGroupsWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductGroupsWithUnits(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetUnitsConversionListBasedOnGroupId", ReplyAction="http://tempuri.org/IPosServices/GetUnitsConversionListBasedOnGroupIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetUnitsConversionListBasedOnGroupId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsListBasedOnGroupIdWithUnits", ReplyAction="http://tempuri.org/IPosServices/GetProductsListBasedOnGroupIdWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnGroupIdWithUnits(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsListBasedOnLeafIdsWithUnits", ReplyAction="http://tempuri.org/IPosServices/GetProductsListBasedOnLeafIdsWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsListBasedOnLeafIdsWithUnits(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMemberNameAndCode", ReplyAction="http://tempuri.org/IPosServices/GetMemberNameAndCodeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMemberNameAndCode(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAllSchemesMatchingByItemID", ReplyAction="http://tempuri.org/IPosServices/GetAllSchemesMatchingByItemIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseItemSchemes GetAllSchemesMatchingByItemID(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPOSSchemes", ReplyAction="http://tempuri.org/IPosServices/GetPOSSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseItemSchemes GetPOSSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ConvertProdIdsToTable", ReplyAction="http://tempuri.org/IPosServices/ConvertProdIdsToTableResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProducts ConvertProdIdsToTable(Focus.CoreTransaction.UI.PosService.RequestItemSchemes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCumulativeBillQty", ReplyAction="http://tempuri.org/IPosServices/GetCumulativeBillQtyResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSingleResult GetCumulativeBillQty(Focus.CoreTransaction.UI.PosService.RequestSchemes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetValidSchemes", ReplyAction="http://tempuri.org/IPosServices/GetValidSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseValidSchemes GetValidSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPerviousBillsValues", ReplyAction="http://tempuri.org/IPosServices/GetPerviousBillsValuesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSingleResult GetPerviousBillsValues(Focus.CoreTransaction.UI.PosService.RequestSchemes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SearchProductsInPerviousBills", ReplyAction="http://tempuri.org/IPosServices/SearchProductsInPerviousBillsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSingleResult SearchProductsInPerviousBills(Focus.CoreTransaction.UI.PosService.RequestSchemes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetValidSchemesBySchemeIds", ReplyAction="http://tempuri.org/IPosServices/GetValidSchemesBySchemeIdsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseValidSchemes GetValidSchemesBySchemeIds(Focus.CoreTransaction.UI.PosService.RequestSchemesFilter request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportSchemesData", ReplyAction="http://tempuri.org/IPosServices/ExportSchemesDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ExportSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportSchemesData", ReplyAction="http://tempuri.org/IPosServices/ImportSchemesDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ImportSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportFreeSchemesData", ReplyAction="http://tempuri.org/IPosServices/ExportFreeSchemesDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ExportFreeSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportSchemesDiscountData", ReplyAction="http://tempuri.org/IPosServices/ExportSchemesDiscountDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ExportSchemesDiscountData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportFreeSchemesData", ReplyAction="http://tempuri.org/IPosServices/ImportFreeSchemesDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ImportFreeSchemesData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportSchemesDiscountData", ReplyAction="http://tempuri.org/IPosServices/ImportSchemesDiscountDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesImportExport ImportSchemesDiscountData(Focus.CoreTransaction.UI.PosService.RequestSchemesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetUnitsByProductId", ReplyAction="http://tempuri.org/IPosServices/GetUnitsByProductIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetUnitsByProductId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPosMenuData", ReplyAction="http://tempuri.org/IPosServices/GetPosMenuDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePosMenu GetPosMenuData(Focus.CoreTransaction.UI.PosService.RequestPosMenu request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SavePreferences", ReplyAction="http://tempuri.org/IPosServices/SavePreferencesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences SavePreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SavePreference", ReplyAction="http://tempuri.org/IPosServices/SavePreferenceResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences SavePreference(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPreferences", ReplyAction="http://tempuri.org/IPosServices/GetPreferencesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAllAccounts", ReplyAction="http://tempuri.org/IPosServices/GetAllAccountsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetAllAccounts(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetGenlTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetGenlTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetGenlTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetGeneralPreferences", ReplyAction="http://tempuri.org/IPosServices/GetGeneralPreferencesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetGeneralPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDrivrAndPortsTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetDrivrAndPortsTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetDrivrAndPortsTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMiscTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetMiscTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetMiscTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMiscOthrsTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetMiscOthrsTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetMiscOthrsTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetInvntryBatchNosTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetInvntryBatchNosTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetInvntryBatchNosTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPrefOutletsTabSetngs", ReplyAction="http://tempuri.org/IPosServices/GetPrefOutletsTabSetngsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPrefOutletsTabSetngs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetInvntryTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetInvntryTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetInvntryTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAccountTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetAccountTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetAccountTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutletTabPrefsByOutletID", ReplyAction="http://tempuri.org/IPosServices/GetOutletTabPrefsByOutletIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetOutletTabPrefsByOutletID(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetVoucherTypes", ReplyAction="http://tempuri.org/IPosServices/GetVoucherTypesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProdnProcessVochr GetVoucherTypes(Focus.CoreTransaction.UI.PosService.RequestProdnProcessVochr request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAccountsTabDetails", ReplyAction="http://tempuri.org/IPosServices/GetAccountsTabDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferencesAccntsTab GetAccountsTabDetails(Focus.CoreTransaction.UI.PosService.RequestPreferencesAccntsTab request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPostingTabPrefs", ReplyAction="http://tempuri.org/IPosServices/GetPostingTabPrefsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences GetPostingTabPrefs(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetVoucherType", ReplyAction="http://tempuri.org/IPosServices/GetVoucherTypeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseVoucher GetVoucherType(Focus.CoreTransaction.UI.PosService.RequestVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutletListHavingPrefncesDefined", ReplyAction="http://tempuri.org/IPosServices/GetOutletListHavingPrefncesDefinedResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletsGroup GetOutletListHavingPrefncesDefined(Focus.CoreTransaction.UI.PosService.RequestOutletsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateOutletPreferences", ReplyAction="http://tempuri.org/IPosServices/UpdateOutletPreferencesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences UpdateOutletPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CopyOutletPreferences", ReplyAction="http://tempuri.org/IPosServices/CopyOutletPreferencesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferences CopyOutletPreferences(Focus.CoreTransaction.UI.PosService.RequestPreferences request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportPreferencesData", ReplyAction="http://tempuri.org/IPosServices/ExportPreferencesDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferencesImportExport ExportPreferencesData(Focus.CoreTransaction.UI.PosService.RequestPreferencesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportPreferencesData", ReplyAction="http://tempuri.org/IPosServices/ImportPreferencesDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePreferencesImportExport ImportPreferencesData(Focus.CoreTransaction.UI.PosService.RequestPreferencesImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveTemplate", ReplyAction="http://tempuri.org/IPosServices/SaveTemplateResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustTemplate SaveTemplate(Focus.CoreTransaction.UI.PosService.RequestCustTemplate request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetTemplateId", ReplyAction="http://tempuri.org/IPosServices/GetTemplateIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustTemplate GetTemplateId(Focus.CoreTransaction.UI.PosService.RequestCustTemplate request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetLayouts", ReplyAction="http://tempuri.org/IPosServices/GetLayoutsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLayout GetLayouts(Focus.CoreTransaction.UI.PosService.RequestCustLayout request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveLayout", ReplyAction="http://tempuri.org/IPosServices/SaveLayoutResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLayout SaveLayout(Focus.CoreTransaction.UI.PosService.RequestCustLayout request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateLayout", ReplyAction="http://tempuri.org/IPosServices/UpdateLayoutResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLayout UpdateLayout(Focus.CoreTransaction.UI.PosService.RequestCustLayout request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteLayout", ReplyAction="http://tempuri.org/IPosServices/DeleteLayoutResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLayout DeleteLayout(Focus.CoreTransaction.UI.PosService.RequestCustLayout request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportPosCustmization", ReplyAction="http://tempuri.org/IPosServices/ExportPosCustmizationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLayout ExportPosCustmization(Focus.CoreTransaction.UI.PosService.RequestCustLayout request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportPosCustmization", ReplyAction="http://tempuri.org/IPosServices/ImportPosCustmizationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLayout ImportPosCustmization(Focus.CoreTransaction.UI.PosService.RequestCustLayout request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetButtonsByTemplateID", ReplyAction="http://tempuri.org/IPosServices/GetButtonsByTemplateIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel GetButtonsByTemplateID(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveBottomPanel", ReplyAction="http://tempuri.org/IPosServices/SaveBottomPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel SaveBottomPanel(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateBottomPanel", ReplyAction="http://tempuri.org/IPosServices/UpdateBottomPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel UpdateBottomPanel(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteBottomPanel", ReplyAction="http://tempuri.org/IPosServices/DeleteBottomPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel DeleteBottomPanel(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFooterPanelToDisplay", ReplyAction="http://tempuri.org/IPosServices/GetFooterPanelToDisplayResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBottomPanel GetFooterPanelToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustBottomPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveLeftPanel", ReplyAction="http://tempuri.org/IPosServices/SaveLeftPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel SaveLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteLeftPanel", ReplyAction="http://tempuri.org/IPosServices/DeleteLeftPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel DeleteLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetLeftPanel", ReplyAction="http://tempuri.org/IPosServices/GetLeftPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel GetLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request, int BottomPanelID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetLeftPanelToDisplay", ReplyAction="http://tempuri.org/IPosServices/GetLeftPanelToDisplayResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanelDisplay GetLeftPanelToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanelDisplay request, int BottomPanelID, int RowNumber, ref int RowCount, ref int TotalRecCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetShortcutsDisplayFromDb", ReplyAction="http://tempuri.org/IPosServices/GetShortcutsDisplayFromDbResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustShortcutsDisplay GetShortcutsDisplayFromDb(Focus.CoreTransaction.UI.PosService.RequestCustShortcutsDisplay request, int BottomPanelID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFooterPanelShortcuts", ReplyAction="http://tempuri.org/IPosServices/GetFooterPanelShortcutsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustLeftPanel GetFooterPanelShortcuts(Focus.CoreTransaction.UI.PosService.RequestCustLeftPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveDefaultLeftPanel", ReplyAction="http://tempuri.org/IPosServices/SaveDefaultLeftPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel SaveDefaultLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteDefaultLeftPanel", ReplyAction="http://tempuri.org/IPosServices/DeleteDefaultLeftPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel DeleteDefaultLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDefaultLeftPanel", ReplyAction="http://tempuri.org/IPosServices/GetDefaultLeftPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel GetDefaultLeftPanel(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request, int TemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDefaultFooterButton", ReplyAction="http://tempuri.org/IPosServices/GetDefaultFooterButtonResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanel GetDefaultFooterButton(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanel request, int TemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDefaultLeftPanelToDisplay", ReplyAction="http://tempuri.org/IPosServices/GetDefaultLeftPanelToDisplayResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanelDisplay GetDefaultLeftPanelToDisplay(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanelDisplay request, int TemplateID, int ParentID, int RowNumber, ref int RowCount, ref int TotalRecCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDefLeftPanelParentID", ReplyAction="http://tempuri.org/IPosServices/GetDefLeftPanelParentIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanelParent GetDefLeftPanelParentID(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanelParent request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDefLeftPanelParentName", ReplyAction="http://tempuri.org/IPosServices/GetDefLeftPanelParentNameResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustDefLeftPanelParent GetDefLeftPanelParentName(Focus.CoreTransaction.UI.PosService.RequestCustDefLeftPanelParent request, int ProductID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsShortcutsImageFromDb", ReplyAction="http://tempuri.org/IPosServices/GetProductsShortcutsImageFromDbResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustProductsDisplay GetProductsShortcutsImageFromDb(Focus.CoreTransaction.UI.PosService.RequestCustProductsDisplay request, int TemplateId, ref short ButtonType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveBodyPanel", ReplyAction="http://tempuri.org/IPosServices/SaveBodyPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel SaveBodyPanel(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteBodyPanel", ReplyAction="http://tempuri.org/IPosServices/DeleteBodyPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel DeleteBodyPanel(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetBodyPanel", ReplyAction="http://tempuri.org/IPosServices/GetBodyPanelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetBodyPanel(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetLineWiseFields", ReplyAction="http://tempuri.org/IPosServices/GetLineWiseFieldsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetLineWiseFields(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFooterInputs", ReplyAction="http://tempuri.org/IPosServices/GetFooterInputsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetFooterInputs(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetVoucherFieldsFromERP", ReplyAction="http://tempuri.org/IPosServices/GetVoucherFieldsFromERPResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetVoucherFieldsFromERP(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetColMapIdFromFocus", ReplyAction="http://tempuri.org/IPosServices/GetColMapIdFromFocusResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCustBodyPanel GetColMapIdFromFocus(Focus.CoreTransaction.UI.PosService.RequestCustBodyPanel request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateKitPrice", ReplyAction="http://tempuri.org/IPosServices/UpdateKitPriceResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry UpdateKitPrice(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteKitPrice", ReplyAction="http://tempuri.org/IPosServices/DeleteKitPriceResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry DeleteKitPrice(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDekittingDocNumbers", ReplyAction="http://tempuri.org/IPosServices/GetDekittingDocNumbersResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetDekittingDocNumbers(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteDekittingRecord", ReplyAction="http://tempuri.org/IPosServices/DeleteDekittingRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry DeleteDekittingRecord(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDekittingRecord", ReplyAction="http://tempuri.org/IPosServices/GetDekittingRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetDekittingRecord(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCardTypeName", ReplyAction="http://tempuri.org/IPosServices/GetCardTypeNameResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetCardTypeName(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMembersRecord", ReplyAction="http://tempuri.org/IPosServices/GetMembersRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMembersRecord(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMembers", ReplyAction="http://tempuri.org/IPosServices/GetMembersResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMembers(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSelectedMembersRecord", ReplyAction="http://tempuri.org/IPosServices/GetSelectedMembersRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetSelectedMembersRecord(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMemberInfoById", ReplyAction="http://tempuri.org/IPosServices/GetMemberInfoByIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberDetail GetMemberInfoById(Focus.CoreTransaction.UI.PosService.RequestMemberDetail request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveCardDetail", ReplyAction="http://tempuri.org/IPosServices/SaveCardDetailResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberCardReg SaveCardDetail(Focus.CoreTransaction.UI.PosService.RequestMemberCardReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateCardDetail", ReplyAction="http://tempuri.org/IPosServices/UpdateCardDetailResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberCardReg UpdateCardDetail(Focus.CoreTransaction.UI.PosService.RequestMemberCardReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCardSeriesRecord", ReplyAction="http://tempuri.org/IPosServices/GetCardSeriesRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberCardReg GetCardSeriesRecord(Focus.CoreTransaction.UI.PosService.RequestMemberCardReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetShiftRecord", ReplyAction="http://tempuri.org/IPosServices/GetShiftRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseShiftMaster GetShiftRecord(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveShift", ReplyAction="http://tempuri.org/IPosServices/SaveShiftResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseShiftMaster SaveShift(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateShift", ReplyAction="http://tempuri.org/IPosServices/UpdateShiftResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseShiftMaster UpdateShift(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request, int ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteShift", ReplyAction="http://tempuri.org/IPosServices/DeleteShiftResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseShiftMaster DeleteShift(Focus.CoreTransaction.UI.PosService.RequestShiftMaster request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateOutlet", ReplyAction="http://tempuri.org/IPosServices/UpdateOutletResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletGroup UpdateOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request, int iId, int iMasterId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutletRecord", ReplyAction="http://tempuri.org/IPosServices/GetOutletRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletGroup GetOutletRecord(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCalenderDetail", ReplyAction="http://tempuri.org/IPosServices/GetCalenderDetailResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletGroup GetCalenderDetail(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveOutlet", ReplyAction="http://tempuri.org/IPosServices/SaveOutletResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletGroup SaveOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SearchOutlet", ReplyAction="http://tempuri.org/IPosServices/SearchOutletResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletGroup SearchOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request, string sName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteOutlet", ReplyAction="http://tempuri.org/IPosServices/DeleteOutletResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletGroup DeleteOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCurrencyDetailOutlet", ReplyAction="http://tempuri.org/IPosServices/GetCurrencyDetailOutletResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletGroup GetCurrencyDetailOutlet(Focus.CoreTransaction.UI.PosService.RequestOutletGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetGiftVoucherById", ReplyAction="http://tempuri.org/IPosServices/GetGiftVoucherByIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGvReg GetGiftVoucherById(Focus.CoreTransaction.UI.PosService.RequestGvReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetStartingSeries", ReplyAction="http://tempuri.org/IPosServices/GetStartingSeriesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGvReg GetStartingSeries(Focus.CoreTransaction.UI.PosService.RequestGvReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveGiftVoucher", ReplyAction="http://tempuri.org/IPosServices/SaveGiftVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGvReg SaveGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGvReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateGiftVoucher", ReplyAction="http://tempuri.org/IPosServices/UpdateGiftVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGvReg UpdateGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGvReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteGiftVoucher", ReplyAction="http://tempuri.org/IPosServices/DeleteGiftVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGvReg DeleteGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGvReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CheckValidation", ReplyAction="http://tempuri.org/IPosServices/CheckValidationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGvReg CheckValidation(Focus.CoreTransaction.UI.PosService.RequestGvReg request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportGVRegData", ReplyAction="http://tempuri.org/IPosServices/ExportGVRegDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ExportGVRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportGVRegData", ReplyAction="http://tempuri.org/IPosServices/ImportGVRegDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ImportGVRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAllMemberTypeRecord", ReplyAction="http://tempuri.org/IPosServices/GetAllMemberTypeRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberType GetAllMemberTypeRecord(Focus.CoreTransaction.UI.PosService.RequestMemberType request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMemberTypeByName", ReplyAction="http://tempuri.org/IPosServices/GetMemberTypeByNameResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberType GetMemberTypeByName(Focus.CoreTransaction.UI.PosService.RequestMemberType request, string memberTypeName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemesByName", ReplyAction="http://tempuri.org/IPosServices/GetSchemesByNameResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemesByName(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeDetailsByID", ReplyAction="http://tempuri.org/IPosServices/GetSchemeDetailsByIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemeDetailsByID(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemes", ReplyAction="http://tempuri.org/IPosServices/GetSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeDetailsByIDWithUnits", ReplyAction="http://tempuri.org/IPosServices/GetSchemeDetailsByIDWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes GetSchemeDetailsByIDWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemes requestSchemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveSchemes", ReplyAction="http://tempuri.org/IPosServices/SaveSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes SaveSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveSchemesWithUnits", ReplyAction="http://tempuri.org/IPosServices/SaveSchemesWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes SaveSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateSchemes", ReplyAction="http://tempuri.org/IPosServices/UpdateSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes UpdateSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateSchemesWithUnits", ReplyAction="http://tempuri.org/IPosServices/UpdateSchemesWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes UpdateSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteSchemes", ReplyAction="http://tempuri.org/IPosServices/DeleteSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemes DeleteSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemes requestschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFreeSchemesByName", ReplyAction="http://tempuri.org/IPosServices/GetFreeSchemesByNameResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes GetFreeSchemesByName(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFreeSchemeDetailsByID", ReplyAction="http://tempuri.org/IPosServices/GetFreeSchemeDetailsByIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes GetFreeSchemeDetailsByID(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetFreeeSchemes", ReplyAction="http://tempuri.org/IPosServices/GetFreeeSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes GetFreeeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveFreeSchemes", ReplyAction="http://tempuri.org/IPosServices/SaveFreeSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes SaveFreeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveFreeSchemesWithUnits", ReplyAction="http://tempuri.org/IPosServices/SaveFreeSchemesWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes SaveFreeSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateFreeSchemes", ReplyAction="http://tempuri.org/IPosServices/UpdateFreeSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes UpdateFreeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateFreeSchemesWithUnits", ReplyAction="http://tempuri.org/IPosServices/UpdateFreeSchemesWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes UpdateFreeSchemesWithUnits(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteFreeSchemes", ReplyAction="http://tempuri.org/IPosServices/DeleteFreeSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseFreeSchemes DeleteFreeSchemes(Focus.CoreTransaction.UI.PosService.RequestFreeSchemes requestfreeschemes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeSetByID_OldMethod", ReplyAction="http://tempuri.org/IPosServices/GetSchemeSetByID_OldMethodResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetByID_OldMethod(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeSetByID", ReplyAction="http://tempuri.org/IPosServices/GetSchemeSetByIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetByID(Focus.CoreTransaction.UI.PosService.RequestIdNamePair request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeSets_OldMethod", ReplyAction="http://tempuri.org/IPosServices/GetSchemeSets_OldMethodResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSets_OldMethod(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeSets", ReplyAction="http://tempuri.org/IPosServices/GetSchemeSetsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseIdNamePair GetSchemeSets(Focus.CoreTransaction.UI.PosService.RequestIdNamePair request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeSetByIDWithUnits", ReplyAction="http://tempuri.org/IPosServices/GetSchemeSetByIDWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetByIDWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeSetInfo", ReplyAction="http://tempuri.org/IPosServices/GetSchemeSetInfoResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet GetSchemeSetInfo(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveSchemeSet", ReplyAction="http://tempuri.org/IPosServices/SaveSchemeSetResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet SaveSchemeSet(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveSchemeSetWithUnits", ReplyAction="http://tempuri.org/IPosServices/SaveSchemeSetWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet SaveSchemeSetWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateSchemeSet", ReplyAction="http://tempuri.org/IPosServices/UpdateSchemeSetResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet UpdateSchemeSet(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateSchemeSetWithUnits", ReplyAction="http://tempuri.org/IPosServices/UpdateSchemeSetWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet UpdateSchemeSetWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteSchemeSet", ReplyAction="http://tempuri.org/IPosServices/DeleteSchemeSetResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet DeleteSchemeSet(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CheckExistenceOfSetInTransaction", ReplyAction="http://tempuri.org/IPosServices/CheckExistenceOfSetInTransactionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeSet CheckExistenceOfSetInTransaction(Focus.CoreTransaction.UI.PosService.RequestSchemeSet requestschemeset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeDiscountBodyListByHeaderID", ReplyAction="http://tempuri.org/IPosServices/GetSchemeDiscountBodyListByHeaderIDResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef GetSchemeDiscountBodyListByHeaderID(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeDiscountBodyListByHeaderIDWithUnits", ReplyAction="http://tempuri.org/IPosServices/GetSchemeDiscountBodyListByHeaderIDWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef GetSchemeDiscountBodyListByHeaderIDWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemeDiscountDefsByType", ReplyAction="http://tempuri.org/IPosServices/GetSchemeDiscountDefsByTypeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef GetSchemeDiscountDefsByType(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetEmployeeTypes", ReplyAction="http://tempuri.org/IPosServices/GetEmployeeTypesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseEmployeeTypes GetEmployeeTypes(Focus.CoreTransaction.UI.PosService.RequestEmployeeTypes request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPaymentTypes", ReplyAction="http://tempuri.org/IPosServices/GetPaymentTypesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePaymentType GetPaymentTypes(Focus.CoreTransaction.UI.PosService.RequestPaymentType request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCardTypesByPaymentType", ReplyAction="http://tempuri.org/IPosServices/GetCardTypesByPaymentTypeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponsePaymentType GetCardTypesByPaymentType(Focus.CoreTransaction.UI.PosService.RequestPaymentType request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetBanks", ReplyAction="http://tempuri.org/IPosServices/GetBanksResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBank GetBanks(Focus.CoreTransaction.UI.PosService.RequestBank request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetBanksByCardType", ReplyAction="http://tempuri.org/IPosServices/GetBanksByCardTypeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBankCardType GetBanksByCardType(Focus.CoreTransaction.UI.PosService.RequestBankCardType request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveSchemesDiscDef", ReplyAction="http://tempuri.org/IPosServices/SaveSchemesDiscDefResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef SaveSchemesDiscDef(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveSchemesDiscDefWithUnits", ReplyAction="http://tempuri.org/IPosServices/SaveSchemesDiscDefWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef SaveSchemesDiscDefWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateSchemesDiscDef", ReplyAction="http://tempuri.org/IPosServices/UpdateSchemesDiscDefResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef UpdateSchemesDiscDef(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateSchemesDiscDefWithUnits", ReplyAction="http://tempuri.org/IPosServices/UpdateSchemesDiscDefWithUnitsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef UpdateSchemesDiscDefWithUnits(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteSchemesDiscDef", ReplyAction="http://tempuri.org/IPosServices/DeleteSchemesDiscDefResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef DeleteSchemesDiscDef(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CheckForSchemeNameDuplicate", ReplyAction="http://tempuri.org/IPosServices/CheckForSchemeNameDuplicateResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemeDiscDef CheckForSchemeNameDuplicate(Focus.CoreTransaction.UI.PosService.RequestSchemeDiscDef request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetSchemesDefinedInAllScreens", ReplyAction="http://tempuri.org/IPosServices/GetSchemesDefinedInAllScreensResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesBulkUpdate GetSchemesDefinedInAllScreens(Focus.CoreTransaction.UI.PosService.RequestSchemesBulkUpdate request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/BulkUpdateSchemes", ReplyAction="http://tempuri.org/IPosServices/BulkUpdateSchemesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseSchemesBulkUpdate BulkUpdateSchemes(Focus.CoreTransaction.UI.PosService.RequestSchemesBulkUpdate request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsGroup", ReplyAction="http://tempuri.org/IPosServices/GetProductsGroupResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsGroup(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProducts_GroupWise_New", ReplyAction="http://tempuri.org/IPosServices/GetProducts_GroupWise_NewResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProducts_GroupWise_New(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductGroups", ReplyAction="http://tempuri.org/IPosServices/GetProductGroupsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductGroups(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsByParentId", ReplyAction="http://tempuri.org/IPosServices/GetProductsByParentIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsGroup GetProductsByParentId(Focus.CoreTransaction.UI.PosService.RequestProductsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetProductsCategory", ReplyAction="http://tempuri.org/IPosServices/GetProductsCategoryResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseProductsCategory GetProductsCategory(Focus.CoreTransaction.UI.PosService.RequestProductsCategory request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutlets", ReplyAction="http://tempuri.org/IPosServices/GetOutletsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseOutletsGroup GetOutlets(Focus.CoreTransaction.UI.PosService.RequestOutletsGroup request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ServeRequest", ReplyAction="http://tempuri.org/IPosServices/ServeRequestResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBase ServeRequest(Focus.CoreTransaction.UI.PosService.RequestBase request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveDiscVoucherSale", ReplyAction="http://tempuri.org/IPosServices/SaveDiscVoucherSaleResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher SaveDiscVoucherSale(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ValidateStartingSeries", ReplyAction="http://tempuri.org/IPosServices/ValidateStartingSeriesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher ValidateStartingSeries(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetRegisteredVoucherDetails", ReplyAction="http://tempuri.org/IPosServices/GetRegisteredVoucherDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher GetRegisteredVoucherDetails(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateDiscountVoucher", ReplyAction="http://tempuri.org/IPosServices/UpdateDiscountVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher UpdateDiscountVoucher(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteDiscountVoucher", ReplyAction="http://tempuri.org/IPosServices/DeleteDiscountVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher DeleteDiscountVoucher(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveDiscountVoucher", ReplyAction="http://tempuri.org/IPosServices/SaveDiscountVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher SaveDiscountVoucher(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDiscountVoucherDefinition", ReplyAction="http://tempuri.org/IPosServices/GetDiscountVoucherDefinitionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseDiscountVoucher GetDiscountVoucherDefinition(Focus.CoreTransaction.UI.PosService.RequestDiscountVoucher request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportDiscVoucherRegData", ReplyAction="http://tempuri.org/IPosServices/ExportDiscVoucherRegDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ExportDiscVoucherRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportDiscVoucherRegData", ReplyAction="http://tempuri.org/IPosServices/ImportDiscVoucherRegDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseVoucherImportExport ImportDiscVoucherRegData(Focus.CoreTransaction.UI.PosService.RequestVoucherImportExport request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteProductMapping", ReplyAction="http://tempuri.org/IPosServices/DeleteProductMappingResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBBQConversion DeleteProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAllMappingRecord", ReplyAction="http://tempuri.org/IPosServices/GetAllMappingRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBBQConversion GetAllMappingRecord(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveProductMapping", ReplyAction="http://tempuri.org/IPosServices/SaveProductMappingResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBBQConversion SaveProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportProductMapping", ReplyAction="http://tempuri.org/IPosServices/ExportProductMappingResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBBQConversion ExportProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportProductMapping", ReplyAction="http://tempuri.org/IPosServices/ImportProductMappingResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseBBQConversion ImportProductMapping(Focus.CoreTransaction.UI.PosService.RequestBBQConversion request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/LoadBillVoucher", ReplyAction="http://tempuri.org/IPosServices/LoadBillVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseReprintBill LoadBillVoucher(Focus.CoreTransaction.UI.PosService.RequestTransactionFilter request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetNewMessagesCount", ReplyAction="http://tempuri.org/IPosServices/GetNewMessagesCountResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetNewMessagesCount(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteSelectedMessage", ReplyAction="http://tempuri.org/IPosServices/DeleteSelectedMessageResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteSelectedMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ViewSelectedMessage", ReplyAction="http://tempuri.org/IPosServices/ViewSelectedMessageResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ViewSelectedMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteOldMessage", ReplyAction="http://tempuri.org/IPosServices/DeleteOldMessageResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteOldMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetNewMessages", ReplyAction="http://tempuri.org/IPosServices/GetNewMessagesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetNewMessages(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ViewConversation", ReplyAction="http://tempuri.org/IPosServices/ViewConversationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ViewConversation(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOlgMessageForRead", ReplyAction="http://tempuri.org/IPosServices/GetOlgMessageForReadResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetOlgMessageForRead(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDataForMessageBroadCast", ReplyAction="http://tempuri.org/IPosServices/GetDataForMessageBroadCastResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetDataForMessageBroadCast(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateMessageRecords", ReplyAction="http://tempuri.org/IPosServices/UpdateMessageRecordsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast UpdateMessageRecords(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveMessageRecord", ReplyAction="http://tempuri.org/IPosServices/SaveMessageRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast SaveMessageRecord(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteMessage", ReplyAction="http://tempuri.org/IPosServices/DeleteMessageResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteMessage(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteMsgOfOneMonth", ReplyAction="http://tempuri.org/IPosServices/DeleteMsgOfOneMonthResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast DeleteMsgOfOneMonth(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMessageForOutlet", ReplyAction="http://tempuri.org/IPosServices/GetMessageForOutletResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetMessageForOutlet(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDataForMsgBroadCastingOutletWise", ReplyAction="http://tempuri.org/IPosServices/GetDataForMsgBroadCastingOutletWiseResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast GetDataForMsgBroadCastingOutletWise(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportMsgBroadCastingData", ReplyAction="http://tempuri.org/IPosServices/ImportMsgBroadCastingDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ImportMsgBroadCastingData(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportMsgBroadCastingData", ReplyAction="http://tempuri.org/IPosServices/ExportMsgBroadCastingDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMessageBroadCast ExportMsgBroadCastingData(Focus.CoreTransaction.UI.PosService.RequestMessageBroadCast request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCounterListOfOutlet", ReplyAction="http://tempuri.org/IPosServices/GetCounterListOfOutletResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetCounterListOfOutlet(Focus.CoreTransaction.UI.PosService.RequestCashInOut request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMaxTransactionId", ReplyAction="http://tempuri.org/IPosServices/GetMaxTransactionIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetMaxTransactionId(Focus.CoreTransaction.UI.PosService.RequestCashInOut request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAccountsDetails", ReplyAction="http://tempuri.org/IPosServices/GetAccountsDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetAccountsDetails(Focus.CoreTransaction.UI.PosService.RequestCashInOut request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCounterDetails", ReplyAction="http://tempuri.org/IPosServices/GetCounterDetailsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetCounterDetails(Focus.CoreTransaction.UI.PosService.RequestCashInOut request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetDenomination", ReplyAction="http://tempuri.org/IPosServices/GetDenominationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCashInOut GetDenomination(Focus.CoreTransaction.UI.PosService.RequestCashInOut request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteOpeningBalSelectedRecord", ReplyAction="http://tempuri.org/IPosServices/DeleteOpeningBalSelectedRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints DeleteOpeningBalSelectedRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportMemberPointsOpenBal", ReplyAction="http://tempuri.org/IPosServices/ExportMemberPointsOpenBalResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ExportMemberPointsOpenBal(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportMemberPointsOpenBal", ReplyAction="http://tempuri.org/IPosServices/ImportMemberPointsOpenBalResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportMemberPointsOpenBal(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportPointsAcquiredRedmption", ReplyAction="http://tempuri.org/IPosServices/ImportPointsAcquiredRedmptionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportPointsAcquiredRedmption(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportPointsAcquiredRedmption", ReplyAction="http://tempuri.org/IPosServices/ExportPointsAcquiredRedmptionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ExportPointsAcquiredRedmption(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetActiveCardNoOfMember", ReplyAction="http://tempuri.org/IPosServices/GetActiveCardNoOfMemberResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetActiveCardNoOfMember(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportOpeningBalanceFromExcel", ReplyAction="http://tempuri.org/IPosServices/ImportOpeningBalanceFromExcelResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportOpeningBalanceFromExcel(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetBalanceRecord", ReplyAction="http://tempuri.org/IPosServices/GetBalanceRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetBalanceRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteOpeningBalanceRecord", ReplyAction="http://tempuri.org/IPosServices/DeleteOpeningBalanceRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints DeleteOpeningBalanceRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOpeningPointsMAXId", ReplyAction="http://tempuri.org/IPosServices/GetOpeningPointsMAXIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetOpeningPointsMAXId(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMembersInitRecord", ReplyAction="http://tempuri.org/IPosServices/GetMembersInitRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetMembersInitRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPostedPointsOfVoucher", ReplyAction="http://tempuri.org/IPosServices/GetPostedPointsOfVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetPostedPointsOfVoucher(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportMemberPointsData", ReplyAction="http://tempuri.org/IPosServices/ImportMemberPointsDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ImportMemberPointsData(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportMemberPointsData", ReplyAction="http://tempuri.org/IPosServices/ExportMemberPointsDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints ExportMemberPointsData(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteProduct", ReplyAction="http://tempuri.org/IPosServices/DeleteProductResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints DeleteProduct(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveMemberPointsAcquired", ReplyAction="http://tempuri.org/IPosServices/SaveMemberPointsAcquiredResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints SaveMemberPointsAcquired(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetPointsDefinitionByMemberType", ReplyAction="http://tempuri.org/IPosServices/GetPointsDefinitionByMemberTypeResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetPointsDefinitionByMemberType(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCalculatedMemberPoints", ReplyAction="http://tempuri.org/IPosServices/GetCalculatedMemberPointsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetCalculatedMemberPoints(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveMemberPointRecord", ReplyAction="http://tempuri.org/IPosServices/SaveMemberPointRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints SaveMemberPointRecord(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAllInitialRecordMemberPoint", ReplyAction="http://tempuri.org/IPosServices/GetAllInitialRecordMemberPointResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMemberPoints GetAllInitialRecordMemberPoint(Focus.CoreTransaction.UI.PosService.RequestMemberPoints request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ValidateGvStartingSeries", ReplyAction="http://tempuri.org/IPosServices/ValidateGvStartingSeriesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale ValidateGvStartingSeries(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteGiftVoucherSale", ReplyAction="http://tempuri.org/IPosServices/DeleteGiftVoucherSaleResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale DeleteGiftVoucherSale(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetOutletCounterName", ReplyAction="http://tempuri.org/IPosServices/GetOutletCounterNameResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetOutletCounterName(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMemberDetailById", ReplyAction="http://tempuri.org/IPosServices/GetMemberDetailByIdResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetMemberDetailById(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAllInitialRecordGvSale", ReplyAction="http://tempuri.org/IPosServices/GetAllInitialRecordGvSaleResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetAllInitialRecordGvSale(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GiftVoucherSoldOrNot", ReplyAction="http://tempuri.org/IPosServices/GiftVoucherSoldOrNotResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GiftVoucherSoldOrNot(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetGiftVoucherForBillSettlement", ReplyAction="http://tempuri.org/IPosServices/GetGiftVoucherForBillSettlementResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetGiftVoucherForBillSettlement(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetLatestStartingSeries", ReplyAction="http://tempuri.org/IPosServices/GetLatestStartingSeriesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherSale GetLatestStartingSeries(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherSale request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveMasterCutomization", ReplyAction="http://tempuri.org/IPosServices/SaveMasterCutomizationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMasterCustomization SaveMasterCutomization(Focus.CoreTransaction.UI.PosService.RequestMasterCustomization request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetMasterCustomization", ReplyAction="http://tempuri.org/IPosServices/GetMasterCustomizationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMasterCustomization GetMasterCustomization(Focus.CoreTransaction.UI.PosService.RequestMasterCustomization request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteCustMasterBodyRecord", ReplyAction="http://tempuri.org/IPosServices/DeleteCustMasterBodyRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseMasterCustomization DeleteCustMasterBodyRecord(Focus.CoreTransaction.UI.PosService.RequestMasterCustomization request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ImportCreditNoteData", ReplyAction="http://tempuri.org/IPosServices/ImportCreditNoteDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCreditNote ImportCreditNoteData(Focus.CoreTransaction.UI.PosService.RequestCreditNote request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/ExportCreditNoteData", ReplyAction="http://tempuri.org/IPosServices/ExportCreditNoteDataResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCreditNote ExportCreditNoteData(Focus.CoreTransaction.UI.PosService.RequestCreditNote request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteCreditNote", ReplyAction="http://tempuri.org/IPosServices/DeleteCreditNoteResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCreditNote DeleteCreditNote(Focus.CoreTransaction.UI.PosService.RequestCreditNote request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/BillNoCreditedAlready", ReplyAction="http://tempuri.org/IPosServices/BillNoCreditedAlreadyResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCreditNote BillNoCreditedAlready(Focus.CoreTransaction.UI.PosService.RequestCreditNote request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetAllRecords", ReplyAction="http://tempuri.org/IPosServices/GetAllRecordsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCreditNote GetAllRecords(Focus.CoreTransaction.UI.PosService.RequestCreditNote request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetRegisteredGiftVoucher", ReplyAction="http://tempuri.org/IPosServices/GetRegisteredGiftVoucherResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition GetRegisteredGiftVoucher(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetCurrencyDetail", ReplyAction="http://tempuri.org/IPosServices/GetCurrencyDetailResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition GetCurrencyDetail(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/SaveGiftVoucherDefinition", ReplyAction="http://tempuri.org/IPosServices/SaveGiftVoucherDefinitionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition SaveGiftVoucherDefinition(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetGvDefinationRecord", ReplyAction="http://tempuri.org/IPosServices/GetGvDefinationRecordResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition GetGvDefinationRecord(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateGiftVoucherDefinition", ReplyAction="http://tempuri.org/IPosServices/UpdateGiftVoucherDefinitionResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition UpdateGiftVoucherDefinition(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/DeleteGvDefination", ReplyAction="http://tempuri.org/IPosServices/DeleteGvDefinationResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseGiftVoucherDefinition DeleteGvDefination(Focus.CoreTransaction.UI.PosService.RequestGiftVoucherDefinition request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CheckCompanyExists", ReplyAction="http://tempuri.org/IPosServices/CheckCompanyExistsResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCompany CheckCompanyExists(Focus.CoreTransaction.UI.PosService.RequestCompany request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/CreateCompanyLanguageTables", ReplyAction="http://tempuri.org/IPosServices/CreateCompanyLanguageTablesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseCompany CreateCompanyLanguageTables(Focus.CoreTransaction.UI.PosService.RequestCompany request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/UpdateKitQuantity", ReplyAction="http://tempuri.org/IPosServices/UpdateKitQuantityResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry UpdateKitQuantity(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetKitNamesAndBarCodes", ReplyAction="http://tempuri.org/IPosServices/GetKitNamesAndBarCodesResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetKitNamesAndBarCodes(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetKitDataAndDocNumbers", ReplyAction="http://tempuri.org/IPosServices/GetKitDataAndDocNumbersResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetKitDataAndDocNumbers(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPosServices/GetKitDataAccoringTodDocNumber", ReplyAction="http://tempuri.org/IPosServices/GetKitDataAccoringTodDocNumberResponse")]
        Focus.CoreTransaction.UI.PosService.ResponseKitEntry GetKitDataAccoringTodDocNumber(Focus.CoreTransaction.UI.PosService.RequestKitEntry request);
    }
}
