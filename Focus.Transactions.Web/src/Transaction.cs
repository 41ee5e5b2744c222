/*
 * Exposes MRP, production order, BOM, routing and costing operations as session-based calls that
 * hand the work to business-layer objects. Almost every method follows the same two steps. First
 * it turns the caller's session id into a company id, and sometimes a login id. Then it gets a
 * fresh business object from ClassFactory.Instance and forwards the arguments together with those
 * ids. None of these methods reads or writes instance fields, so each call stands alone and its
 * company scope comes only from the session. The BOM definition calls differ: they construct
 * BOMDefinition directly and, in most cases, copy the session's calendar type into it before
 * calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using DravaTra.DataStructs;
using Focus.QC.DataStructs;
using Focus.Printing;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

// Business layer (called to retrieve data from database)
// MRP objects
using DravaTra.BL;
using MRPProcess = DravaTra.BL.MRPProcess;
using MRPRefreshRates = Focus.Transactions.BL.Transactions;
// QC object
using Focus.QC.BL;
// TranSettings object
using Focus.TranSettings.BL;
// RD object
using Focus.RD.BL;
// Common object
using Focus.Common.BL;

using System.Runtime.Serialization.Formatters.Binary;
using Focus.Pos.BusinessObjects;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;


namespace Focus.Transactions.Web
{
    public partial class Transaction : ITransaction, ISessionMgmt
    {


        #region "SP average costing"
        /// <summary>
        /// The company id is resolved from the session before the refresh-rates object is created,
        /// so rates are recomputed only within the caller's company. The status object from the
        /// business layer is returned unchanged.
        /// </summary>
        public Transactions.DataStructs.RefreshStatus RefreshProductionRates(Transactions.DataStructs.RefreshRatesData objRefreshRatesData, Focus.MRP.DataStructs.ProdPreferences objProdPreferences, string strSessionId)
        {
            // Create BL Object
            int iCompanyID = GetCompanyId(strSessionId);
            // MRPRefreshRates is an alias for the Transactions business class, so this factory
            // call yields that type and not the MRP process object used elsewhere in this class.
            MRPRefreshRates oMRPRefreshRates = ClassFactory.Instance.CreateMRPRefreshRatesObject();
            return oMRPRefreshRates.RefreshProductionRates(objRefreshRatesData, objProdPreferences, iCompanyID);
        }
        /// <summary>
        /// This overload targets one production order. It passes false as the fourth argument and
        /// supplies the order id by name, which keeps that id bound to the right parameter whatever
        /// sits between them in the callee's signature.
        /// </summary>
        public Transactions.DataStructs.RefreshStatus RefreshProductionRates(Transactions.DataStructs.RefreshRatesData objRefreshRatesData, Focus.MRP.DataStructs.ProdPreferences objProdPreferences, string strSessionId, long iProdOrderId)
        {
            // Create BL Object
            int iCompanyID = GetCompanyId(strSessionId);
            MRPRefreshRates oMRPRefreshRates = ClassFactory.Instance.CreateMRPRefreshRatesObject();
            return oMRPRefreshRates.RefreshProductionRates(objRefreshRatesData, objProdPreferences, iCompanyID, false, iProdOrderId: iProdOrderId);
        }
        #endregion

        #region "SP Mrp"

        /// <summary>
        /// Both dates travel as ints, so callers must pass them in the integer form the MRP object
        /// takes. Unlike MRPRaisePO, the user id here comes from the caller and not from the
        /// session.
        /// </summary>
        private List<MRPDocsData> GetMRPDocsData(int dtAsOnDate, int dtEndDate, int iCustomerID, int iProductID, int iReplenishmentTypeID, int iWarehouseId, List<FocusTags> lstTags, int iFATag, int iInvTag,
            string strSessionId, int iUserId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().GetMRPDocsData(dtAsOnDate, dtEndDate, iCustomerID, iProductID, iReplenishmentTypeID, iWarehouseId, lstTags, iFATag, iInvTag, iCompanyID, iUserId);
        }

        /// <summary>
        /// Product ids arrive as one string and are forwarded unparsed, with the warehouse id and
        /// the session's company id.
        /// </summary>
        private List<MRPProductsPolicyInfo> GetProductsPolicyInfo(string strProductIDs, int iWarehouseID, string strSessionId)
        {

            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().GetProductsPolicyInfo(strProductIDs, iWarehouseID, iCompanyID);
        }


        /// <summary>
        /// The iUserId argument is overwritten with the session's login id before the call, so the
        /// value the caller passes has no effect. Orders are always raised under the session's
        /// user.
        /// </summary>
        private List<MRPOrdersToRaise> MRPRaisePO(List<MRPOrdersToRaise> lstOrders, int iUserId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            iUserId = GetLoginId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPRaisePO(lstOrders, iCompanyID, iUserId);
        }


        /// <summary>
        /// Saves the whole BOM/PRT list in a single business call under the session's company and
        /// returns that call's boolean result.
        /// </summary>
        public bool MRPSavePIOForBOMandPRT(List<MRPPRTBOMData> lstBOMData, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPSavePIOForBOMandPRT(lstBOMData, iCompanyID);
        }


        /// <summary>
        /// The order id alone does not scope the lookup; the company id from the session is passed
        /// with it.
        /// </summary>
        public List<MRPProductionDetails> MRPGetProductionDetails(int iProductionOrderID, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPGetProductionDetails(iProductionOrderID, iCompanyID);
        }

        public bool MRPSaveIssueToProductionNew(List<MRPIssToProd> lstIssues, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPSaveIssueToProductionNew(lstIssues, iCompanyID);
        }


        /// <summary>
        /// The company id is inserted before iProcureType in the business call, so the argument
        /// order differs from this method's own. Keep that swap if either signature changes.
        /// </summary>
        private void UpdatePDRQuantity(int ID, decimal dQuantity, int iProcureType, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            ClassFactory.Instance.CreateMRPObject().UpdatePDRQuantity(ID, dQuantity, iCompanyID, iProcureType);
        }

        /// <summary>
        /// Nothing is returned, so the caller gets no status back from marking the order.
        /// </summary>
        private void UpdateMRPDoneStatus(long ProductionOrderID, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            ClassFactory.Instance.CreateMRPObject().UpdateMRPDoneStatus(ProductionOrderID, iCompanyID);
        }

        /// <summary>
        /// The int result, the largest raw-material lead time for the given detail rows, comes
        /// straight from the MRP object.
        /// </summary>
        public int MRPGetMaxLeadTimeForRM(List<MRPProductionDetails> lstMRPProductionDetails, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPGetMaxLeadTimeForRM(lstMRPProductionDetails, iCompanyID);
        }

        public void CorrectPDRTableData(long iProductionOrderId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            ClassFactory.Instance.CreateMRPObject().CorrectPDRTableData(iProductionOrderId, iCompanyID);
        }

        /// <summary>
        /// Raises issue-to-production entries for the whole list at once and returns no result to
        /// the caller.
        /// </summary>
        public void MRPRaiseIssueToProduction(List<MRPIssueToProduction> lstIssueToProduction, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            ClassFactory.Instance.CreateMRPObject().MRPRaiseIssueToProduction(lstIssueToProduction, iCompanyID);
        }

        public int MRPInsertInProdOrderLinksTable(List<MRPProductionOrderLinks> lstPOLInks, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPInsertInProdOrderLinksTable(lstPOLInks, iCompanyID);
        }

        public bool MRPRaiseStockReservation(List<MRPStockReservation> lstStockReservation, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPRaiseStockReservation(lstStockReservation, iCompanyID);
        }

        /// <summary>
        /// Purchase orders, stock reservations and production issues go to the MRP object together
        /// in one call. The caller receives its int result.
        /// </summary>
        public int MRPRaiseDependentOrders(List<MRPPurchaseOrder> lstPurchaseOrder, List<MRPStockReservation> lstStockReservations, List<MRPIssueToProduction> lstIssueToProduction, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPRaiseDependentOrders(lstPurchaseOrder, lstStockReservations, lstIssueToProduction, iCompanyID);
        }

        /// <summary>
        /// bIsDRRaised, strVoucherNO and iLogId are passed by ref, so values set by the MRP object
        /// reach the caller through the same variables. The user id always comes from the session,
        /// and the callee takes it before the company id.
        /// </summary>
        public long MRPRaisePurchaseOrder(List<MRPPurchaseOrder> lstPurchaseOrder, List<MRPStockReservation> lstStockReservations, List<MRPIssueToProduction> lstIssueToProduction, ref bool bIsDRRaised, ref string strVoucherNO, ref int iLogId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            MRPProcess oMRPProcess = ClassFactory.Instance.CreateMRPObject();
            int iUserId = GetLoginId(strSessionId);
            return oMRPProcess.MRPRaisePurchaseOrder(lstPurchaseOrder, lstStockReservations, lstIssueToProduction, ref bIsDRRaised, ref strVoucherNO, ref iLogId, iUserId, iCompanyID);
        }

        /// <summary>
        /// The callee takes the company id before the user id, the reverse of
        /// MRPRaisePurchaseOrder. Keep each call's order as it is when editing. strProd is filled
        /// back through ref.
        /// </summary>
        public long MRPRaiseProductionOrder(List<MRPProductionOrder> lstProductionOrder, List<MRPStockReservation> lstStockReservations, List<MRPIssueToProduction> lstIssueToProduction, ref string strProd, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            int iUserId = GetLoginId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPRaiseProductionOrder(lstProductionOrder, lstStockReservations, lstIssueToProduction, ref strProd, iCompanyID, iUserId);
        }

        /// <summary>
        /// All explode parameters are forwarded positionally, with the company id appended last.
        /// Several neighbours share types (long, double, bool, int), so a reordered argument would
        /// still compile but would silently change meaning.
        /// </summary>
        public List<MRPExplodeBOM> MRPGetBOMExplodedWithAlternative(long iProduct, long VariantID, double dQty, double dActualQty, long iLevel, bool bAlternateFlag,
                                    int iParentID, int iChildID, int dtBOMDate, bool blnConsiderDate, bool bTrail, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().MRPGetBOMExplodedWithAlternative(iProduct, VariantID, dQty, dActualQty, iLevel, bAlternateFlag, iParentID, iChildID, dtBOMDate, blnConsiderDate, bTrail, iCompanyID);
        }

        /// <summary>
        /// Takes the same StockStruct list as GetStocksToReserve but returns StockStruct rows, not
        /// StockReserve rows.
        /// </summary>
        public List<StockStruct> GetAvalableStockToReserve(List<StockStruct> lstStockStruct, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().GetAvalableStockToReserve(lstStockStruct, iCompanyID);
        }

        public List<StockReserve> GetStocksToReserve(List<StockStruct> lstStockStruct, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().GetStocksToReserve(lstStockStruct, iCompanyID);
        }

        /// <summary>
        /// The release production order object serves this call and the two below it, not the MRP
        /// object.
        /// </summary>
        private List<ReleaseProductionOrderData> GetReleaseProductionOrderData(long iProductionOrderId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateReleasePOObject().GetReleaseProductionOrderData(iProductionOrderId, iCompanyID);
        }

        private List<ReleasePrefPOData> GetReleasePrefPOData(long iProductionOrderId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateReleasePOObject().GetReleasePrefPOData(iProductionOrderId, iCompanyID);
        }

        /// <summary>
        /// Order matters here. The transport Param is first converted into an RPOPosting, because
        /// the release object takes that native type. Voucher numbers and error text then come back
        /// through the ref arguments. The user id comes from the session.
        /// </summary>
        private bool SaveReleaseProductionOrderData(Param RetRPOPostingDetails, ref string[] RetlstVoucherNos, ref string sError, int iLogId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            int iUserId = GetLoginId(strSessionId);
            ReleaseProductionOrder roPO = ClassFactory.Instance.CreateReleasePOObject();
            // Convert to native class
            RPOPosting objRPOPositng = Compression.DeConvert<RPOPosting>(RetRPOPostingDetails);
            return roPO.SaveReleaseProductionOrderData(objRPOPositng, ref RetlstVoucherNos, ref sError, iLogId, iUserId, iCompanyID);
        }

        /// <summary>
        /// The result starts as a new DPRDetails. Any exception from the DR object is caught and
        /// dropped, so on failure the caller gets that new instance instead of an error. Company id
        /// lookup happens before the try, so a failure there still propagates. iUserId defaults to
        /// 1.
        /// </summary>
        public DPRDetails GetDependentRequirementData(int iProductID, long iProductionOrderId, int iWarehouseId, string strSessionId, int iUserId = 1)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            DPRDetails objDprDetails = new DPRDetails();
            DependentRawMaterialRequirement objDR = ClassFactory.Instance.CreateDRObject();
            try
            {
                objDprDetails = objDR.GetDependentRequirementData(iProductID, iProductionOrderId, iWarehouseId, iCompanyID, iUserId);
            }
            catch (Exception)
            {
            }
            return objDprDetails;
        }

        /// <summary>
        /// lstMRPData is passed by ref, so the DR object may replace or change the caller's list.
        /// The session's user id is passed ahead of the company id.
        /// </summary>
        public int GetProcurementPosting(ref List<MRPOrderToRaiseDPR> lstMRPData
        , List<MRPStockReservation> m_lstStockReservation,
        int iVoucherType, string[] sVendors, int iPostSingelOrder, FocusTagStruct objFocusTags, int iFATag, int iInvTag, int iLogId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            int iUserId = GetLoginId(strSessionId);
            return ClassFactory.Instance.CreateDRObject().GetProcurementPosting(ref lstMRPData, m_lstStockReservation, iVoucherType, sVendors, iPostSingelOrder, objFocusTags, iFATag, iInvTag, iLogId, iUserId, iCompanyID);

        }

        #endregion SP Mrp

        #region "Production order series"

        public string SaveProductionOrderSeries(ProductionOrderSeriesNew objProductionOrderSeries, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return (ClassFactory.Instance.CreateProdOrderObject().SaveProductionOrderSeries(objProductionOrderSeries, iCompanyID));
        }

        /// <summary>
        /// Loading the series also passes the session's login id; saving, reading and deleting pass
        /// only the company id.
        /// </summary>
        public ProductionOrderSeries LoadProductionOrderSeries(string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            int iLoginID = GetLoginId(strSessionId);
            return (ClassFactory.Instance.CreateProdOrderObject().LoadProductionOrderSeries(iCompanyID, iLoginID));
        }

        public ProductionOrderSeriesNew GetProductionOrderSeries(string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return (ClassFactory.Instance.CreateProdOrderObject().GetProductionOrderSeries(iCompanyID));
        }

        public string DeleteProductionOrderSeries(string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // The business delete takes a second argument, which this method fixes at 0. Callers
            // cannot set it.
            return (ClassFactory.Instance.CreateProdOrderObject().DeleteProductionOrderSeries(iCompanyID, 0));
        }

        #endregion

        #region "Release production order"

        public string GetMaxMRPProductionOrder(string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateRaisePOObject().GetMaxMRPProductionOrder(iCompanyID);
        }

        /// <summary>
        /// Either the production order id or its number is forwarded, and both go to the raise
        /// object with the company id.
        /// </summary>
        public RaisePO GetMRPProductionOrders(long productionOrderid, string ProductionOrderNo, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateRaisePOObject().GetMRPProductionOrders(productionOrderid, ProductionOrderNo, iCompanyID);
        }

        public string SaveRaisePO(long ProductionOrderId, bool IsBackFlush, bool IsOutSource, string sRemarks, string sSpecificInstructions, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateRaisePOObject().SaveRaisePO(ProductionOrderId, IsBackFlush, IsOutSource, sRemarks, sSpecificInstructions, "", iCompanyID);
        }

        /// <summary>
        /// Returns the orders raised for one production order id as MRPOrdersToRaise rows.
        /// </summary>
        public List<MRPOrdersToRaise> GetRaisedProductionOrder(long productionOrderid, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateRaisePOObject().GetRaisedProductionOrder(productionOrderid, iCompanyID);
        }

        /// <summary>
        /// Deletes a batch of order ids in one call. The outcome is the boolean result, with any
        /// message returned through strError.
        /// </summary>
        public bool DeleteMRPProductionOrder(long[] arrProductionOrderId, ref string strError, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateRaisePOObject().DeleteMRPProductionOrder(arrProductionOrderId, ref strError, iCompanyID);
        }

        #endregion Release production order

        #region "Production order Landing"

        /// <summary>
        /// Defaults are iLogId 0, iUserId 1 and no preferences, all forwarded unchanged. Unlike the
        /// raise methods, the user id here is not read from the session.
        /// </summary>
        public bool CloseMRPProductionOrder(long iProductionOrderId, string strSessionId, int iLogId = 0, int iUserId = 1,
            ProdPreferences objProdPreferences = null)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateRaisePOObject().CloseMRPProductionOrder(iProductionOrderId, iCompanyID, iLogId, iUserId, objProdPreferences);
        }

        public ProductionBOMBody[] GetProductionBOMBody(Boolean bIssRctProcessWise, int iVariantId, decimal fQuantity, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Uses the general transaction object. The variant, quantity and process-wise flag are
            // forwarded with the company id.
            return (ClassFactory.Instance.CreateTransactionObject().GetProductionBOMBody(bIssRctProcessWise, iVariantId, fQuantity, iCompanyId));

        }
        #endregion Production order Landing

        #region "MRP Explode Header"

        /// <summary>
        /// iFilter defaults to 2. The callee takes the company id between iTag and iUserId, so the
        /// order differs from this method's.
        /// </summary>
        public List<DependentProductionRequirement> GetDependentProductionRequirement(int iProductID, long iProductionID, int iTag, int iUserId, string strSessionId, int iFilter = 2)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().GetDependentProductionRequirement(iProductID, iProductionID,
                iTag, iCompanyID, iUserId, iFilter);
        }

        #endregion

        #region "MRP Explode Bom"

        public List<BomAuthorization> GetBomAuthorization(int authstatus, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // authstatus is forwarded unchanged to filter the authorization rows.
            return ClassFactory.Instance.CreateBomAuthObject().GetBomAuthorization(authstatus, iCompanyID);
        }

        public string UpdateAllBomAuthorize(List<BomAuthorization> lstBomAuthorize, int status, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // One status value is applied to every entry in the list through a single business
            // call, which returns a string result.
            return ClassFactory.Instance.CreateBomAuthObject().UpdateAllBomAuthorize(lstBomAuthorize, status, iCompanyID);
        }

        public List<BomAuthorization> GetBOMDetails(int iBOMID, int iAuthStatus, ref string strErrorMsg, RecordOrderBom eOrder, int PageId, ref int iTotalRecords, string strSessionId, bool bBOMProcess)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // PageId selects the page, and the total row count returns through iTotalRecords.
            // eOrder and bBOMProcess go through unchanged.
            return ClassFactory.Instance.CreateBomAuthObject().GetBOMDetails(iBOMID, iAuthStatus, ref strErrorMsg, eOrder, PageId, ref iTotalRecords, iCompanyID, bBOMProcess);
        }


        #endregion

        // used in raise production to update production variant as well as start date with selected value
        public bool UpdateVariantId(int iProdorder, int iVariantID, int iProdStartDate, bool bBackFlush, bool bTrailPO, bool bOutSource, int iVendorID, string strSessionId)
        {
            // The flags and vendor id are forwarded in declared order with the company id
            // appended. Adjacent bools are positional, so keep their order in step with the
            // callee's.
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateMRPObject().UpdateVariantId(iProdorder, iVariantID, iProdStartDate, bBackFlush, bTrailPO, bOutSource, iVendorID, iCompanyID);
        }

        #region "MRP PIO"

        public List<MRPPIO> GetPIODetails(int iPIOID, string strDocNo, ref string strErrorMsg, RecordOrderPIO eOrder, int PageId, bool bReplanReq, ref int iTotalRecords, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // A paged lookup: the total row count comes back through iTotalRecords and any message
            // through strErrorMsg.
            return ClassFactory.Instance.CreatePIOObject().GetPIODetails(iPIOID, strDocNo, ref strErrorMsg, eOrder, PageId, bReplanReq, ref iTotalRecords, iCompanyId);
        }

        public string GetMaxPIO(string strVoucherNO, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreatePIOObject().GetMaxPIO(strVoucherNO, iCompanyID);
        }

        public List<MRPPIO> GetPIOData(int iPIOId, string sDocNo, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreatePIOObject().GetPIOData(iPIOId, sDocNo, iCompanyID);
        }

        public int SaveMRPPIO(MRPPIO objMRPPIO, bool bReplanReq, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // The MRP object's SavePIO receives the record, the replan flag and the company id.
            // Its int result is returned as is.
            return ClassFactory.Instance.CreatePIOObject().SavePIO(objMRPPIO, bReplanReq, iCompanyID);
        }

        public int DeleteMRPPIO(int[] arrPIOId, ref string strMesg, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Deletes several ids in one call. strMesg carries back the business object's message.
            return ClassFactory.Instance.CreatePIOObject().DeletePIO(arrPIOId, ref strMesg, iCompanyID);
        }
        #endregion

        public FocusTagStruct GetFocusTags(int iVoucherType, string strSessionId, int iLanguageId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Only voucher type -110 sends true as the third argument. Every other voucher type
            // takes the branch below with false. The two calls differ in nothing else.
            if (iVoucherType == -110)
            {
                return ClassFactory.Instance.CreateMRPGlobalObject().GetFocusTags(iVoucherType, iCompanyID, true, iLanguageId);
            }
            return ClassFactory.Instance.CreateMRPGlobalObject().GetFocusTags(iVoucherType, iCompanyID, false, iLanguageId);
        }

        public bool GetPIOPlannedStatus(int iDetaildId, ref decimal dDoneQty, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // dDoneQty is filled through ref alongside the boolean planned status.
            return ClassFactory.Instance.CreatePIOObject().GetPIOPlannedStatus(iDetaildId, ref dDoneQty, iCompanyID);
        }

        public List<RaiseProdOrder> GetProductionOrderLanding(int iStatus, ref string strErrorMsg, int PageId, ref int iTotalRecords, bool bfromReleaseProdOrder, int iUserId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // A literal false is inserted as the fifth argument, and bfromReleaseProdOrder moves
            // to the last position after the company id. This method's order does not match the
            // callee's.
            return ClassFactory.Instance.CreateRaisePOObject().GetProductionOrderLanding(iStatus, ref strErrorMsg, PageId, ref iTotalRecords, false, iUserId, iCompanyID, bfromReleaseProdOrder);
        }

        public List<RaiseProdOrder> GetProductionOrderLandingAllRecords(int iStatus, ref string strErrorMsg, int PageId, ref int iTotalRecords, bool bfromReleaseProdOrder, int iUserId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Same argument reshuffle as GetProductionOrderLanding: a fixed false fifth, and the
            // release flag moved last.
            return ClassFactory.Instance.CreateRaisePOObject().GetProductionOrderLandingAllRecords(iStatus, ref strErrorMsg, PageId, ref iTotalRecords, false, iUserId, iCompanyID, bfromReleaseProdOrder);

        }

        public List<RaiseProdOrder> GetAdvanceFilterProdOrderLanding(int iStatus, int iProductId, int PageId, ref int iTotalRecords,
          string sProdOrder, string srefOrder, bool bfromReleaseOrder, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Unlike the two landing calls above, the arguments keep their order here, with the
            // company id added at the end.
            return ClassFactory.Instance.CreateRaisePOObject().GetAdvanceFilterProdOrderLanding(iStatus, iProductId, PageId,
                ref iTotalRecords, sProdOrder, srefOrder, bfromReleaseOrder, iCompanyID);
        }

        #region "Vendor History"

        public List<VendorsHistory> GetRecentVendorHistory(int iVendorId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Vendor history is served by the DR object, scoped by vendor id and company id.
            return ClassFactory.Instance.CreateDRObject().GetRecentVendorHistory(iVendorId, iCompanyID);
        }

        #endregion

        #region "PDR"
        public int MRPSavePDR(MRPPRTBOMData lstBOMData, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Takes a single MRPPRTBOMData value, not a list, and returns the MRP object's int
            // result.
            return ClassFactory.Instance.CreateMRPObject().MRPSavePDR(lstBOMData, iCompanyID);
        }
        #endregion

        public bool DeleteExtraPDR(int iExtraPDRId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Removes one extra PDR entry by id within the session's company.
            return ClassFactory.Instance.CreateMRPObject().DeleteExtraPDR(iExtraPDRId, iCompanyID);
        }
        #region "MRPTransaction"

        public List<SearchPIOData> GetSearchPIOData(int iProductid, int iduedocdate, int iPageid
            , ref int iTotalRecords, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // A paged search: iPageid selects the page, and the total row count returns through
            // iTotalRecords.
            return ClassFactory.Instance.CreatePIOObject().GetSearchPIOData(iProductid, iduedocdate, iPageid, ref iTotalRecords,
                iCompanyID);

        }

        #endregion

        #region "Routing/Scheduling"

        public bool SaveRouting(RoutingHeader objRoutingHeader, ref int iNewRoutingId, ref string strError, bool bFromExternal, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // strError and iNewRoutingId return through ref. bFromExternal is forwarded unchanged.
            return ClassFactory.Instance.CreateRoutingObject().SaveRouting(objRoutingHeader, ref iNewRoutingId, ref strError, bFromExternal, iCompanyID);
        }

        public _ScheduleResult ScheduleTheHierarchy(Hierarchy[] arrHierarchy, FDateTime dtFdateTime, ref string strError, bool bSave, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateScheduleObject().ScheduleTheHierarchy(arrHierarchy, dtFdateTime, iCompanyID, true, false);

        }

        public RoutingHeader GetRoutingData(int iRoutingId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Routing data is read by id from the routing object, scoped to the session's company.
            return ClassFactory.Instance.CreateRoutingObject().GetRoutingData(iRoutingId, iCompanyID);
        }

        public bool UpdateRouting(RoutingHeader objRoutingHeader, ref int iNewRoutingId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Updates a routing and returns a new id through iNewRoutingId.
            return ClassFactory.Instance.CreateRoutingObject().UpdateRouting(objRoutingHeader, ref iNewRoutingId, iCompanyId);
        }

        public bool DeleteSchedule(long iScheduleId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Uses the scheduling-methods object, which is a different factory product from the
            // one used to schedule hierarchies.
            return ClassFactory.Instance.CreateSchedulingMethodsobject().DeleteSchedule(iScheduleId, iCompanyID);
        }

        #endregion

        public BomDetails loadBomDetails(int iBomid, string strHeaderExtraFields, string strBodyExtraFields,
            int iLanguageId, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // BOM detail loading goes through the BOM authorization object, not through a
            // BOMDefinition instance as in LoadBom.
            return (ClassFactory.Instance.CreateBomAuthObject().loadBomDetails(iBomid, strHeaderExtraFields, strBodyExtraFields, iLanguageId, iCompanyID));
        }
        #region "BOM Process"

        public bool SaveBomProcessData(BOMProcess objBomProcess, ref int iNewHeaderId, string strSessionId, int iUserId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // The user id comes from the caller, not from the session, and is passed after the
            // company id.
            return (ClassFactory.Instance.CreateMRPRoutingObject().SaveBomProcess(objBomProcess, ref iNewHeaderId, iCompanyId, iUserId));
        }

        public BOMProcess GetBomProcessData(int iHeaderId, int iBomId, int iLanguageId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Header id, BOM id and language id are forwarded together, so the process data is
            // read in the requested language.
            return ClassFactory.Instance.CreateMRPRoutingObject().GetBomProcessData(iHeaderId, iBomId, iLanguageId, iCompanyId);
        }

        public bool DeleteBOMProcess(int iHeaderId, ref string strError, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Deletion status is the boolean result. The reason returns through strError.
            return (ClassFactory.Instance.CreateMRPRoutingObject().DeleteBOMProcess(iHeaderId, ref strError, iCompanyId));
        }

        #endregion

        public double ProductCosting(Costing bd, List<TotalPlannedDetailsAtThisLevel> lstAlreadyReceivedDetails, List<ExtraFields> lstExtraHeaderFields, List<ExtraFields> lstExtraBodyFields, bool bPostReceiptWorkCenterwise, int iWorkcenterId, int iProcessId, List<DetailCosting> lstDetailCosting, string strSessionId)
        {
            int iCompanyID = GetCompanyId(strSessionId);
            // Costing is delegated to the external object, which returns a double. The extra-field
            // lists and the work-centre and process ids pass through unchanged.
            return (ClassFactory.Instance.CreateExternalObject().ProductCosting(bd, lstAlreadyReceivedDetails, lstExtraHeaderFields, lstExtraBodyFields, bPostReceiptWorkCenterwise, iWorkcenterId, iProcessId, lstDetailCosting, iCompanyID));
        }

        private ExtraFieldsData[] LoadBomExtraFieldData(int iScreenId, ref IdNamePair[] arrMasterList, string sSessionId)
        {
            int iCompanyID = GetCompanyId(sSessionId);
            // A BOMDefinition is created here directly, not through the factory. The calendar type
            // is not set before this call.
            BOMDefinition objBOModels = new BOMDefinition();
            return (objBOModels.LoadBomExtraFieldData(iScreenId, ref arrMasterList, iCompanyID));
        }

        private BomDetails LoadBom(int iBomId, string strHeaderExtraFileds, string strBodyExtraFields, string sSessionId, bool bFromCopyBom, int iLanguageId)
        {
            int iCompanyID = GetCompanyId(sSessionId);
            BOMDefinition objBOModels = new BOMDefinition();
            // The calendar type must be assigned before LoadBom runs so that the BOM object works
            // with the session's setting. The callee also takes iLanguageId before the company id,
            // with bFromCopyBom last.
            objBOModels.m_objCalType = GetCalType(sSessionId);
            return (objBOModels.LoadBom(iBomId, strHeaderExtraFileds, strBodyExtraFields, iLanguageId, iCompanyID, bFromCopyBom));
        }

        public int SaveBom(CoreMasters.DataStructs.SaveNewBomHeader[] arrSaveNewBomHeader, CoreMasters.DataStructs.SaveBomBody[] arrSaveBomBody, CoreMasters.DataStructs.SaveVariantDetails[] arrSaveVariantDetails
            , ref int BomId, string strBomItemIds, CoreMasters.DataStructs.ExtraFieldsHeadersPrepared[] arrHeaderExtraFieldsData, string sSessionId)
        {
            int iCompanyId = GetCompanyId(sSessionId);
            BOMDefinition objBOModels = new BOMDefinition();
            // As in LoadBom, the session's calendar type is set on the new BOMDefinition before
            // the save. The BOM id comes back through ref.
            objBOModels.m_objCalType = GetCalType(sSessionId);
            return (objBOModels.SaveBom(arrSaveNewBomHeader, arrSaveBomBody, arrSaveVariantDetails, ref BomId, strBomItemIds, arrHeaderExtraFieldsData, iCompanyId));
        }

        #region BOMXL
        public List<CoreMasters.DataStructs.BOMXLStatus> SaveBOMFromXL(List<CoreMasters.DataStructs.BOMXL> lstBOMXLData, int iUserId, int ilanguageId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Spreadsheet import builds a BOMDefinition without setting the calendar type and
            // returns one status entry list from the business object.
            BOMDefinition objBOModels = new BOMDefinition();
            return (objBOModels.SaveBOMFromXL(lstBOMXLData, iUserId, ilanguageId, iCompanyId));
        }
        #endregion


        private bool DeleteBom(int BomId, string strVariantIds, string strBomItemIds, bool bDeleteVariant,
            string sSessionId, int iEditingLocation, int iModifiedBy, long iModifiedDate, ref string strErrMessage)
        {
            int iCompanyID = GetCompanyId(sSessionId);
            BOMDefinition objBOModels = new BOMDefinition();
            // The company id sits in the middle of the callee's arguments, after bDeleteVariant.
            // Any error text returns through strErrMessage.
            objBOModels.m_objCalType = GetCalType(sSessionId); 
            return (objBOModels.DeleteBom(BomId, strVariantIds, strBomItemIds, bDeleteVariant, iCompanyID, iEditingLocation,
                iModifiedBy, iModifiedDate, ref strErrMessage));
        }

        public object[][] GetExplodeBOM(int iProductID, int iVariantID, decimal dQty, decimal dActualQty, int iLevel, int iParentId, int iChildId, string sSessionId)
        {
            int iCompanyID = GetCompanyId(sSessionId);
            BOMDefinition objBOModels = new BOMDefinition();
            objBOModels.m_objCalType = GetCalType(sSessionId);
            // The exploded BOM comes back as a jagged object array, built after the calendar type
            // is set on the new instance.
            return (objBOModels.GetExplodeBOM(iProductID, iVariantID, dQty, dActualQty, iLevel, iParentId, iChildId, iCompanyID));
        }

        private CoreMasters.DataStructs.BOMExplodedDataFirstLevel[] GetBOMExplodedDataAtFirstLevel(int iProductId, int iVarientId, decimal dQuantity, string sSessionId)
        {
            int iCompanyId = GetCompanyId(sSessionId);
            BOMDefinition objBOModels = new BOMDefinition();
            objBOModels.m_objCalType = GetCalType(sSessionId);
            // Returns only first-level explosion rows for the product, variant and quantity, after
            // the calendar type is set.
            return (objBOModels.GetBOMExplodedDataAtFirstLevel(iProductId, iVarientId, dQuantity, iCompanyId));
        }

        public IdNamePair[] GetAverageRateForBOM(int[] arrProductId, int iWarehouseId, string sSessionId)
        {
            int iCompanyId = GetCompanyId(sSessionId);
            BOMDefinition objBOModels = new BOMDefinition();
            objBOModels.m_objCalType = GetCalType(sSessionId);
            // The third argument to the business call is fixed at 0. Only product ids, warehouse
            // and company come from the caller's side.
            return (objBOModels.GetAverageRateForBOM(arrProductId, iWarehouseId, 0, iCompanyId));
        }
    }
}
