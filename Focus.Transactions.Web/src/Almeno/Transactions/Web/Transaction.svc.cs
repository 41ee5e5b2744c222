/*
 * Exposes BOM, MRP production, routing, batch, QC and transaction-view operations as thin methods
 * that turn a session id into context and hand the work to a business-layer object. Nearly every
 * method first reads a serialized Session from Redis to get the company id, and often also the
 * calendar type or login id, so one call can make several Redis reads. Business objects are either
 * constructed directly or taken from ClassFactory.Instance. Calendar-aware objects get
 * m_objCalType assigned before the business call, because it is set as a field rather than passed
 * as an argument. An unknown session key reaches the WCF client as a FaultException of
 * InvalidSessionException, and one private helper rewrites the database configuration XML after a
 * test connection to SQL Server.
 */
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.QC.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.ServiceModel;
using System.Xml;
using Masters = Focus.Masters.DataStructs;

namespace Focus.Transactions.Web
{
    using Session = Focus.Common.DataStructs.Session;
    public partial class Transaction : ITransaction, ISessionMgmt
    {
        public string[] CheckBOMAlreadyExistforProduct(int iProductId, string sSessionId)
        {
            // BOMDefinition is constructed directly here, not through ClassFactory like most other
            // business objects in this class, so it carries no factory-side setup.
            DravaTra.BL.BOMDefinition obj = new DravaTra.BL.BOMDefinition();
            // The calendar type is assigned before the call because it is passed as a field.
            // GetCalType and GetCompanyId each read and deserialize the session from Redis
            // separately, so this method makes two Redis lookups.
            obj.m_objCalType = GetCalType(sSessionId);
            return obj.CheckBOMAlreadyExistforProduct(iProductId, GetCompanyId(sSessionId));
        }

        public int GetBomIdFromVariantId(int iVariantId, string sSessionId)
        {
            DravaTra.BL.BOMDefinition obj = new DravaTra.BL.BOMDefinition();
            obj.m_objCalType = GetCalType(sSessionId);
            return obj.GetBomIdFromVariantId(iVariantId, GetCompanyId(sSessionId));
        }

        public List<string[]> LoadBOMLanding(int iPageNo, int iPageCount, string sSessionId)
        {
            // Same pattern as the other BOM lookups: build the object, set the calendar type from
            // the session, then call with the company id.
            DravaTra.BL.BOMDefinition obj = new DravaTra.BL.BOMDefinition();
            obj.m_objCalType = GetCalType(sSessionId);
            // Page number and page count are passed through unchanged; the business layer decides
            // how they are applied.
            return obj.LoadBOMLanding(iPageNo, iPageCount, GetCompanyId(sSessionId));
        }

        public DataSet BOMExportToExcel(int iHierarchy, int iBOMId, string sSessionId)
        {
            DravaTra.BL.BOMDefinition obj = new DravaTra.BL.BOMDefinition();
            obj.m_objCalType = GetCalType(sSessionId);
            // The trailing false is a fixed flag for the export. BOMAllExportToExcel passes the
            // same value.
            return obj.BOMExportToExcel(iHierarchy, iBOMId, GetCompanyId(sSessionId), false);
        }

        public DataSet BOMPrintingData(int iBomId, int iVariantId, bool bFullBom, string sSessionId)
        {
            DravaTra.BL.BOMDefinition obj = new DravaTra.BL.BOMDefinition();
            obj.m_objCalType = GetCalType(sSessionId);
            // bFullBom and iVariantId go through untouched; only the company id and calendar type
            // are resolved from the session.
            return obj.BOMPrintingData(iBomId, iVariantId, bFullBom, GetCompanyId(sSessionId));
        }

        public string GetProdOrderSeries(MRPOrdersToRaise objMRPOrders, bool bFromBasicProd, int iInvTag, string strSessionId)
        {
            // The company id is resolved first, so an invalid session faults before the MRP object
            // is created.
            int iCompanyId = GetCompanyId(strSessionId);

            DravaTra.BL.MRPProcess objMRPProcess = ClassFactory.Instance.CreateMRPObject();

            // Error text written into sError by GetPOSeries stays local, so the client receives
            // only the returned series string.
            string sError = string.Empty;
            return objMRPProcess.GetPOSeries(objMRPOrders, bFromBasicProd, iInvTag, iCompanyId, ref sError, 0);
        }

