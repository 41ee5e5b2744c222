using System.Collections.Generic;
using System.Data.Common;
using System.ServiceModel;
using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Masters.DataStructs;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.BL;
using System;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Synchronization.DataStructs;
using GridHeaderDetails = Focus.Transactions.DataStructs.GridHeaderDetails;
using Focus.QC.DataStructs;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// This interface defines the methods that need to be exposed for transaction functionality.
    /// </summary>
    [ServiceContract]
    public interface ITransaction
    {
        /// <summary>
        /// Saves Transaction Home View Data
        /// </summary>
        /// <param name="objTransView">TransView DataStructure Object</param>
        /// <param name="iComp">CompanyId</param>
        /// <returns>View Id</returns>
        [OperationContract]
        string SaveTransHomeView(TransView objTransView, int iComp);

        /// <summary>
        /// Gets transaction information for a given view id and session.
        /// </summary>
        /// <param name="objIdNamePair">IdNamePair object containing VoucherType and VoucherNumber</param>
        /// <param name="iVoucherType">Voucher Type of the View</param>
        /// <param name="iComp">Company ID of the session</param>
        /// <returns>TransView Object</returns>
        [OperationContract]
        TransView GetTransVoucherDetails(IdNamePair objIdNamePair, int iVoucherType, int iComp);

        /// <summary>
        /// Gets views list for a given voucher type.
        /// </summary>
        /// <param name="iVoucherType">int</param>
        /// <param name="iCompanyId">int</param>
        /// <returns>IdNamePair[]</returns>
        [OperationContract]
        IdNamePair[] GetViews(int iVoucherType, int iCompanyId);

        /// <summary>
        /// Deletes transaction information for a given view id  and session.
        /// </summary>
        /// <param name="iViewId">Id of the View</param>
        /// <param name="iComp">Company ID of the session</param>
        /// <returns>True/False</returns>
        [OperationContract]
        bool DeleteTransVoucherDetails(int iViewId, int iComp);

        /// <summary>
        /// Returns ints built from the fields in arrFields checked against strValue for the given
        /// voucher type and company; the shown contract does not fix whether they are field ids or
        /// flags.
        /// </summary>
        [OperationContract]
        int[] CheckStrings(int[] arrFields, string strValue, int iVoucherType, int iComp);

        /// <summary>
        /// Gets the voucher information for a given voucher type, view id based on the total rows, filter Condition and sort details of the grid.
        /// </summary>
        /// <param name="iCurrentPage">Current page selected</param>
        /// <param name="iRecordsPerPage">Number of records to be displayed in each page selected</param>
        /// <param name="iVoucherType">Voucher Type</param>
        /// <param name="iViewID">View ID of the Voucher</param>
        /// <param name="iTotalRows">Number of rows in the result set.</param>
        /// <param name="iBaseVT">Only for link voucher</param>
        /// <param name="iKeyField">Only for link voucher</param>
        /// <param name="iComp">Company Id</param>
        /// <returns>GridFieldDetail</returns>
        [OperationContract]
        GridFieldDetail GetVoucherData(int iCurrentPage, int iRecordsPerPage, int iVoucherType, int iViewID, ref int iTotalRows, int iBaseVT, byte iKeyField, int iComp);

        /// <summary>
        /// Gets views Info for a given voucher type and view id.
        /// </summary>
        /// <param name="iVoucherType">int</param>
        /// <param name="iViewID">int</param>
        /// <param name="iUserId">int</param>
        /// <param name="iComp">int</param>
        /// <returns>TranGridField</returns>
        [OperationContract]
        TranGridField GetViewFieldInfo(int iVoucherType, int iViewID, int iUserId, int iComp);

        /// <summary>
        /// iTotalRow is passed by ref, so the service writes the total row count back for paging
        /// while the returned rows hold only the requested page.
        /// </summary>
        [OperationContract]
        object[][] GetTranHomeData(TranHomeFilterData objData, ref int iTotalRow, int iLoginId, int iComp);

        [OperationContract]
        IdNamePair[] GetProductLabelData(int iVoucherType, string sStartVoucherNo, string sEndVoucherNo, int[] arrProductId, int iCompanyId);

        /// <summary>
        /// Returns a single voucher number for the series; GetNewVoucherNoEx returns an array for
        /// the same inputs.
        /// </summary>
        [OperationContract]
        string GetNewVoucherNo(int iVoucherType, SeriesValues objSeriesValues, int iCompId, int LoginId);

        [OperationContract]
        string[] GetNewVoucherNoEx(int iVoucherType, SeriesValues objSeriesValues, int iCompId, int LoginId);

        /// <summary>
        /// Deletes by voucher number; DeleteVoucherById does the same by header id. iLogId and
        /// iLoginId are separate parameters and are not interchangeable.
        /// </summary>
        [OperationContract]
        VoucherDeleteStatus DeleteVoucher(int iVoucherType, string strVoucherNo, int iLogId, int iCompId, int iLoginId);

        [OperationContract]
        VoucherDeleteStatus DeleteVoucherById(int iVoucherType, int iHeaderId, int iLogId, int iCompId, int iLoginId);

        /// <summary>
        /// bOnlyTrans and bDelOrgInfo choose the scope of the erase for the company. The call
        /// returns nothing, so callers get no count or status back.
        /// </summary>
        [OperationContract]
        void EraseAll(bool bOnlyTrans, bool bDelOrgInfo, int iCompId, int iLoginId);

        /// <summary>
        /// The last parameter is named iLodingId and is passed in the position that other
        /// operations use for the login id.
        /// </summary>
        [OperationContract]
        int[] RePostVouchers(RePostData objVoucherData, int iLogId, int iCompId, int iLodingId);

        /// <summary>
        /// strError is passed by ref and carries the error text back alongside the returned status.
        /// bPostFromSync and bSyncServer mark posts that come through branch sync.
        /// </summary>
        [OperationContract]
        VoucherPostStatus PostVoucher(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError, bool bPostFromSync, bool bSyncServer, int iViewId);

        [OperationContract]
        VoucherPostStatus PostLinkVoucher(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError);

        /// <summary>
        /// Under WCF the default values are not part of the wire contract. A remote caller that
        /// omits the optional flags still has to send them, so bLoadBills stays false unless it is
        /// set to true.
        /// </summary>
        [OperationContract]
        Transaction LoadVoucherById(int iVocuherType, long iId, LoadTransactionBy objLoadUsing, int iCompId, int iLoginId, bool bFromUI = false, bool bLoadBasic = false, bool bLoadBills = true);

        [OperationContract]
        Transaction LoadVoucher(int iVoucherType, string strVoucherNo, int iCompId, int iLoginId, bool bFromUI = false);

        [OperationContract]
        decimal GetLastRate(int iProduct, int iFATag, int iCust, bool bSales, int iCompId);

        /// <summary>
        /// The optional DbTransaction lets an in-process caller read the balance inside an open
        /// transaction. A DbTransaction cannot cross a WCF call, so remote callers should leave it
        /// null.
        /// </summary>
        [OperationContract]
        decimal GetAccountBalance(int iAcc, int iDate, int iDep, BalanceType objBal, int iCompId, int iUserId, DbTransaction objTran = null);

        [OperationContract]
        bool SaveChequeSeries(ChequeSeriesDefinition objChequeSeries, int iCompId);

        [OperationContract]
        ChequeSeriesDefinition GetChequeSeriesDetails(int iMasterId, int iCompId);

        [OperationContract]
        bool DeleteChequeSeries(int MasterId, int iCompId);

        [OperationContract]
        bool SaveCancelledCheque(int iAccountId, string sChequeNumber, int iCompId);

        /// <summary>
        /// Save Customization Saving Format
        /// </summary>
        /// <param name="iVoucherType">  int</param>
        /// <param name="iViewId">       int</param>
        /// <param name="iLoginId">      int</param>
        /// <param name="arrTransData">  GridFieldInfo[]</param>
        /// <param name="iCompanyId">    int</param>
        /// <returns>string</returns>
        [OperationContract]
        string SaveTransHomeCustomization(int iVoucherType, int iViewId, int iLoginId, GridFieldInfo[] arrTransData, int iCompanyId);

        /// <summary>
        /// Gets views company list for a given voucher type.
        /// </summary>
        /// <param name="iVoucherId">int</param>
        /// <param name="iCompanyId">int</param>
        /// <returns>IdNamePair[]</returns>
        [OperationContract]
        IdNamePair[] GetTransHomeCustomization(int iVoucherId, int iCompanyId);

        /// <summary>
        /// GetVoucherData using Copy Doc
        /// </summary>
        /// <param name="iCurrentPage">         int</param>
        /// <param name="iRecordsPerPage">      int</param>
        /// <param name="iVoucherType">         int</param>
        /// <param name="iTotalRows">           int</param> 
        /// <param name="arrFilterCondition">   Query Object</param>
        /// <param name="iUserId">              int</param>
        /// <param name="iComp">                int</param>
        /// <returns>GridFieldDetail</returns>
        [OperationContract]
        GridFieldDetail CopyDocGetVoucherData(int iCurrentPage, int iRecordsPerPage, int iVoucherType, ref int iTotalRows, AdvanceFilterQuery[] arrFilterCondition, int iUserId, int iComp);

        /// <summary>
        /// Stores the audit record for the given voucher type and returns a string result.
        /// </summary>
        [OperationContract]
        string SaveTranAuditTrail(AuditLog objAudit, int iVoucherType, int iCompId);

        /// <summary>
        /// ExportTransactions
        /// </summary>
        /// <param name="arrFilterCondition">   AdvanceFilterQuery[]</param>
        /// <param name="iStartDate">           int</param>
        /// <param name="iStartTime">           int</param>
        /// <param name="iEndDate">             int</param>
        /// <param name="iEndTime">             int</param>
        /// <param name="iSourceLocId">         int</param>
        /// <param name="iDestinationLocId">    int</param>
        /// <param name="strErrorMsg">          string</param>
        /// <param name="arrSyncStatus">        SyncStatus[]</param>
        /// <param name="iCompanyId">           int</param>
        /// <param name="iLoginId">             int</param>
        /// <param name="sLocationCode">        string</param>
        /// <param name="strExportPath">        string</param>
        /// <param name="iLastSentDate">        int</param>
        /// <returns>SyncStatus[]</returns>
        [OperationContract]
        SyncStatus[] ExportTransactions(AdvanceFilterQuery[] arrFilterCondition, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId, ref string strErrorMsg, SyncStatus[] arrSyncStatus, int iCompanyId, int iLoginId, string sLocationCode,string strExportPath,long iLastSentDate);

        /// <summary>
        /// Exports the vouchers for the listed header ids as one string.
        /// </summary>
        [OperationContract]
        string ExportTransVoucherData(int[] arrHeaderIDs, int iCompanyId);

        /// <summary>
        /// arrMasterIdColl is passed by ref, so the service can write back master id mappings made
        /// during import. Callers should pass the result on to any later import in the same sync
        /// run.
        /// </summary>
        [OperationContract]
        VoucherImportStatus ImportTransactions(string strXmlValue, MasterIDs[] arrVoucherTypeColl, ref MasterIdCollection[] arrMasterIdColl, VoucherImportType ImportType, int iCompanyId, int iLoginId, int iSourceLocId, int iDestinationLocId, string sLocationCode, int iLogId, bool bSyncServer, string strImportPath);

        /// <summary>
        /// sError is passed by ref and receives the error text next to the returned BinsData.
        /// </summary>
        [OperationContract]
        BinsData GetBins(BinsParam objBinsParam, int iCompId, ref string sError);

        [OperationContract]
        DocHistory[] GetDocHistory(int iVoucherType, string strVoucherNo, int iCompId);

        [OperationContract]
        string SaveDocHistory(int iVoucherType, int iAuditId, int iHeaderId, int iCompId);

        [OperationContract]
        TransBody[] GetBodyData(long[] arrBodyId, int iVoucherType, int iCompId);

        [OperationContract]
        TransBody[] GetTransBodyData(TranFilterData obj, int iCompId);

        /// <summary>
        /// Get VoucherType Name
        /// </summary>
        /// <param name="arrVoucherType"> string[]</param>
        /// <param name="iCompId">  int</param>
        /// <returns>IdNamePair[]</returns>
        [OperationContract]
        IdNamePair[] GetVoucherName(string[] arrVoucherType, int iCompId);

        /// <summary>
        /// Raises indents automatically for the login and company and returns a string result.
        /// UpdateAutoIndent is a separate operation.
        /// </summary>
        [OperationContract]
        string RaiseAutoIndent(int iLoginId, int iCompId);

        [OperationContract]
        ItemReOrderData LoadProductData(ReOrderDataInput objInput, int iCompId);

        [OperationContract]
        bool UpdateAutoIndent(int iLoginId, int iCompId);

        [OperationContract]
        StockData GetStockData(InputStockData objInputDate, int iCompId, int iUserId);

        /// <summary>
        /// iLanguageId selects which language's name is returned for the master.
        /// </summary>
        [OperationContract]
        IdNamePair GetMasterFieldName(long iMasterId, int iMasterTypeId, int iLanguageId, int iCompId);

        [OperationContract]
        TransData GetAccountDetails(int iMasterId, int iRowSelected, int iAccountingDate, int iCompId, int iUserId);

        /// <summary>
        /// Works out the cost-of-goods-sold body lines for the given transaction using the chosen
        /// average rate type, both COGS accounts and the default currency.
        /// </summary>
        [OperationContract]
        TransBody[] GetCOGSDetails(Transaction objTrans, AverageRateType AvgRateType, int iCogsAcc, int iCogsSalesAcc, int iCompId, int iUserId, DefaultCurrency objDefCurrency);

        [OperationContract]
        IdNamePair[] GetFilterVoucherTypeId(int[] arrVoucherTypeIds, int iStartDate, int iEndDate, int iLocationId, int iCompId);

        /// <summary>
        /// Returns a single IdNamePair rather than an array for the company.
        /// </summary>
        [OperationContract]
        IdNamePair GetSyncVoucherTypes( int iCompId);

        /// <summary>
        /// Returns one IdNamePair for the given field of a single master.
        /// </summary>
        [OperationContract]
        IdNamePair GetMasterValues(int iMasterTypeId, int iMasterId, int iFieldId, int iCompId);
        /// <summary>
        /// IsBody chooses whether the status applies to body rows or to the header.
        /// </summary>
        [OperationContract]
        string UpdateTransactionStatus(TransactionStatus objStatus, IdValuePair objValue, bool IsBody, int iCompId);
        /// <summary>
        /// Loads the scheme set for the given inventory tag, date and currency.
        /// </summary>
        [OperationContract]
        SchemeSetsMain[] GetSetDetails(int iSetId, int iInvTag,int iDate, int iCurrencyId,int iCompId, int iLoginId);

        /// <summary>
        /// Returns the print count as an int after incrementing it. The voucher is given both by
        /// number and by header id.
        /// </summary>
        [OperationContract]
        int IncrementPrintCount(int iVoucherType, string strVoucherNo, int iHeaderId, int iLoginId, int iCompId);

        /// <summary>
        /// Returns the users next in line to authorize the given header.
        /// </summary>
        [OperationContract]
        IdNamePair[] GetNextAuthUsers(int iHeaderId, int iCompId);

        /// <summary>
        /// Load Header Footer data
        /// </summary>
        [OperationContract]
        FooterData[] LoadFooterData(int iBodyId, int iCompId, int iYearId = 0);

        /// <summary>
        /// Load link master field
        /// </summary>
        [OperationContract]
        int[] LoadLinkMasterFields(int iBaseVoucher, int iLinkVoucher, int iCompId);

        /// <summary>
        /// Returns the quantity still remaining against the given production order for the voucher
        /// type.
        /// </summary>
        [OperationContract]
        decimal GetRemainingProdQty(int iVoucherType, long iProdOrderId, int iCompId);

        /// <summary>
        /// Returns the next cheque number from the given book as a string.
        /// </summary>
        [OperationContract]
        string GetNextChequeNo(int iBookNo, int iCompId);

        /// <summary>
        /// Checks strCheque against book iBookNo for the given header.
        /// </summary>
        [OperationContract]
        bool IsChequeValid(int iHeaderId, string strCheque, int iBookNo, int iCompId);

        /// <summary>
        /// Returns alert details for the given header as id/name pairs.
        /// </summary>
        [OperationContract]
        IdNamePair[] GetAlertDetail(int iHeaderId, int iCompId);
    }

    /// <summary>
    /// Contract for the popup lookups used while a voucher is being entered: RMA, batch, bill,
    /// link, cheque and reservation data.
    /// </summary>
    [ServiceContract]
    public interface IVoucherPopups
    {
        /// <summary>
        /// sOtherRowsBodyId is a string, not an array, unlike the arrRma input. The two flags set
        /// how strict the RMA uniqueness check is.
        /// </summary>
        [OperationContract]
        int[] CheckRMAExist(bool bRMANumberCantBeUsed, bool bRMANumberUniqueAcrossAllItems, string[] arrRma, int iProductid, int iBodyId, int InvTagId, string sOtherRowsBodyId, int iCompanyId);

        /// <summary>
        /// The ids other than iBaseTransactionId are long, and iBaseTransactionId defaults to 0.
        /// WCF does not carry that default, so remote callers send it explicitly.
        /// </summary>
        [OperationContract]
        RMASearchData[] GetRMASearchData(int iProductId, int iInvTagId, int iBodyId, long iReserveTransId, string sOtherRowsBodyId, long iBatchTransactionId, int iVoucherDate, int iCompanyId, long iBaseTransactionId = 0);

        /// <summary>
        /// The Enterprise Library Database parameter only has meaning for an in-process caller. It
        /// cannot be serialized across a WCF call.
        /// </summary>
        [OperationContract]
        bool CheckForValidRMA(int iProductId, int iInvTagId, string[] arrRma, int iDate, int iBodyId, long iBatchId, Database db, int iCompanyId);

        [OperationContract]
        Batches LoadBatchWiseData(BatchParameters objBatchParms, int iCompanyId);

        [OperationContract]
        bool SaveDeptAppropriation(DeptAppropriation[] arrDeptApp, int iAccountId, int iCompId);

        [OperationContract]
        DeptAppropriation[] LoadDeptAppropriation(int iAccountId, int iCompId);

        [OperationContract]
        BillAdjustment[] LoadBillAdjustments(BillFilter objFilter, int iCompId, int iLoginId);
        
        [OperationContract]
        string SaveGridCustomization(GridCustomizationHeader GCHdata, int iCompId);
        
        [OperationContract]
        GridCustomizationHeader LoadGridCustomization(int iVoucherType, int iCompId);

        /// <summary>
        /// sError is passed by ref and receives error text alongside the returned cheque rows.
        /// </summary>
        [OperationContract]
        UnadjustCheque[] LoadUnadjustChequeData(int iVoucherType, int iAccountId, string strChequeNo, int iCompId, ref string sError);

        /// <summary>
        /// bCalledFromGetVou marks calls made while a voucher is being fetched. iHeaderIds and
        /// arrIdNamepair narrow the links returned.
        /// </summary>
        [OperationContract]
        Links[] LoadLinkData(int iLinkId, int iBaseVoucherType, int iLinkVoucherType, int iLinkField, int iDate, IdNamePair[] arrIdNamepair, int[] iHeaderIds, bool bCalledFromGetVou, int iCompId, long iTransactionId);
        
        [OperationContract]
        DetailedPendingLink[] LoadDetailedLinkData(int iBaseVoucherType, int iVoucherType, int iDate, byte iLinkField, int[] arrHeaderIds , int iCompId);

        [OperationContract]
        Transaction[] LoadInvoicesFromReturns(string strInvoiceNo, bool bPurchase, int iCompId, int iLoginId);

        [OperationContract]
        IdNamePair[] GetAccountNames(int[] arrAccountIds, int iCompId);

        [OperationContract]
        GridHeaderDetails[] GetRMAColumns(int iCompanyId);

        /// <summary>
        /// Pairs iBouncedChequeBodyId[i] with iNewBodyId[i], so both arrays are meant to have the
        /// same length. bBounce sets the direction of the adjustment.
        /// </summary>
        [OperationContract]
        string CallBouncedChequeAdjustments(int[] iBouncedChequeBodyId, int[] iNewBodyId, int iCompId, bool bBounce);

        /// <summary>
        /// bClosing chooses whether the listed transaction links are closed or reopened. iDate and
        /// iTime record when this happens.
        /// </summary>
        [OperationContract]
        IdNamePair OpenCloseLink(long[] arrTransIds, bool bClosing, int iDate, int iTime, int iCompId, int iUserId, int iLogId);

        /// <summary>
        /// bFilterOnInvTag is nullable, so null is a third state apart from true and false.
        /// iErrorNo and strErrorMsg carry failures back by ref.
        /// </summary>
        [OperationContract]
        List<Reservations> GetReservationDetails(Reservations[] objReservations, ResPrefVWSettings objResPrefVWSettings, int iInvTag, bool? bFilterOnInvTag, bool bFilterOnDueDate, int iCompId, int iHeaderId, int iDate, ResCallType objResCallType, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// iErrorNo and strErrorMsg are set by ref when cancelling fails. The bool gives the
        /// overall result.
        /// </summary>
        [OperationContract]
        bool CancelReservation(long[] arrTransactionId, int iCompId, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        ReservedDetails[] GetReservedStock(int iHeaderId, int iCompId);
    }
}
