using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// Web Service Class for Transaction Class
    /// </summary>
    public partial class Transaction : ITransaction, ISessionMgmt
    {
        /// <summary>
        /// Get COGS from Services 
        /// </summary>
        /// <param name="objTrans">Transactions object</param>
        /// <param name="strSessionId">Session ID</param>
        /// <param name="AvgRateType">Rate for avergae type</param>
        /// <param name="iCogsAcc">Account for cogs</param>
        /// <param name="iCogsSalesAcc">Account for cogssales</param>
        /// <param name="objDefCurrency">Currency object</param>
        /// <returns>COGS body rows</returns>
        private Focus.Transactions.DataStructs.TransBody[] GetCOGSDetails(Focus.Transactions.DataStructs.Transaction objTrans, AverageRateType AvgRateType,
                        int iCogsAcc, int iCogsSalesAcc, DefaultCurrency objDefCurrency, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginID = GetLoginId(strSessionId);
            // The business object carries the calendar type and company id as fields, so both are
            // set before the call. Each request builds a fresh object, so nothing carries over
            // between sessions.
            Focus.Transactions.BL.Transactions objCls = ClassFactory.Instance.CreateTransactionObject();
            objCls.m_objCalType = GetCalType(strSessionId);
            objCls.m_iCompId = iCompId;
            // The company id is set on the object above and is also passed again here as an
            // argument.
            return objCls.GetCOGSDetails(objTrans, AvgRateType, iCogsAcc, iCogsSalesAcc, iCompId, iLoginID, objDefCurrency);
        }

        #region Load Master Display Values

        /// <summary>
        /// Service methods calls BL class directly to get display value
        /// </summary>
        /// <param name="oInput">Master Key pair value</param>
        private string LoadMasterFieldValue(IdNamePair oInput, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            // No calendar type is set on this object, unlike the other transaction calls.
            return ClassFactory.Instance.CreateTransactionObject().LoadMasterFieldValue(oInput, iCompId);
        }

        /// <summary>
        /// Get Master Details with path
        /// </summary>
        /// <param name="iMasterTypeId">Master Type ID</param>
        /// <param name="iMasterId">Master ID</param>
        /// <param name="strTabName">Tab Name</param>
        /// <param name="bForFilter">Filter</param>
        /// <param name="strSessionId">Session</param>
        private string GetMasterTreeValue(int iMasterTypeId, int iMasterId, string strTabName, bool bForFilter, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            // The voucher-wizard object gets only the company id. No calendar type is set.
            return ClassFactory.Instance.CreateVoucherWizObject().GetMasterTreeValue(iMasterTypeId, iMasterId, strTabName, bForFilter, iCompId);
        }

        #endregion

        #region VoucherWiz Methods
        /// <summary>
        /// Service methods implementation for Next number required in excel sheet
        /// </summary>
        /// <param name="iVoucherType">Voucher TYpe Id </param>
        /// <param name="iParty">Account Id</param>
        /// <param name="strFieldName">Field Name</param>
        /// <param name="bHeader">Header</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Return Next Number value </returns>
        private string GetNextNumberForField(int iVoucherType, int iParty, string strFieldName, bool bHeader, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            // No calendar type is set. The next number depends only on the voucher type, party,
            // field and company.
            return ClassFactory.Instance.CreateTransactionObject().GetNextNumberForField(iVoucherType, iParty, strFieldName, bHeader, iCompId);
        }

        #endregion

        #region voucherpopups

        #region DeptAppropriation

        /// <summary>
        /// Save Department Appropriation
        /// </summary>
        /// <param name="arrDeptApp">Department Appropriation array</param>
        /// <param name="iAccountId">Account Id</param>
        /// <param name="strSession">Session Id</param>
        /// <returns>result</returns>
        private bool SaveDeptAppropriation(DeptAppropriation[] arrDeptApp, int iAccountId, string strSession)
        {
            int iCompId = GetCompanyId(strSession);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            // The calendar type is set from the session before the popup object is used. The same
            // pattern repeats in each popup wrapper below.
            objVchPops.m_objCalType = GetCalType(strSession);
            return (objVchPops.SaveDeptAppropriation(arrDeptApp, iAccountId, iCompId));
        }

        /// <summary>
        /// Load Department Appropriation
        /// </summary>
        /// <param name="iAccountId">Account Id</param>
        /// <param name="strSession">Session Id</param>
        /// <returns>Result array</returns>
        private DeptAppropriation[] LoadDeptAppropriation(int iAccountId, string strSession)
        {
            int iCompId = GetCompanyId(strSession);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSession);
            return (objVchPops.LoadDeptAppropriation(iAccountId, iCompId));
        }

        #endregion

        #region Grid Customization

        /// <summary>
        /// Save Grid Customization
        /// </summary>
        /// <param name="GCHdata">Grid Customization Header</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>result</returns>
        private string SaveGridCustomization(GridCustomizationHeader GCHdata, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return (objVchPops.SaveGridCustomization(GCHdata, iCompId));
        }
        /// <summary>
        /// Loads the Grid Customization
        /// </summary>
        /// <param name="iVoucherType">Voucher Type ID</param>
        /// <param name="strSessionId">Session ID</param>
        private GridCustomizationHeader LoadGridCustomization(int iVoucherType, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return (objVchPops.LoadGridCustomization(iVoucherType, iCompId));
        }

        #endregion

        #region Unadjusted Cheque Data
        /// <summary>
        /// Loads Unadjust Cheque Data
        /// </summary>
        /// <param name="iVoucherType">Voucher Type ID</param>
        /// <param name="iAccountId">Account Id</param>
        /// <param name="strChequeNo">Cheque Nos</param>
        /// <param name="strSessionId">Session Id</param>
        private Focus.Transactions.DataStructs.UnadjustCheque[] LoadUnadjustChequeData(int iVoucherType, int iAccountId, string strChequeNo, string strSessionId)
        {
            string strErrorMessage = String.Empty;
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            // The error message filled in by the business layer is not returned. Callers see only
            // the cheque rows.
            return objVchPops.LoadUnadjustChequeData(iVoucherType, iAccountId, strChequeNo, iCompId, ref strErrorMessage);
        }
        #endregion

        #region BouncedChequeAdjustments
        /// <summary>
        /// Call Bounced Cheque or Opposite in case of opening
        /// </summary>
        /// <param name="iBouncedChequeBodyId">Bounced Cheque Body Id array</param>
        /// <param name="iNewBodyId">New Bounced Body Id array</param>
        private string CallBouncedChequeAdjustments(int[] iBouncedChequeBodyId, int[] iNewBodyId, bool bBounced, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return (objVchPops.CallBouncedChequeAdjustments(iBouncedChequeBodyId, iNewBodyId, iCompId, bBounced));
        }
        #endregion

        #region Load Batch Wise Data
        /// <summary>
        /// Loads Batch Wise Data
        /// </summary>
        /// <param name="objBatchParams">Batch Parameters</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Batch</returns>
        private Focus.Transactions.DataStructs.Batches LoadBatchWiseData(BatchParameters objBatchParams, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            // The company id is looked up from the session a second time here instead of reusing
            // iCompId. Both reads use the same session id.
            Focus.Transactions.DataStructs.Batches objRet = objVchPops.LoadBatchWiseData(objBatchParams, GetCompanyId(strSessionId));

            return objRet;
        }
        #endregion

        #region RMA
        /// <summary>
        /// Check RMA Exist
        /// </summary>
        /// <param name="bRMANumberCantBeUsed">If RMA NUmber Cannot be used return true</param>
        /// <param name="bRMANumberUniqueAcrossAllItems">If RMA is unique across all items,return true</param>
        /// <param name="arrRma">Array of RMA</param>
        /// <param name="iProductId">Product Id</param>
        /// <param name="iBodyId">Body ID</param>
        /// <param name="InvTagId">Inventory Tag Id</param>
        /// <param name="sOtherRowsBodyId">Other Rows with Body Id</param>
        /// <param name="strSessionId">Session Id</param>
        private int[] CheckRMAExist(bool bRMANumberCantBeUsed, bool bRMANumberUniqueAcrossAllItems, string[] arrRma, int iProductId, int iBodyId, 
           int InvTagId, string sOtherRowsBodyId, string strSessionId)
        {
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            // Unlike most methods here, the company id is resolved inline at the call instead of
            // first.
            return objVchPops.CheckRMAExist(bRMANumberCantBeUsed, bRMANumberUniqueAcrossAllItems, arrRma, iProductId, iBodyId,
            InvTagId, sOtherRowsBodyId, GetCompanyId(strSessionId));
        }
        /// <summary>
        /// Gets RMA Search Data
        /// </summary>
        /// <param name="iProductId">Product Id</param>
        /// <param name="iInvTagId">Inventory Tag Id</param>
        /// <param name="iBodyId">Body Id</param>
        /// <param name="iReserveTransId">Reserve Transaction Id</param>
        /// <param name="sOtherRowsBodyId">Other Row Body Id</param>
        /// <param name="iBatchTransactionId">Batch trasaction ID</param>
        /// <param name="iVoucherDate">Voucher Date</param>
        /// <param name="strSessionId">Session ID</param>
        private RMASearchData[] GetRMASearchData(int iProductId, int iInvTagId, int iBodyId, long iReserveTransId, string sOtherRowsBodyId, long iBatchTransactionId, int iVoucherDate, string strSessionId)
        {
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            // The final argument is always 0 from this entry point.
            return objVchPops.GetRMASearchData(iProductId, iInvTagId, iBodyId, iReserveTransId, sOtherRowsBodyId, iBatchTransactionId, iVoucherDate, GetCompanyId(strSessionId), 0);
        }
        /// <summary>
        /// Gets RMA Columns
        /// </summary>
        /// <param name="strSessionId">Session ID</param>
        private GridHeaderDetails[] GetRMAColumns(string strSessionId)
        {
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return objVchPops.GetRMAColumns(GetCompanyId(strSessionId));
        }
        #endregion
        
        #region ADjust New References
        /// <summary>
        /// This method adjusts New References
        /// </summary>
        /// <param name="objNewReferences">New Reference Object</param>
        /// <param name="strErrorMessage">Error Message</param>
        /// <param name="strSessionId">Session ID</param>
        private int AdjustNewReferences(NewReferences objNewReferences, ref string strErrorMessage, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            // strErrorMessage flows back to the caller by reference. The integer result comes
            // straight from the business layer.
            return (objVchPops.AdjustNewReferences(objNewReferences, ref strErrorMessage, iCompId));
        }
        #endregion

        #region Auto Adjustment
        /// <summary>
        /// Load Bill Adjustments for Selected Account
        /// </summary>
        /// <param name="objFilter">Filter Object</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Bill Adjustment Values</returns>
        private Focus.Transactions.DataStructs.BillAdjustment[] LoadBillAdjustments(Focus.Transactions.DataStructs.BillFilter objFilter, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            // The login id is passed along with the company. The business layer may use it to
            // scope the bills returned.
            return objVchPops.LoadBillAdjustments(objFilter, iCompId, iLoginId);
        }
        /// <summary>
        /// Automatically Adjusts Bill Amounts
        /// </summary>
        /// <param name="iInvoiceDate">Invoice Date</param>
        /// <param name="objBreakupByTag">Breakup by Tags</param>
        /// <param name="objAdjustedReferences">Adjusted Reference</param>
        /// <param name="ReferenceType">Reference Type</param>
        /// <param name="bInvType">Boolean Invoice Type</param>
        /// <param name="iCustomerId">Customer Id</param>
        /// <param name="bPositiveAmount">Reference Amount is Positive or Negative</param>
        /// <param name="iHeaderId">Header Id</param>
        /// <param name="iDate">Voucher Date</param>
        /// <param name="iFATagId">Tag Id</param>
        /// <param name="iVTType">Voucher Type</param>
        /// <param name="iAccountTypes">Account Type</param>
        /// <param name="CallingType">Calling Type</param>
        /// <param name="sNarration">Narration</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>General List of object {decimal, decimal, BillAdjustment[], bool, bool}</returns>
        private List<object> AutoAdjustBills(long iInvoiceDate, Focus.Transactions.DataStructs.BillAdjustment[] objBreakupByTag,
        Focus.Transactions.DataStructs.BillAdjustment[] objAdjustedReferences, Focus.Transactions.DataStructs.ReferenceType ReferenceType,
        bool bInvType, int iCustomerId, bool bPositiveAmount, int iHeaderId, int iDate, int iFATagId, int iVTType, AccountTypes iAccountTypes, 
        Focus.Transactions.DataStructs.CallingType CallingType, string sNarration, bool bExchRateChanged, string strSessionId)
        {
            //Get company from the session id
            int iCompId = GetCompanyId(strSessionId);

            // The adjustment is worked out by the AutoAdjustBills constructor itself. The values
            // read below come from state set during construction.
            AutoAdjustBills objAutoAdj = new AutoAdjustBills(iInvoiceDate, objBreakupByTag, objAdjustedReferences, ReferenceType, 
            bInvType, iCustomerId, bPositiveAmount, iHeaderId, iDate, iFATagId, iVTType, iAccountTypes, CallingType, sNarration, bExchRateChanged, iCompId);
            // The calendar type is assigned only after the constructor has run. Any work done
            // inside the constructor therefore runs without the session's calendar type.
            objAutoAdj.m_objCalType = GetCalType(strSessionId); 
            // The order of this list is the contract with the caller: amount, base amount,
            // adjusted bills, tag-changed flag, then maintain-in-invoice-currency flag. Any
            // reordering or insertion shifts every index the client reads.
            return new List<object>() { objAutoAdj.dAmount, objAutoAdj.dBaseAmount, objAutoAdj.AdjustedBills, objAutoAdj.TagChanged, objAutoAdj.MaintainInInvoiceCurrency };
        }
        /// <summary>
        /// This method Loads Adjustment for Pending Bills
        /// </summary>
        /// <param name="iCustomerId">Customer Id</param>
        /// <param name="strPendingVoucherNos">Pending Voucher Nos</param>
        /// <param name="iHeaderId">Header Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Bill Adjustments</returns>
        private Focus.Transactions.DataStructs.BillAdjustment[] LoadAdjustmentsForPendingBills(int iCustomerId, string[] strPendingVoucherNos, int[] iHeaderId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            // iCustomerId is accepted but not passed on. The lookup uses only the voucher numbers,
            // header ids, company and login.
            return objVchPops.LoadAdjustmentsForPendingBills(strPendingVoucherNos, iHeaderId, iCompId, iLoginId);
        }
        /// <summary>
        /// This method returns Minimum Installations
        /// </summary>
        /// <param name="iBodyId">Body Id</param>
        /// <param name="strSessionId">Session ID</param>
        public int CheckMinimumInstallments(int iBodyId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return objVchPops.CheckMinimumInstallments(iBodyId, iCompId);
        }
        /// <summary>
        /// This method checks for can change currency
        /// </summary>
        /// <param name="iId">Id</param>
        /// <param name="bCurrInHeader">Currency In Header Boolean</param>
        /// <param name="strSessionId">Session ID</param>
        public bool CanChangeCurrency(int iId, bool bCurrInHeader, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return objVchPops.CanChangeCurrency(iId, bCurrInHeader, iCompId);
        }
        /// <summary>
        /// Get Adjusted Vouchers
        /// </summary>
        /// <param name="iRefId">Reference Id</param>
        /// <param name="iBodyId">Body Id</param>
        /// <param name="strSessionId">Session ID</param>
        private Focus.Transactions.DataStructs.AdjustedVouchers[] GetAdjustedVouchers(long[] iRefId, int iBodyId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return objVchPops.GetAdjustedVouchers(iRefId, iBodyId, iCompId);
        }
        /// <summary>
        /// This method determines whether Transaction can be suspended or not
        /// </summary>
        /// <param name="strBodyIds">Body Ids as comma seperated string</param>
        /// <param name="strSessionId">Session ID</param>
        public bool CanbeSuspended(string strBodyIds, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return objVchPops.CanbeSuspended(strBodyIds, iCompId);
        }
        #endregion

        #region Credit Management

        /// <summary>
        /// This method loads Bill Adjustment for Credit Management
        /// </summary>
        /// <param name="iCustomerId">Customer Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Bill Adjustment</returns>
        public Focus.Transactions.DataStructs.BillAdjustment[] LoadBillAdjustmentForCreditManagement(int iCustomerId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId); 
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            // Both the company and the login from the session scope the returned adjustments.
            return objVchPops.LoadBillAdjustmentForCreditManagement(iCustomerId, iCompId, iLoginId);
        }
        #endregion
        #endregion 

        #region Transactions BL made public

        /// <summary>
        /// Load Invoices from Returns
        /// </summary>
        /// <param name="strInvoiceNo">InvoiceNo is returned and voucher referenced is to be loaded,backetted if more than one</param>
        /// <param name="bPur">bPur to get product and sales</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Transactions</returns>
        private Focus.Transactions.DataStructs.Transaction[] LoadInvoicesFromReturns(string strInvoiceNo, bool bPur,
            string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId); 
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            // The invoice number string may hold several numbers; the doc comment says they are
            // bracketed when there is more than one.
            return objVchPops.LoadInvoicesFromReturns(strInvoiceNo, bPur, iCompId, iLoginId);
        }
        /// <summary>
        /// Returns Account name as key value pair
        /// </summary>
        /// <param name="arrAccountIds">Account Id array</param>
        /// <param name="strSessionId">Session ID</param>
        private IdNamePair[] GetAccountNames(int[] arrAccountIds, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            return objVchPops.GetAccountNames(arrAccountIds, iCompId);
        }
        /// <summary>
        /// To get customer name
        /// </summary>
        /// <param name="iCustomerId">Customer Id</param>
        /// <param name="strSessionId">Session ID</param>
        public string GetCustomerName(int iCustomerId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            return objVchPops.GetCustomerName(iCustomerId, iCompId);
        }
        /// <summary>
        /// Gets Reference Balance Value
        /// </summary>
        /// <param name="iHeaderId">Header Id</param>
        /// <param name="strSessionId">Session ID</param>
        private decimal GetRefrenceBalanceAmount(int iHeaderId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            return objVchPops.GetRefrenceBalanceAmount(iHeaderId, iCompId);
        }
        /// <summary>
        /// This Method gets Other Warehouse
        /// </summary>
        /// <param name="strSessionId">Session ID</param>
        /// <param name="arrBodyIds">Body Ids</param>
        private int[] GetOtherWarehouse(int[] arrBodyIds, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.GetOtherWarehouse(arrBodyIds, iCompId);
        }

        private IdNamePair[] GetAdjustedBillsNos(int iHeaderId, bool bAmount, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.GetAdjustedBillsNos(iHeaderId, bAmount, iCompId);
        }
        /// <summary>
        /// Get Alternate Items
        /// </summary>
        /// <param name="iItem">Alternate Item passed as key value pair</param>
        /// <param name="iDate">Voucher Date</param>
        /// <param name="iInvTag">Inventory Tag Id</param>
        /// <param name="iLanguageId">Language Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Key Value Pair values of Alternate Items</returns>
        private IdNamePair[] GetAlternateItems(int iItem, int iDate, int iInvTag, int iLanguageId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.GetAlternateItems(iItem, iDate, iInvTag, iLanguageId, iLoginId, iCompId);
        }

        /// <summary>
        /// This method Gets the OnGoing Repost.
        /// </summary>
        /// <param name="strSessionId">Session ID</param>
        private string[] GetOngoingRepost( string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.GetOngoingRepost(iLoginId, iCompId);
        }
        /// <summary>
        /// To get Product Posting Date
        /// </summary>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Date</returns>
        private int GetUpdateCogsDate(string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // The login id is resolved but only the company is passed.
            return objTran.GetUpdateCogsDate(iCompId);
        }

        /// <summary>
        /// Gets if Reserved Stock is being used 
        /// </summary>
        /// <param name="iWH1">Warehouse Id</param>
        /// <param name="iBin1">Bin Id</param>
        /// <param name="arrSkid1">Skid Id array</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Validation Result if Reserved Stock is being used</returns>
        private bool CanReservedStockBeMoved(int iWH1, int iBin1, int[] arrSkid1, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.CanReservedStockBeMoved(iWH1, iBin1, arrSkid1, iCompId, iLoginId);
        }
        /// <summary>
        /// Get Pending Value for Link
        /// </summary>
        /// <param name="iRefId">Reference Id</param>
        /// <param name="strSessionId">Session ID</param>
        private decimal GetPendingLinkValue(long iRefId, long iTransId, int iLinkPath, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // The login id is resolved but not passed on.
            return objTran.GetPendingLinkValue(iRefId, iTransId, iLinkPath, iCompId);
        }
        /// <summary>
        /// Update Bin and Skid after moving
        /// </summary>
        /// <param name="iWH1">Source Warehouse</param>
        /// <param name="iBin1">Source Bin </param>
        /// <param name="arrSkid1">Source Skid (optional)</param>
        /// <param name="iWH2">Destination WareHouse</param>
        /// <param name="iBin2">Destination Bin</param>
        /// <param name="arrSkid2">Destination Skid (optional)</param>
        /// <param name="iProductId">Product Id</param>
        /// <param name="strSessionId">Session ID</param>
        private void UpdateBinSkidAfterMove(int iWH1, int iBin1, int[] arrSkid1, int iWH2, int iBin2, int[] arrSkid2, int iProductId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // Nothing is returned; the move is applied in the business layer for this company and
            // login.
            objTran.UpdateBinSkidAfterMove(iWH1, iBin1, arrSkid1, iWH2, iBin2, arrSkid2, iProductId, iCompId, iLoginId);
        }
        /// <summary>
        /// Get TaxRates
        /// </summary>
        /// <param name="strSessionId">Session ID</param>
        private TaxRates[] LoadTaxRates(string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.LoadTaxRates(iCompId);
        }
        /// <summary>
        /// Load Link Data
        /// </summary>
        /// <param name="iLinkId">Link Id</param>
        /// <param name="iBaseVoucherType">Base Voucher Type Id</param>
        /// <param name="iLinkVoucherType">Link Voucher Type Id</param>
        /// <param name="iLinkField">Link Filed</param>
        /// <param name="iDate">Date</param>
        /// <param name="arrIdNamePair">Id Name Pair</param>
        /// <param name="iHeaderIds">Header Id Array</param>
        /// <param name="bCalledFromGetVou">Called From Get Voucher</param>
        /// <param name="iTransactionId">Transaction Id</param>
        /// <param name="strSessionId">Session ID</param>
        private Focus.Transactions.DataStructs.Links[] LoadLinkData(int iLinkId, int iBaseVoucherType, int iLinkVoucherType, int iLinkField, int iDate,
         IdNamePair[] arrIdNamePair, int[] iHeaderIds, bool bCalledFromGetVou, long iTransactionId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            // The company id comes before the transaction id in this call, unlike the parameter
            // order of this wrapper.
            return objVchPops.LoadLinkData(iLinkId, iBaseVoucherType, iLinkVoucherType, iLinkField, iDate, arrIdNamePair, iHeaderIds, bCalledFromGetVou, iCompId, iTransactionId);
        }
        /// <summary>
        /// Get Exhausted Link Data
        /// </summary>
        /// <param name="iTransactionId">Transaction Id</param>
        /// <param name="iLinkId">Link Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Links</returns>
        private Focus.Transactions.DataStructs.Links GetExhaustedLinkData(long iTransactionId, int iLinkId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            return objVchPops.GetExhaustedLinkData(iTransactionId, iLinkId, iCompId);
        }

        /// <summary>
        /// Get All Link Data
        /// </summary>
        /// <param name="iLinkId">Link Id</param>
        /// <param name="strSessionId">Session ID</param>
        private Focus.Transactions.DataStructs.Links[] GetAllLinkData(int iLinkId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            return objVchPops.GetAllLinkData(iLinkId, iCompId);
        }
        /// <summary>
        /// Update Pending Link Status
        /// </summary>
        /// <param name="arrLinks">Links</param>
        /// <param name="iDate">Date</param>
        /// <param name="iTime">Time</param>
        /// <param name="strSessionId">Session ID</param>
        private string UpdatePendingLinkStatus(Focus.Transactions.DataStructs.Links[] arrLinks, int iDate, int iTime, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            // The login id is passed so the business layer knows who changed the link status,
            // along with the date and time.
            return objVchPops.UpdatePendingLinkStatus(arrLinks, iLoginId, iDate, iTime, iCompId);
        }
        /// <summary>
        /// Get Link Data
        /// </summary>
        /// <param name="iBaseVoucherType">Base Voucher Type</param>
        /// <param name="iLinkVoucherType">Link Voucher Type</param>
        /// <param name="sVoucherNo">Voucher No</param>
        /// <param name="iLinkField">Link Field</param>
        /// <param name="iDate">Date</param>
        /// <param name="strSessionId">Session ID</param>
        private Focus.Transactions.DataStructs.Links[] GetLinkData(int iBaseVoucherType, int iLinkVoucherType, string sVoucherNo, int iLinkField, int iDate, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            return objVchPops.GetLinkData(iBaseVoucherType, iLinkVoucherType, sVoucherNo, iLinkField, iDate, iCompId);
        }
        /// <summary>
        /// To load Detailed Link Data
        /// </summary>
        /// <param name="iBaseVoucherType">Base Voucher Type Id</param>
        /// <param name="iVoucherType">Voucher Type Id</param>
        /// <param name="iDate">Date</param>
        /// <param name="iLinkField">Link Field</param>
        /// <param name="arrHeaderIds">Header Ids</param>
        /// <param name="strSessionId">Session ID</param>
        private Focus.Transactions.DataStructs.DetailedPendingLink[] LoadDetailedLinkData(int iBaseVoucherType, int iVoucherType, int iDate, byte iLinkField, int[] arrHeaderIds, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            return objVchPops.LoadDetailedLinkData(iBaseVoucherType, iVoucherType, iDate, iLinkField, arrHeaderIds, iCompId);
        }

        /// <summary>
        /// This method Check for Duplicate Transaction while bill adjustment
        /// </summary>
        /// <param name="iProductId">Product Id</param>
        /// <param name="iInvTagId">Inventory Tag Id</param>
        /// <param name="strRma">Rma</param>
        /// <param name="iDate">Date</param>
        /// <param name="iBodyId">Body Id</param>
        /// <param name="iBatchId">Batch Id</param>
        /// <param name="strSessionId">Session ID</param>
        private bool CheckForValidRMA(int iProductId, int iInvTagId, string strRma, int iDate, int iBodyId, long iBatchId, string strSessionId)
        {
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return objVchPops.CheckForValidRMA(iProductId, iInvTagId, new[] { strRma }, iDate, iBodyId, iBatchId, null, GetCompanyId(strSessionId));
        }
        /// <summary>
        /// This method Check for Duplicate Transaction while batchmanagement
        /// </summary>
        /// <param name="iProductId">Product Id</param>
        /// <param name="iInvTagId">Inventory Tag Id</param>
        /// <param name="arrRma">Array of Rma</param>
        /// <param name="iDate">Date</param>
        /// <param name="iBodyId">Body Id</param>
        /// <param name="iBatchId">Batch Id</param>
        /// <param name="strSessionId">Session ID</param>
        private bool[] CheckForValidRMA(int iProductId, int iInvTagId, string[] arrRma, int iDate, int iBodyId, long iBatchId, string strSessionId)
        {
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            List<bool> arrRet = new List<bool>();

            // Each RMA number is checked on its own, so the result has one flag per input, in
            // input order. An empty array yields an empty result, and a null array throws.
            for (int i = 0; i < arrRma.Length; i++)
            {
                // The company id is resolved from the session once per element, not once for the
                // whole batch.
                arrRet.Add(objVchPops.CheckForValidRMA(iProductId, iInvTagId, new[] { arrRma[i] }, iDate, iBodyId, iBatchId, null, GetCompanyId(strSessionId)));
            }

            return arrRet.ToArray();
        }

        /// <summary>
        /// To Chk For valid batch nos to propagate before saving batch master
        /// </summary>
        /// <param name="iBodyId">Body Id</param>
        /// <param name="iProductId">Product Id</param>
        /// <param name="iInvTagId">Inventory Tag Id</param>
        /// <param name="iVoucherDate">Voucher Date</param>
        /// <param name="iBatchId">Batch Id</param>
        /// <param name="dBatchQuantity">Batch Quantity</param>
        /// <param name="sBatchNo">Batch No</param>
        /// <param name="strSessionId">Session ID</param>
        public bool CheckForValidBatch(int iBodyId, int iProductId, int iInvTagId, int iVoucherDate, long iBatchId, decimal dBatchQuantity, string sBatchNo, string strSessionId)
        {
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);

            // The company is resolved inline. The result is returned unchanged.
            bool bValidBtachNo = objVchPops.CheckForValidBatch(iBodyId, iProductId, iInvTagId, iVoucherDate, iBatchId, dBatchQuantity, sBatchNo, GetCompanyId(strSessionId));

            return bValidBtachNo;
        }

        /// <summary>
        /// Get Batch Details
        /// </summary>
        /// <param name="iProductId">Product Id</param>       
        /// <param name="iInvTagId">Tag Id</param>
        /// <param name="iVoucherDate">VouDate</param>
        /// <param name="sBatchNo">BatchNo</param>
        /// <param name="strSessionId">Session ID</param>
        /// <param name="iVoucherType">Current Voucher Type Id</param>
        /// <returns>List of Object arrays which get typed cast while use</returns>
        public List<object[]> GetBatchDetails(int iProductId, int iInvTagId, int iVoucherDate, string sBatchNo, int iBin, string strSessionId, int iVoucherType = 0, string sVoucherNo = "")
        {
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            // A bin of zero or less is sent as null rather than as a one-element array, so the
            // business layer receives no bin filter in that case. Only a positive bin narrows the
            // lookup to that single bin.
            return objVchPops.GetBatchDetails(iProductId, iInvTagId, iVoucherDate, sBatchNo, iBin > 0 ? new int[] { iBin } : null,GetCompanyId(strSessionId), iVoucherType, sVoucherNo);
        }
        /// <summary>
        /// Gets Profit based upon product,inventory ,fxatag date
        /// </summary>
        /// <param name="iProduct">Product Id</param>
        /// <param name="iInvTag">Tag Id</param>
        /// <param name="iFATag">FA Tag</param>
        /// <param name="iDate">Date</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Decimal Profit Value</returns>
        private decimal GetProfit(int iProduct, int iInvTag, int iFATag, int iDate, string strSessionId)
        {  
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objClss = ClassFactory.Instance.CreateTransactionObject();
            objClss.m_objCalType = GetCalType(strSessionId);

            return objClss.GetProfit(iProduct, iInvTag, iFATag, iDate, iCompId, iLoginId);
        }
        /// <summary>
        /// Gets Profit based upon product,inventory ,fxatag date
        /// </summary>
        /// <param name="arrProduct">Product Id Array</param>
        /// <param name="iInvTag">Tag Id</param>
        /// <param name="iFATag">FA Tag</param>
        /// <param name="iDate">Date</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Decimal Profit Value Array</returns>
        private decimal[] GetProfits(int[] arrProduct, int iInvTag, int iFATag, int iDate, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            // The result array is sized to the input, so arrRet[i] is always the profit for
            // arrProduct[i]. A null product array throws before any lookup happens.
            decimal[] arrRet = new decimal[arrProduct.Length];
            Focus.Transactions.BL.Transactions objClss = ClassFactory.Instance.CreateTransactionObject();
            objClss.m_objCalType = GetCalType(strSessionId);

            for (int i = 0; i < arrProduct.Length; i++)
            {
                // One business object and one company/login pair are reused for every product.
                // Only the product id changes between calls.
                arrRet[i] = objClss.GetProfit(arrProduct[i], iInvTag, iFATag, iDate, iCompId, iLoginId);
            }

            return arrRet;
        }
        /// <summary>
        /// Export Transactions
        /// </summary>
        /// <param name="arrFilterCondition">Advance Filter Condition</param>
        /// <param name="iStartDate">Start Date</param>
        /// <param name="iStartTime">Start Time</param>
        /// <param name="iEndDate">End Date</param>
        /// <param name="iEndTime">End Time</param>
        /// <param name="iSourceLocId">Source Location Id</param>
        /// <param name="iDestinationLocId">Destination Location Id</param>
        /// <param name="strErrorMsg">Error Message String</param>
        /// <param name="arrSyncStatus">Sync Status</param>
        /// <param name="strSessionId">Session ID</param>
        /// <param name="sLocationCode">Location Code</param>
        /// <param name="iLastSentDate">Last Sent Date</param>
        /// <returns>Sync Status</returns>
        private Focus.Common.DataStructs.SyncStatus[] ExportTrans(AdvanceFilterQuery[] arrFilterCondition, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId, ref string strErrorMsg, SyncStatus[] arrSyncStatus, string strSessionId, string sLocationCode, string strExportPath, long iLastSentDate)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType= GetCalType(strSessionId);
            // strErrorMsg is passed by reference, so export errors come back to the caller in it
            // alongside the returned sync statuses.
            return objTran.ExportTransactions(arrFilterCondition, iStartDate, iStartTime, iEndDate, iEndTime, iSourceLocId, iDestinationLocId, ref strErrorMsg, arrSyncStatus, iCompId, iLoginId , sLocationCode, strExportPath , iLastSentDate);
        }
        /// <summary>
        /// Export the Transactions
        /// </summary>
        /// <param name="arrFilterCondition">Advance Filter Condition</param>
        /// <param name="iStartDate">Start Date</param>
        /// <param name="iStartTime">Start Time</param>
        /// <param name="iEndDate">End Date</param>
        /// <param name="iEndTime">End Time</param>
        /// <param name="iSourceLocId">Source Location Id</param>
        /// <param name="iDestinationLocId">Destination Location Id</param>
        /// <param name="strErrorMsg">Error Message String</param>
        /// <param name="arrSyncStatus">Sync Status</param>
        /// <param name="iCompanyId">company Id</param>
        /// <param name="iLoginId">Login Id</param>
        /// <param name="sLocationCode">Location Code</param>
        /// <param name="iLastSentDate">Last Sent Date</param>
        /// <returns>Sync Status</returns>
        private SyncStatus[] ExportTransactions(AdvanceFilterQuery[] arrFilterCondition, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId, ref string strErrorMsg, SyncStatus[] arrSyncStatus, int iCompanyId, int iLoginId, string sLocationCode, string strExportPath, long iLastSentDate)
        {
            // This overload takes the company and login directly instead of from a session. It
            // also never sets the calendar type on the business object, unlike ExportTrans.
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();

            return objTran.ExportTransactions(arrFilterCondition, iStartDate, iStartTime, iEndDate, iEndTime, iSourceLocId, iDestinationLocId, ref strErrorMsg, arrSyncStatus, iCompanyId, iLoginId, sLocationCode, strExportPath, iLastSentDate);
        }
        /// <summary>
        /// The loads the product data
        /// </summary>
        /// <param name="objInput">Reorder data input object</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Item ReOrder Data</returns>
        private ItemReOrderData LoadProductData(ReOrderDataInput objInput, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // The login id is resolved but only the company is passed.
            return objTran.LoadProductData(objInput, iCompId);
        }

        #region ExportTransVoucherData
        /// <summary>
        /// exports transaction voucher data
        /// </summary>
        /// <param name="arrHeaderIDs">Header Ids</param>
        /// <param name="strSessionId">Session ID</param>
        private string ExportTransVoucherData(int[] arrHeaderIDs, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objBLTransactions = ClassFactory.Instance.CreateTransactionObject();
            objBLTransactions.m_objCalType = GetCalType(strSessionId);

            // Only header ids and the company reach the business layer. No login is passed.
            return objBLTransactions.ExportTransVoucherData(arrHeaderIDs, iCompanyId);
        }
        #endregion


        /// <summary>
        /// Import Transactions
        /// </summary>
        /// <param name="strXmlValue">XML String</param>
        /// <param name="arrVoucherTypeColl">Voucher Type Collection</param>
        /// <param name="ImportType">Import Type</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="iLoginId">Login Id</param>
        /// <param name="iDestinationLocId">Destination Location Id</param>
        /// <param name="iSourceLocId">Source Location Id</param>
        /// <param name="sLocationCode">Location Code</param>
        /// <param name="arrMasterIdColl">Master Id Collection</param>
        /// <param name="iLogId">Log Id</param>
        /// <param name="bSyncServer">Boolean Sync Server</param>
        /// <returns>Import Status</returns>
        private Focus.Transactions.DataStructs.VoucherImportStatus ImportTrans(string strXmlValue, MasterIDs[] arrVoucherTypeColl,
                                                      ref MasterIdCollection[] arrMasterIdColl,
                                                      VoucherImportType ImportType, int iCompanyId, int iLoginId, int iSourceLocId,
                                                      int iDestinationLocId, string sLocationCode,int iLogId, bool bSyncServer, string strImportPath)
        {
            // This overload takes the company and login directly and sets no calendar type. The
            // session-based ImportTransactions below sets it before importing.
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();

            // arrMasterIdColl is passed by reference, so any replacement made during import
            // reaches the caller.
            return objTran.ImportTransactions(strXmlValue, arrVoucherTypeColl, ref arrMasterIdColl,ImportType, iCompanyId, iLoginId, iSourceLocId, iDestinationLocId, sLocationCode, iLogId, bSyncServer, strImportPath);
        }
        /// <summary>
        /// Import Transactions
        /// </summary>
        /// <param name="strXmlValue">XML String</param>
        /// <param name="arrVoucherTypeColl">Voucher Type Collection</param>
        /// <param name="ImportType">Import Type</param>
        /// <param name="strSessionId">Session ID</param>
        /// <param name="iDestinationLocId">Destination Location Id</param>
        /// <param name="iSourceLocId">Source Location Id</param>
        /// <param name="sLocationCode">Location Code</param>
        /// <param name="arrMasterIdColl">Master Id Collection</param>
        /// <param name="iLogId">Log Id</param>
        /// <param name="bSyncServer">Boolean Sync Server</param>
        /// <returns>Import Status</returns>
        private Focus.Transactions.DataStructs.VoucherImportStatus ImportTransactions(string strXmlValue, MasterIDs[] arrVoucherTypeColl,
                                                        ref MasterIdCollection[] arrMasterIdColl, VoucherImportType ImportType, string strSessionId, int iSourceLocId,
                                                        int iDestinationLocId, string sLocationCode, int iLogId, bool bSyncServer, string strImportPath)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // Same import as ImportTrans, but here the company, login and calendar type are taken
            // from the session first.
            return objTran.ImportTransactions(strXmlValue, arrVoucherTypeColl, ref arrMasterIdColl, ImportType, iCompanyId, iLoginId, iSourceLocId, iDestinationLocId, sLocationCode, iLogId, bSyncServer, strImportPath);
        }
        /// <summary>
        /// Get Voucher Body Data
        /// </summary>
        /// <param name="arrTransId">Transaction Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <param name="iVoucherType">Voucher Type Id</param>
        /// <returns>Transaction Body Data</returns>
        private Focus.Transactions.DataStructs.TransBody[] GetBodyData(long[] arrTransId,int iVoucherType,  string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.GetBodyData(arrTransId, iVoucherType, iCompanyId);
        }
        /// <summary>
        /// This method Get Voucher Body Data by Batch Id
        /// </summary>
        /// <param name="arrBatchId">Batch Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Transaction Body Data</returns>
        private Focus.Transactions.DataStructs.TransBody[] GetBodyDataByBatchId(long[] arrBatchId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.GetBodyDataByBatchId(arrBatchId, iCompanyId);
        }
        /// <summary>
        /// Gets the Transactions based upon filter data and date
        /// </summary>
        /// <param name="obj">Transaction Filter Data</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Transaction Array</returns>
        private Focus.Transactions.DataStructs.TransBody[] GetTransBodyData(Focus.Transactions.DataStructs.TranFilterData obj, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            return objTran.GetTransBodyData(obj, iCompanyId);
        }

        private decimal GetStock(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly,
            int iWarehouse, int iDep, ref decimal dALtQty, long iTransactionId, decimal dPrevUsedQty, long iBatchId, bool bRoundOff, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // All three ref values are filled in by the business layer and seen by the caller. The
            // rounding is chosen by the caller through bRoundOff.
            return objTran.GetStockServ(iProduct, iDate, ref dQty, ref dVal, bRateOnly, iWarehouse, iDep, ref dALtQty, iTransactionId, dPrevUsedQty, iBatchId, iCompanyId, iLoginId, bRoundOff);
        }

        private decimal GetStockQty(int iProduct, int iDate, int iWarehouse, long iTransactionId, long iBatchId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // The second argument is passed as a fixed 0, so this lookup never filters on that
            // field.
            return objTran.GetStockQty(iProduct, 0, iDate, iWarehouse, iTransactionId, iBatchId, iCompanyId, iLoginId);
        }

        /// <summary>
        /// Gets the Budget Value.
        /// </summary>
        /// <param name="iDate">Date</param>
        /// <param name="iProduct">Product Id</param>
        /// <param name="iAccount">Account Id</param>
        /// <param name="iTagId">Tag Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Budget Amount</returns>
        private decimal GetBudgetValue(int iDate, int iProduct, int iAccount, int iTagId, int iTag1Id, int iTag2Id, int iDatasetType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // The three tag ids and the dataset type are passed straight through. The company is
            // the only value taken from the session.
            return objTran.GetBudgetValue(iDate, iProduct, iAccount, iTagId, iTag1Id, iTag2Id, iDatasetType, iCompanyId);
        }
        /// <summary>
        /// Get Stock Balance
        /// </summary>
        /// <param name="iProduct">Product Id</param>
        /// <param name="iDate">Date</param>
        /// <param name="dQty">Quantity</param>
        /// <param name="dVal">Decimal Value</param>
        /// <param name="bRateOnly">Rate is Get only or Not</param>
        /// <param name="iWarehouse">Warehouse Id</param>
        /// <param name="iDep">Department Id</param>
        /// <param name="dALtQty">Decimal Alternate Qty</param>
        /// <param name="iTransactionId">Transaction Id</param>
        /// <param name="dPrevUsedQty">Decimal Previous Used Quantity</param>
        /// <param name="iBatchId">Batch Id</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Stock Balance</returns>
        private decimal GetClearStock(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly,
            int iWarehouse, int iDep, ref decimal dALtQty, long iTransactionId, decimal dPrevUsedQty, long iBatchId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);

            // Passing true for the round-off flag means the stock figures here are always fetched
            // rounded, unlike GetStock, which lets the caller choose. dQty, dVal and dALtQty are
            // filled in by reference before the reserved quantity is taken off.
            objTran.GetStockServ(iProduct, iDate, ref dQty, ref dVal, bRateOnly, iWarehouse, iDep, ref dALtQty, iTransactionId, dPrevUsedQty, iBatchId, iCompanyId, iLoginId, true);
            // The clear stock is the on-hand quantity less what is reserved for the same product,
            // date and warehouse. For example, 100 on hand with 30 reserved gives 70. The last
            // argument is passed as 0. The result can go negative when more is reserved than is on
            // hand, because nothing here clamps it.
            dQty = dQty - objTran.GetReservedQty(iProduct, iDate, iWarehouse, iCompanyId, iLoginId,0);
            // The caller gets the reduced quantity both through the ref dQty and as the return
            // value. dVal and dALtQty are not reduced for the reservation.
            return dQty;
        }
        #endregion
    }
}