        #region ProductionCalendar
        public List<ProdOrderCalOrders> ProductionCalendarOrders(int iStartDate, int iEndDate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // The start and end dates are integer-encoded and are passed through as is, with no
            // range check here.
            return ClassFactory.Instance.CreateMRPProductionobject().ProductionCalendarOrders(iStartDate, iEndDate, iCompanyId);
        }
        #endregion

        public CloseOrCancelProductionOrder[] MRPGetCloseProdOrderData(long iProdOredrId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // The production order id is a long, while the company id is the int read from the
            // session.
            return ClassFactory.Instance.CreateRaisePOObject().MRPGetCloseProdOrderData(iProdOredrId, iCompanyId);
        }

        public bool CancelMRPPO(MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, int iPOId, int iProductId, decimal dProducedQty, int iOptionType, ref string sError, ref POCancelStatus objStatus, int iUserId, string strSessionId)
        {
            // The login id handed to the business layer comes from the session, not from the
            // iUserId parameter.
            int iLoginId = GetLoginId(strSessionId);
            int iCompanyId = GetCompanyId(strSessionId);
            DravaTra.BL.MRPRePlaning objMRPRePlaning = ClassFactory.Instance.CreateMRPRePlaningObject();
            // sError and objStatus are passed by reference, so whatever CancelPO writes into them
            // is returned to the WCF caller with the bool result.
            return objMRPRePlaning.CancelPO(objPurchaseOrderPostingStruct, iPOId, iProductId, dProducedQty, iOptionType, ref sError, ref objStatus, iLoginId, iCompanyId);
        }

        public bool AdjustCloseMRPPO(long iPOId, int iProductId, decimal dProducedQty, int iOptionType, MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, ref string strMessage, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // The login id is read in a second Redis lookup after the company id, and both lookups
            // must succeed before any replanning object is created.
            int iLoginId = GetLoginId(strSessionId);
            DravaTra.BL.MRPRePlaning objMRPRePlaning = ClassFactory.Instance.CreateMRPRePlaningObject();
            // strMessage flows back to the caller by reference, and the trailing 0 is a fixed
            // argument.
            return objMRPRePlaning.AdjustCloseMRPPO(iPOId, iProductId, dProducedQty, iOptionType, objPurchaseOrderPostingStruct, ref strMessage, iLoginId, iCompanyId,0);

        }

        public bool SaveRoutingTemplate(RoutingHeader objRoutingHeader, string strSessionId)
        {
            // The template is saved under the company id from the session, whatever the header
            // itself carries.
            int iCompanyId = GetCompanyId(strSessionId);
            DravaTra.BL.Routing objRouting = ClassFactory.Instance.CreateRoutingObject();
            return objRouting.SaveRoutingTemplate(objRoutingHeader, iCompanyId);
        }

        public bool DeleteRoutingTemplate(int iTemplateId, string strSessionId)
        {
            // Deletion is scoped by the session's company id together with the template id.
            int iCompanyId = GetCompanyId(strSessionId);
            DravaTra.BL.Routing objRouting = ClassFactory.Instance.CreateRoutingObject();
            return objRouting.DeleteRoutingTemplate(iTemplateId, iCompanyId);
        }


        public RoutingHeader GetTemplateData(int iTemplateId, string strSessionId)
        {
            // The header created here is replaced by the business layer's result, so the caller
            // gets exactly what GetTemplateData returns.
            RoutingHeader objRoutingHeader = new RoutingHeader();
            int iCompanyId = GetCompanyId(strSessionId);
            DravaTra.BL.Routing objRouting = ClassFactory.Instance.CreateRoutingObject();
            objRoutingHeader = objRouting.GetTemplateData(iTemplateId, iCompanyId);
            return objRoutingHeader;
        }
        public bool CheckIsBomUsed(int iBomId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // BomAuth comes from ClassFactory, unlike the directly constructed BOMDefinition
            // objects.
            DravaTra.BL.BomAuth objBomAuth = ClassFactory.Instance.CreateBomAuthObject();
            return objBomAuth.CheckIsBomUsed(iBomId, iCompanyId);
        }

        public bool CheckBOMCodeExistsOrNot(string sBOMCode, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Unlike the other BOMDefinition uses, no calendar type is assigned before this check.
            DravaTra.BL.BOMDefinition objBOMDefinition = new DravaTra.BL.BOMDefinition();
            return objBOMDefinition.CheckBOMCodeExistsOrNot(sBOMCode, iCompanyId);
        }


        public List<DualIdNamePair> DeleteMultipleBom(List<DualIdNamePair> lstBomList, int iEditingLocation, int iModifiedBy, long iModifiedDate, string strSessionId)
        {
            // The modifying user passed to DeleteMultipleBom is the session's login id; the
            // iModifiedBy argument is not forwarded.
            DravaTra.BL.BOMDefinition objBOMDefinition = new DravaTra.BL.BOMDefinition();
            objBOMDefinition.m_objCalType = GetCalType(strSessionId);
            // GetCompanyId and GetLoginId each read the session again, after GetCalType has
            // already read it once, so this call makes three Redis lookups.
            return objBOMDefinition.DeleteMultipleBom(lstBomList, GetCompanyId(strSessionId), iEditingLocation, GetLoginId(strSessionId), iModifiedDate);
        }


        /// <summary>
        /// Remaining production quantity per process is taken from the Transactions business object
        /// after it has been given the session's calendar type.
        /// </summary>
        private object[] GetRemainingProdQtyProcessWise(int iVT, long iProdOrderId, int iProcessId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetRemainingProdQtyProcessWise(iVT, iProdOrderId, iProcessId, iCompanyId);
        }

        private List<IdNamePair> CheckRMAOutwordDateAndVoucherNo(int iBodyId, bool bIsInword, string strSessionId)
        {
            // VoucherPopups is set up the same way as the Transactions object: created by the
            // factory, then given the calendar type before use.
            Focus.Transactions.BL.VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.CheckRMAOutwordDateAndVoucherNo(iBodyId, bIsInword, GetCompanyId(strSessionId));
        }

        /// <summary>
        /// The batch ids are passed as an array together with the document date, and the business
        /// layer returns its results as id/name pairs.
        /// </summary>
        public List<LongIdNamePair> ValidateBatchProcureDate(long[] arrBatchId, int iDocDate, string strSessionId)
        {
            Focus.Transactions.BL.VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.ValidateBatchProcureDate(arrBatchId, iDocDate, GetCompanyId(strSessionId));
        }


        public bool SaveBatchCustomization(IdNamePair[] arrBatchFields, string strSessionId)
        {
            // Customization fields are saved for the session's company only.
            Focus.Transactions.BL.VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.SaveBatchCustomization(arrBatchFields, GetCompanyId(strSessionId), 1);// 1: For Batch
        }


        public IdNamePair[] LoadBatchCustomization(string strSessionId)
        {
            Focus.Transactions.BL.VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            // Loading takes no type argument, unlike SaveBatchCustomization, which passes a fixed
            // type value.
            return objVoucherPopups.LoadBatchCustomization(GetCompanyId(strSessionId));
        }

        public bool[] ValidateProdOrdOnReceipt(long iProdOrder, int iDate, string strSessionId)
        {
            // Returns a bool array from the business layer, whose meaning per position is decided
            // by ValidateProdOrdOnReceipt.
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.ValidateProdOrdOnReceipt(iProdOrder, iDate, GetCompanyId(strSessionId));
        }

        #region BOM
        public DataSet BOMAllExportToExcel(string strSessionId, int[] arrBOMIds)
        {
            // Exports several BOMs at once; no calendar type is set on this BOMDefinition, unlike
            // the single BOMExportToExcel.
            int iCompanyId = GetCompanyId(strSessionId);
            DravaTra.BL.BOMDefinition objBOMDefinition = new DravaTra.BL.BOMDefinition();
            return objBOMDefinition.BOMAllExportToExcel(iCompanyId, arrBOMIds, false);
        }
        #endregion

        public object GetIssuesAlternatesforProduct(long ProdOrderId, int iProcessId, int iMainProductId, int iProductId, decimal dSize, int iDate, int iWarehouseId, int iVarientId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // No calendar type is assigned on this Transactions object before the call, unlike
            // most other Transactions calls in this class.
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            return objTrans.GetIssuesAlternatesforProduct(ProdOrderId, iProcessId, iMainProductId, iProductId, dSize, iDate, iWarehouseId, iVarientId, iCompanyId);
        }

        #region QC
        private string GetMaxNoForQCTestDef(string strVoucherNO, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // All QC test-definition helpers follow the same pattern: company id from the session,
            // then a QualityControlBL object from the factory.
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            return objQCObject.GetMaxNoForQCTestDef(strVoucherNO, iCompanyId);
        }

        private List<TestDefinitionHeader> GetQCTestDefDtls(int iTestDefId, string strDocNO, ref string strMsg, RecordOrder ReCordOrder, int iPageId, ref int iTotal, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // strMsg and iTotal are passed by reference, so the message and total record count set
            // by the business layer reach the caller along with the page of headers.
            return objQCObject.GetTestDefinitionDtls(iTestDefId, strDocNO, ref strMsg, ReCordOrder, iPageId, ref iTotal, iCompanyId);
        }

        private int SaveQCTestDefDtls(TestDefinitionHeader objHeader, ref string strMsg, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // The returned int comes straight from SaveQCTestDefDtls, and strMsg carries any
            // message back by reference.
            return objQCObject.SaveQCTestDefDtls(objHeader, ref strMsg, iCompanyId);
        }

        private bool DeleteQCTestDefDtls(List<TestDefinitionHeader> lstTestDefinitionHeader, ref string strMsg, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // The whole list is handed over in one call, and strMsg returns any message from the
            // deletion.
            return objQCObject.DeleteQCTestDefDtls(lstTestDefinitionHeader, ref strMsg, iCompanyId);
        }

        private bool CheckTestNameExists(string strTestName, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // The name check is scoped to the session's company, so the same test name in another
            // company is not seen here.
            return objQCObject.CheckTestNameExists(strTestName, iCompanyId);
        }

        #region Sample Check Request

        private string GetMaxNoForQCRequisition(string strVoucherNO, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // Same shape as GetMaxNoForQCTestDef but for requisitions; the voucher number is
            // passed through as given.
            return objQCObject.GetMaxNoForQCRequisition(strVoucherNO, iCompanyId);
        }

        private List<QcRequisitionHeader> QCGetRequisitionDtls(int iRequisitionId, string ReqNo, ref string strMsg, RecordOrder ReCordOrder, int iPageId, ref int iTotal, string strSessionId, int iFinalStatus = -1)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // iFinalStatus defaults to -1 when the caller omits it, and the trailing 0 is a fixed
            // argument to QCGetRequisitionData.
            return objQCObject.QCGetRequisitionData(iRequisitionId, ReqNo, ref strMsg, ReCordOrder, iPageId, ref iTotal, iCompanyId, iFinalStatus, 0);
        }

        private bool SaveRequisionSetting(RequisionSettings objRequisionSettings, int iScreenId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            return false;
        }

        private RequisionSettings LoadRequisionSetting(int iProductId, int iScreenId, int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // Settings are looked up by product, screen and voucher type within the session's
            // company.
            return objQCObject.LoadRequisionSetting(iProductId, iScreenId, iVoucherType, iCompanyId);
        }

        private List<IdNamePair> LoadRequisionSettingsBasedOnProduct(int iProductId, int iScreenId, int iVouchertype, string sVoucherNo, long iTransactionId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            // Despite the QC region, this goes through the Transactions business object, not
            // QualityControlBL, with a fixed trailing 0.
            return objTrans.LoadRequisionSettingsBasedOnProduct(iProductId, iScreenId, iVouchertype, sVoucherNo, iTransactionId, iCompanyId, 0);
        }

        private List<IdNamePair> LoadVoucherDataToPrint(int iProductId, int iVouchertype, string sVoucherNo, long iTransactionId, VWVoucherFields[] arrDocFlds, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            // The caller's voucher field descriptions are handed over unchanged, so the business
            // layer decides which fields are read for printing.
            return objTrans.LoadVoucherDataToPrint(iProductId, iVouchertype, sVoucherNo, iTransactionId, arrDocFlds, iCompanyId);
        }

        private List<int> LoadQCEnabledVocherTypes(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            // Only the company id is needed; no calendar type is set before this call.
            return objTrans.LoadQCEnabledVocherTypes(iCompanyId);
        }

        private RequisitionStatus SaveQcRequisitionData(QcRequisitionHeader objRequisitionData, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // The fixed false, two empty strings and null are constant arguments to
            // SaveQcRequisitionData, so every save from here uses the same values for them.
            return objQCObject.SaveQcRequisitionData(objRequisitionData, iCompanyId, false, "", "", null);
        }

        private bool DeleteQCRequisitionData(List<QcRequisitionHeader> lstQcRequisitionHeader, ref string strMsg, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // strMsg is passed by reference and returns any message from the deletion.
            return objQCObject.DeleteQCRequisitionData(lstQcRequisitionHeader, ref strMsg, iCompanyId);
        }

        //Params: TestId to map Params with Product
        private List<QCMapTestToProduct> LoadExistingProductsOnTestSelection(int iTestDefId, string strSessionId)
        {
            // The trailing false is a fixed flag, and the same value is passed by
            // LoadGroupProducts.
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            return objQCObject.LoadExistingProductsOnTestSelection(iTestDefId, iCompanyId, false);
        }


        //Params: Product Group Id load already saved products in screen for New and Edit mode
        private List<QCMapTestToProduct> LoadGroupProducts(int iProductGroupId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // Products are loaded by product group within the session's company.
            return objQCObject.LoadGroupProducts(iProductGroupId, iCompanyId, false);
        }

        private bool SaveMapTestToProduct(List<QCMapTestToProduct> lstMapDetails, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // The whole mapping list is saved in one call, scoped to the session's company.
            return objQCObject.SaveMapTestToProduct(lstMapDetails, iCompanyId);
        }

        private bool DeleteQCMapProduct(int iMapId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // A single mapping is removed by its id within the session's company.
            return objQCObject.DeleteQCMapProduct(iMapId, iCompanyId);
        }
        #endregion
        #region QC- Sample Check
        private string GetMaxNoForSampleCheck(string sDocNO, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // Same numbering helper shape as the test-definition and requisition helpers, but for
            // sample checks.
            return objQCObject.GetMaxNoForSampleCheck(sDocNO, iCompanyId);
        }

        private List<QcSampleCheckHeader> GetQCSampleCheckData(int iHeaderId, string sDocNo, ref string strMsg,
            RecordOrder ReCordOrder, int iPageId, ref int iTotalRecords, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // iTotalRecords and strMsg come back by reference, and the trailing 0 is a fixed
            // argument.
            return objQCObject.GetQCSampleCheckData(iHeaderId, sDocNo, ref strMsg, ReCordOrder, iPageId, ref iTotalRecords, iCompanyId, 0);
        }
        private List<QcSampleCheckBody> GetQcSampleCheckParamData(int TestDefHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // Beyond the test definition header id, two fixed zero values are passed, the second
            // one a decimal.
            return objQCObject.GetQcSampleCheckParamData(TestDefHeaderId, iCompanyId, 0, 0m);
        }

        private int SaveQcSampleCheckData(QcSampleCheckHeader objSampleCheckDetails, List<int> lstITestds, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Saving goes through the QCIntigration object rather than QualityControlBL, and all
            // optional arguments are fixed nulls and falses.
            DravaTra.BL.QCIntigration objQCObject = ClassFactory.Instance.CreateQCIntigrationObject();
            // Only the bReqSaved flag of the result is kept. For example, a result with bReqSaved
            // true makes the method return 1, and false makes it return 0.
            bool bIsReqSaved = objQCObject.SaveQcInspectionData(objSampleCheckDetails, lstITestds, iCompanyId, null, null, null, null, false, null, null, false).bReqSaved;
            if (bIsReqSaved == false)
                return 0;
            else
                return 1;
        }
        private bool DeleteQCSampleCheckData(List<IdNamePair> lstQcSampleCheckHeader, ref string strMsg, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // The headers are identified by id/name pairs, and the business layer's by-id delete
            // is used.
            return objQCObject.DeleteQCSampleCheckDataByIds(lstQcSampleCheckHeader, ref strMsg, iCompanyId);
        }
        private List<QcRequistionTestStatus> GetQcRequistionTestStatusData(int RequistionId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.QC.BL.QualityControlBL objQCObject = ClassFactory.Instance.CreateQCObject();
            // Test statuses are fetched for one requisition id within the session's company.
            return objQCObject.GetQcRequistionTestStatusData(RequistionId, iCompanyId);
        }
        #endregion
        #endregion

        /// <summary>
        /// Replaces the dictionary held by Sessions with the one supplied. The Redis-based session
        /// lookups in this class do not read that dictionary.
        /// </summary>
        public void SetSessions(SessionDictionary<string, Session> m_Sessions)
        {
            Sessions.m_SessionsDictionary = m_Sessions;
        }

        /// <summary>
        /// Reads the company id from the session stored in Redis under the session id. The internal
        /// session key "FOCUS_INT_SESSION" bypasses Redis and always maps to company 0. A
        /// missing key raises an InvalidSession fault to the WCF client.
        /// </summary>
        public int GetCompanyId(string strSessionId)
        {
            if (strSessionId == "FOCUS_INT_SESSION")
                return 0;
            Session objSession;
            IDatabase db = null;
            try
            {
                // GetDatabase with -1 selects the connection's default Redis database. Any
                // exception while getting it is logged to CDID.log and not rethrown, so db stays
                // null.
                db = redis.GetDatabase(-1, null);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("CDID.log", ex.Message);
            }
            if (db == null)
            {
                FConvert.LogFile("CDID.log", "Redis db is null");
            }

            // The session id itself is the Redis key, and the stored value is a serialized
            // Session.
            byte[] sessionArray = db.StringGet(strSessionId);

            if (sessionArray == null)
            {
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));
            }
            // FConvert.ByteArrayToObject rebuilds the stored object, and the cast expects a
            // Session.
            objSession = (Session)FConvert.ByteArrayToObject(sessionArray);
            return objSession.CompanyId;
        }

        /// <summary>
        /// Same session lookup as GetCompanyId, but it has no internal-session shortcut.
        /// "FOCUS_INT_SESSION" therefore gets the InvalidSession fault unless that key exists in
        /// Redis.
        /// </summary>
        public int GetLoginId(string strSessionId)
        {
            // Unlike GetCompanyId, no exception handling surrounds obtaining the database here.
            var sessionValues = redis.GetDatabase(-1, null);
            Session objSession;
            byte[] sessionArray = sessionValues.StringGet(strSessionId);

            if (sessionArray == null)
            {
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));
            }
            // Only LoginId is taken from the deserialized session.
            objSession = (Session)FConvert.ByteArrayToObject(sessionArray);
            return objSession.LoginId;
        }

        /// <summary>
        /// Same Redis session lookup as GetLoginId, returning the session's LogId field instead,
        /// with the same InvalidSession fault when the key is absent.
        /// </summary>
        public int GetLogId(string strSessionId)
        {
            var sessionValues = redis.GetDatabase(-1, null);
            Session objSession;
            byte[] sessionArray = sessionValues.StringGet(strSessionId);

            if (sessionArray == null)
            {
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));
            }
            objSession = (Session)FConvert.ByteArrayToObject(sessionArray);
            return objSession.LogId;
        }

        public bool IsLicensePresent(string strSessionId)
        {
            // strSessionId is not used; the licence check reads the fixed "CDID" key shared by all
            // sessions.
            IDatabase db = redis.GetDatabase(-1, null);
            if (db == null)
            {
                FConvert.LogFile("CDID.log", "Redis db null in GetInf()");
            }
            byte[] cdidArray = null;
            cdidArray = db.StringGet("CDID");
            // A missing key means no licence, so the method returns false without throwing.
            if (cdidArray == null)
                return false;
            CDID cdid;
            cdid = (CDID)FConvert.ByteArrayToObject(cdidArray);
            // The result is true only when the key exists and deserializes into a non-null CDID.
            return cdid != null;
        }
        /// <summary>
        /// Reads the same "CDID" key as IsLicensePresent but returns the object itself, or null
        /// when the key is missing. The session id is not used.
        /// </summary>
        public CDID GetInf(string strSessionId)
        {
            IDatabase db = redis.GetDatabase(-1, null);
            if (db == null)
            {
                FConvert.LogFile("CDID.log", "Redis db null in GetInf()");
            }
            byte[] cdidArray = null;
            cdidArray = db.StringGet("CDID");
            if (cdidArray == null)
                return null;
            CDID cdid;
            cdid = (CDID)FConvert.ByteArrayToObject(cdidArray);
            return cdid;
        }

        /// <summary>
        /// Same Redis session lookup as GetLoginId, returning the calendar type that most methods
        /// here assign to m_objCalType before calling the business layer.
        /// </summary>
        public CalendarType GetCalType(string strSessionId)
        {
            var sessionValues = redis.GetDatabase(-1, null);
            Session objSession;
            byte[] sessionArray = sessionValues.StringGet(strSessionId);

            if (sessionArray == null)
            {
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));
            }
            objSession = (Session)FConvert.ByteArrayToObject(sessionArray);
            return objSession.CalType;
        }

        public void SetSessionLastAccessed(string strSessionId, long iDateTime)
        {
        }

        public void LogoutSession(string strSessionId)
        {
        }

        /// <summary>
        /// Returns its argument plus two, for example 3 gives 5.
        /// </summary>
        public int Test(int i)
        {
            return i + 2;
        }

        private bool UpdateDBConfiguration(string[] arrDtls, ref string strError)
        {
            // The path is relative to the folder holding the executing assembly and is resolved
            // below.
            string ConfigFile = @"XMLFiles/DbConfig.xml";
            //Read from file and update configuration
            XmlDocument doc = new XmlDocument();

            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            string path = Assembly.GetExecutingAssembly().ToString();
            string dir = uri.AbsolutePath.Substring(0, uri.AbsolutePath.LastIndexOf('/') + 1);
            // Only the escaped space is turned back into a space; other URI escapes stay as they
            // are.
            dir = dir.Replace("%20", " ");
            dir = dir + ConfigFile;

            DataSet ds = new DataSet("DBConfigSettings");
            // ReadXml throws if the file is missing or malformed; that exception is not caught
            // here.
            ds.ReadXml(dir);

            if (ds != null)
            {
                // arrDtls holds the server at index 0, the user id at 1 and the encrypted password
                // at 2. The password is decrypted only to open the test connection.
                string sPwd = Encryption.Decrypt(arrDtls[2]);
                SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                connBuilder.DataSource = arrDtls[0] ?? "";
                connBuilder.UserID = arrDtls[1] ?? "";
                // The test connection goes to the master database, so it checks the server and
                // credentials rather than any one application database.
                connBuilder.InitialCatalog = "master";
                // An empty encrypted password leaves the builder's password unset, so the test
                // login is tried without one.
                if (arrDtls[2] != "")
                    connBuilder.Password = sPwd ?? "";
                SqlConnection MasterConn = new SqlConnection(connBuilder.ConnectionString);

                SqlCommand sqlCmdConn = new SqlCommand(
                    string.Format("Select Count(*) From SysDatabases Where [Name] = 'Focus8'", new object[] { }), MasterConn);
                try
                {
                    // Success here means only that the connection opened; the outcome of the whole
                    // method rests on this open.
                    sqlCmdConn.Connection.Open();
                }
                catch (Exception e1)
                {
                    // Failures are sorted by message text. The server check is case-insensitive,
                    // and the login check matches "Login fail" case-sensitively. Any other message
                    // falls through to the generic error, which appends the exception text.
                    if (e1.Message.ToLower().IndexOf("server does not exist") >= 0)
                    {
                        strError = "SQL Server does not exists or access denied. Please verify.";
                        return false;
                    }
                    else if (e1.Message.IndexOf("Login fail") >= 0)
                    {
                        strError = "Invalid password for the User '" + arrDtls[1] + "'. Please verify.";
                        return false;
                    }
                    else
                    {
                        strError = "Invalid User ID / Password for database Administrative User. Please verify. " + e1.Message;
                        return false;
                    }
                }
                finally
                {
                    // The finally block runs on both success and the early returns, so the test
                    // connection is never left open.
                    if (sqlCmdConn.Connection.State == ConnectionState.Open)
                        sqlCmdConn.Connection.Close();
                }

                // Row 0 of the "Database" table is assumed to exist. The catalog is always set to
                // "Focus8", whatever database the caller meant.
                ds.Tables["Database"].Rows[0]["Data_Source"] = arrDtls[0];
                ds.Tables["Database"].Rows[0]["Initial_Catalog"] = "Focus8";
                ds.Tables["Database"].Rows[0]["User_Id"] = arrDtls[1];
                // The password is stored still encrypted, behind a "~" prefix, rather than in the
                // decrypted form used for the test connection.
                ds.Tables["Database"].Rows[0]["Password"] = "~" + arrDtls[2];

                //Save the new configurations.
                ds.WriteXml(dir);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets up the socket in two places: the VoucherWiz object is initialized first, and its
        /// result is ignored, then the Transactions object's result is returned. GetCompanyId and
        /// two GetCalType calls make three session reads.
        /// </summary>
        private bool InitializeSocket(string strSessionId, bool bParallelRun)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            Focus.TranSettings.BL.VoucherWiz objVW = ClassFactory.Instance.CreateVoucherWizObject();
            objVW.m_objCalType = GetCalType(strSessionId);
            objVW.InitializeSocket(iCompanyId);

            return objTrans.InitializeSocket(iCompanyId, bParallelRun);
        }


        /// <summary>
        /// Disable and enable both run on the Transactions object only, with the calendar type set
        /// first; VoucherWiz is not touched.
        /// </summary>
        private bool DisableSocket(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.DisableSocket(iCompanyId);
        }


        private bool EnableSocket(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.EnableSocket(iCompanyId);
        }

        /// <summary>
        /// Saves the view under the session's company, and the returned string comes straight from
        /// SaveTransHomeView.
        /// </summary>
        private string SaveTransHomeView(TransView objTransView, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.SaveTransHomeView(objTransView, iCompanyId);
        }

        /// <summary>
        /// The voucher is identified by an id/name pair plus the voucher type, with the calendar
        /// type set before the lookup.
        /// </summary>
        private TransView GetTransVoucherDetails(IdNamePair objIdNamePair, int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetTransVoucherDetails(objIdNamePair, iVoucherType, iCompanyId);
        }

        /// <summary>
        /// Takes the company id as a parameter instead of a session id, so no Redis lookup or
        /// session check happens, and no calendar type is set.
        /// </summary>
        private IdNamePair[] GetFilterVoucherTypeId(int[] arrVoucherId, int iStartDate, int iEndDate, int iLocationId, int iCompId)
        {
            return ClassFactory.Instance.CreateTransactionObject().GetFilterVoucherTypeId(arrVoucherId, iStartDate, iEndDate, iLocationId, iCompId);
        }

        /// <summary>
        /// Returns a single id/name pair for the company, as produced by the business layer.
        /// </summary>
        private IdNamePair GetSyncVoucherTypes(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetSyncVoucherTypes(iCompanyId);
        }

        /// <summary>
        /// Resync runs for all the given vouchers in one business call and returns nothing, so
        /// failures show up only as exceptions.
        /// </summary>
        private void ReSyncVoucher(IdNamePair[] arrVouchers, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            objTrans.ReSyncVoucher(arrVouchers, iCompanyId);
        }

        /// <summary>
        /// The account type is passed as the enum value, and the business layer returns the account
        /// id as an int.
        /// </summary>
        private int GetProductAccount(int iProd, ProdAccountTypes Type, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetProductAccount(iProd, Type, iCompanyId);
        }

        private IdNamePair[] GetViews(int iVoucherType, string strSessionId)
        {
            // Here the business object is created before the session is read, so an invalid
            // session faults after creation but before any business call.
            Focus.Transactions.BL.Transactions TransObj = ClassFactory.Instance.CreateTransactionObject();
            int iCompanyId = GetCompanyId(strSessionId);
            TransObj.m_objCalType = GetCalType(strSessionId);
            return TransObj.GetViews(iVoucherType, iCompanyId);
        }

        private bool DeleteTransVoucherDetails(int iViewId, string strSessionId)
        {
            Focus.Transactions.BL.Transactions TransObj = ClassFactory.Instance.CreateTransactionObject();
            int iCompanyId = GetCompanyId(strSessionId);
            TransObj.m_objCalType = GetCalType(strSessionId);
            return TransObj.DeleteTransVoucherDetails(iViewId, iCompanyId);
        }

        /// <summary>
        /// The int array returned is decided by the business layer from the given fields, value and
        /// voucher type.
        /// </summary>
        private int[] CheckStrings(int[] arrFields, string strValue, int iVoucherType, string strSessionId)
        {
            Focus.Transactions.BL.Transactions TransObj = ClassFactory.Instance.CreateTransactionObject();
            int iCompanyId = GetCompanyId(strSessionId);
            TransObj.m_objCalType = GetCalType(strSessionId);
            return TransObj.CheckStrings(arrFields, strValue, iVoucherType, iCompanyId);
        }

        /// <summary>
        /// iTotalRows is passed by reference so the caller gets the full row count along with one
        /// page. iKeyField is a byte and goes through unchanged.
        /// </summary>
        private GridFieldDetail GetVoucherData(int iCurrentPage, int iRecordsPerPage, int iVoucherType, int iViewID, ref int iTotalRows, int iBaseVT, byte iKeyField, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions TransObj = ClassFactory.Instance.CreateTransactionObject();
            TransObj.m_objCalType = GetCalType(strSessionId);
            return TransObj.GetVoucherData(iCurrentPage, iRecordsPerPage, iVoucherType, iViewID, ref iTotalRows, iBaseVT, iKeyField, iCompanyId);
        }

        /// <summary>
        /// iUserId comes from the caller, not from the session's login id.
        /// </summary>
        private TranGridField GetViewFieldInfo(int iVoucherType, int iViewID, int iUserId, string strSessionId)
        {
            Focus.Transactions.BL.Transactions TransObj = ClassFactory.Instance.CreateTransactionObject();
            int iCompanyId = GetCompanyId(strSessionId);
            TransObj.m_objCalType = GetCalType(strSessionId);
            return TransObj.GetViewFieldInfo(iVoucherType, iViewID, iUserId, iCompanyId);
        }
    }
}
