/*
 * Assembles a credit and delinquency profile for one account by running SQL against per-year
 * tables whose names end in "_" plus the year id. The company constructor reads the
 * implemented-modules flags once. It then chooses between sub-ledger and account master tables,
 * and the string fields and GetTag50 carry that choice into every later query.
 * GetDelinquencyManagementDtls is the main entry: it logs the screen access and fills a
 * DelinquencyManagement with header data, the last payment, pending orders, recent invoices,
 * computed variables, comments and credit limits. Pending orders come from GetPendingOrders, which
 * runs the scripts built by GetPendingOrderScript. GetLastInvoiceBodyDetails returns the item
 * lines behind one listed invoice or pending order.
 */
namespace Focus.CreditManagement.BL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Focus.Masters.DataStructs;
    using Focus.Common.DataStructs;
    using Focus.CreditManagement.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System.Data.Common;
    using Focus.DatabaseFactory;
    using Focus.Masters.BL;
    using Focus.TranSettings.DataStructs;
    using Focus.TranSettings.BL;
    using Focus.Transactions.DataStructs;
    using Focus.Transactions.BL;
    using Focus.CoreTransaction.DataStructs;
    using Focus.Common.BL;
    using Focus.Synchronization.DataStructs;
    using System.Linq;  

    public partial class ManageCredit : IManageCredit
    {
        #region Vars

        /// <summary>
        /// CalendarType
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Database for the company, set by the company constructor. The two public detail methods
        /// create it lazily when it is still null, but GetPendingOrders and GetPendingOrderScript
        /// use it without a check, so it must already be set before they run.
        /// </summary>
        Database objDB;
        /// <summary>
        /// True when the modules bit tested in the constructor is set. It switches table names,
        /// adds the tags join, and makes GetTag50 match accounts on iTag50.
        /// </summary>
        private bool m_bSubLedger;

        /// <summary>
        /// Master table read for iAccountType: mCore_SubLedger in sub-ledger mode, mCore_Account
        /// otherwise.
        /// </summary>
        string strSubLedgerAccount = string.Empty;
        /// <summary>
        /// View prefix that gets "_" plus the year id appended, e.g. year 3 gives vmCore_Account_3
        /// in account mode.
        /// </summary>
        string strSubLedgerViewAccount = string.Empty;
        /// <summary>
        /// Table holding per-FA-tag credit limits, queried only when a positive Fatag is passed.
        /// </summary>
        string strSubLedgerCreditLimitDetails = string.Empty;
        /// <summary>
        /// Join text spliced into queries on tCore_Data_{year}. It stays empty in account mode, so
        /// those queries then run without the tags table.
        /// </summary>
        string strSubledgertagJoin = string.Empty;
        string strSublegerTag50 = string.Empty;

        #endregion Vars

        #region Cosntructor

        /// <summary>
        /// Opens the company database and fixes, for this instance's lifetime, which set of tables
        /// all queries use.
        /// </summary>
        public ManageCredit(int iCompanyId)
        {
            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            // The year id selects both the flags row and the year-suffixed tag table named in the
            // join.
            int yearId = FConvert.GetYearId(iCompanyId);
            // If no flags row exists, ExecuteScalar yields null and Convert.ToInt32 turns it into
            // 0, which selects the account tables.
            int iModuleImplemented = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}", yearId)));
            // Bit test: flags 0x00080001 give true, while 0x00000001 gives false.
            this.m_bSubLedger = (iModuleImplemented & 0x00080000) > 0;
            if (m_bSubLedger)
            {
                strSubLedgerAccount = "mCore_SubLedger";
                strSubLedgerViewAccount = "vmCore_SubLedger";
                strSubLedgerCreditLimitDetails = "muCore_SubLedger_CreditLimit_Details";
                // With yearId 3 this yields "inner join tCore_Data_Tags_3 on
                // tCore_Data_Tags_3.iBodyId = tCore_Data_3.iBodyId". The literal tCore_Data_3 name
                // lets any query on that data table take the join.
                strSubledgertagJoin = string.Format("inner join tCore_Data_Tags_{0} on tCore_Data_Tags_{1}.iBodyId  = tCore_Data_{2}.iBodyId", yearId, yearId, yearId);
            }
            else
            {
                // Account mode leaves strSubledgertagJoin empty, so no tag table enters the
                // queries.
                strSubLedgerAccount = "mCore_Account";
                strSubLedgerViewAccount = "vmCore_Account";
                strSubLedgerCreditLimitDetails = "muCore_Account_CreditLimit_Details";               
            }
        }

        /// <summary>
        /// Leaves objDB null, m_bSubLedger false and every table-name field empty. Only the company
        /// constructor fills them.
        /// </summary>
        public ManageCredit()
        {
        }

        /// <summary>
        /// Returns the column compared with the account id in data-table filters. In sub-ledger
        /// mode the result is always "iTag50", taken from the tags join; otherwise the input is
        /// returned unchanged. For example, GetTag50("iCode") gives "iCode" for accounts and
        /// "iTag50" for sub-ledgers.
        /// </summary>
        private string GetTag50(string Input)
        {
            string strTag50 = Input;
            if (m_bSubLedger)
            {
                strTag50 = "iTag50";
            }
            else
            {
                strTag50 = Input;
            }
            return strTag50;
        }

        #endregion
        #region Public methods
        /// <summary>
        /// Get the required details of the Credit management in a Delinquency Management Account form
        /// </summary>
        /// <param name="iMasterId"></param>
        /// <param name="ActionSrc"></param>
        /// <param name="iTreeId"></param>
        /// <param name="Fatag"></param>
        /// <param name="Date"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="strError"></param>
        /// <returns>DelinquencyManagement</returns> 
       
        public DelinquencyManagement GetDelinquencyManagementDtls(int iMasterId,int LogId, ActionSource ActionSrc, int iTreeId, int Fatag, int Date, int iCompanyId, ref string strError)
        {
            // Stays null unless the view query below finds the account row.
            DelinquencyManagement objDelinq = null;       
            int YearId = FConvert.GetYearId(iCompanyId);
            // Both voucher types stay 0 unless the account type is 5 or 6.
            int VocherTypePayment=0; 
            int VocherTypeInvoice=0;
            // Passed to GetQuestResult: 0 for type 5 and any unmatched type, 1 for type 6, 2 for
            // type 7.
            int iFlag = 0;

            // An Add entry is written before any query runs. The id returned is reused at the end
            // to write the Edit entry for the same record, so both entries are written even when
            // the work fails and is caught.
            SecurityLog objSecurityLog = new SecurityLog();
            objSecurityLog.ModuleId = MenuTypes.Transactions;
            objSecurityLog.ScreenId = (int)Focus.Common.DataStructs.LogScreensMenuWise.CreditManagement;
            objSecurityLog.RecordId = iMasterId;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.Add;
            objSecurityLog.ActionId = LogActions.CreditProfileScreenAccess;

            Utilities objutilities = new Utilities();
            int iId = objutilities.UpdateLog(objSecurityLog, iCompanyId, 0, m_objCalType);
            try
            {
                // Covers instances built with the parameterless constructor; table-name fields are
                // not filled here.
                if (objDB == null)
                    objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                #region Customer Overview
                string strQuery;

                // The isnull defaults keep the numeric and text columns from arriving as database
                // nulls. With year 3 in account mode the source is vmCore_Account_3, filtered on
                // both master id and tree id.
                strQuery = string.Format(@"Select iMasterId,sName,isnull(fCreditLimit,0) fCreditLimit,isnull(iCreditDays,0) iCreditDays,
                                                iStatus,isnull(iPaymentTerms,0)iPaymentTerms,isnull(iPaymentTermsName,'')iPaymentTermsName,isnull(iReminderTerms,0) iReminderTerms,isnull(iReminderTermsName,'') iReminderTermsName,
                                                isnull(iFinanceChargeTerms,0) iFinanceChargeTerms,isnull(iFinanceChargeTermsName,'') iFinanceChargeTermsName,isnull(sDeliveryAddress,'') sDeliveryAddress,
                                                iAccountTypeId from {3}_{2}   where iMasterId={0} and iTreeId={1}", iMasterId, iTreeId, YearId, strSubLedgerViewAccount);

                using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    // objDelinq is created only when the view returns a row; every later field
                    // assignment writes into it.
                    if (dr.Read())
                    {
                        objDelinq = new DelinquencyManagement();
                        objDelinq.AccountName = dr["sName"] == null ? "" : dr["sName"].ToString();
                        objDelinq.Address = dr["sDeliveryAddress"] == null ? "" : dr["sDeliveryAddress"].ToString();
                        objDelinq.Status = Convert.ToByte(dr["iStatus"]);
                        objDelinq.PaymentTerms = dr["iPaymentTerms"] == null ? 0 : Convert.ToInt32(dr["iPaymentTerms"]);
                        objDelinq.ReminderTerms = dr["iReminderTerms"] == null ? 0 : Convert.ToInt32(dr["iReminderTerms"]);
                        objDelinq.FinanceTerms = dr["iFinanceChargeTerms"] == null ? 0 : Convert.ToInt32(dr["iFinanceChargeTerms"]);
                        objDelinq.CreditLimit = dr["fCreditLimit"] == null ? decimal.Zero : Convert.ToDecimal(dr["fCreditLimit"]);
                        objDelinq.PaymentTermsName = dr["iPaymentTermsName"] == null ? "" : dr["iPaymentTermsName"].ToString();
                        objDelinq.ReminderTermsName = dr["iReminderTermsName"] == null ? "" : dr["iReminderTermsName"].ToString();
                        objDelinq.FinanceTermsName = dr["iFinanceChargeTermsName"] == null ? "" : dr["iFinanceChargeTermsName"].ToString();
                        objDelinq.CreditDays = dr["iCreditDays"] == null ? 0 : Convert.ToInt32(dr["iCreditDays"]);

                    }
                }
                // The raw account type comes from the master table rather than the view and
                // decides which voucher types the later queries use. No row converts to 0.
                string query = string.Format("select iAccountType  From {1} where iMasterId = {0}",iMasterId, strSubLedgerAccount);
                int iAccounttype  = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, query));

                String AccountType = string.Empty;
                // Type 5 pairs receipts with sales invoices, and type 6 pairs payments with
                // purchase invoices. AccountType later chooses the pending-order voucher type.
                if (iAccounttype == 5)
                {
                    VocherTypePayment = (int)VTTYPE.Receipts;
                    VocherTypeInvoice = (int)VTTYPE.SalesInvoice; 
                    AccountType="Sales";
                    iFlag = 0;
                }
                else if (iAccounttype == 6)
                {
                    VocherTypePayment = (int)VTTYPE.Payments;
                    VocherTypeInvoice = (int)VTTYPE.PurchaseInvoice;
                    AccountType="Purchase";
                    iFlag = 1;
                }

                // Type 7 looks at both receipts and payments and keeps the signed amount. Other
                // types use only the payment type chosen above and return the absolute amount.
                if (iAccounttype == 7)
                {
                    iFlag = 2;
                    // Grouping by amount and taking MAX(iDate) gives each distinct amount its
                    // latest date; Top 1 ordered by date then picks the newest. For example, 100
                    // on day 10, 250 on day 20 and 100 on day 30 group into (100, 30) and (250,
                    // 20), so the result is 100 on day 30.
                    strQuery = string.Format(@" Select   Top 1 MAX(iDate) iDate, tCore_Data_{0}.mAmount1 
                                            From     tCore_Header_{0} Inner Join 
                                                     tCore_Data_{0} on tCore_Header_{0}.iHeaderId  = tCore_Data_{0}.iHeaderId
                                            {4}
                                            Where    tCore_Header_{0}.iVoucherType & 0xff00 in ({1},{2})  and {5}  = {3}
                                            Group By tCore_Data_{0}.mAmount1 
                                            Order By iDate desc ", YearId, (int)VTTYPE.Receipts, (int)VTTYPE.Payments, iMasterId, strSubledgertagJoin, GetTag50("iCode"));

                }
                else
                {
                    // For an unmatched account type VocherTypePayment is 0, so only voucher types
                    // with a zero high byte can match.
                    strQuery = string.Format(@" Select   Top 1 MAX(iDate) iDate, abs(tCore_Data_{1}.mAmount1) mAmount1
                                            From     tCore_Header_{1} Inner Join 
                                                     tCore_Data_{1} on tCore_Header_{1}.iHeaderId  = tCore_Data_{1}.iHeaderId
                                                    {3}
                                            Where    tCore_Header_{1}.iVoucherType & 0xff00 = {0}  and {4}  = {2}
                                            Group By tCore_Data_{1}.mAmount1 
                                            Order By iDate desc ", VocherTypePayment, YearId, iMasterId, strSubledgertagJoin, GetTag50("iCode")); 
                }
                // With no payment row, LastPaymentAmount and Date keep their defaults.
                using (IDataReader dr1 = objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    if (dr1.Read())
                    {
                        objDelinq.LastPaymentAmount = Convert.ToDecimal(dr1["mAmount1"]);
                        objDelinq.Date = Convert.ToInt32(dr1["iDate"]);

                    }
                }

                ///Pending Orders
                List<PendingOrders> lstPendingOrders = new List<PendingOrders>();

                // Type 7 asks for sales and purchase orders together; the vouchertype argument is
                // ignored in that mode. Merging the two lists needs a re-sort, so the newest five
                // by OrderDate are kept.
                if (iAccounttype == 7)
                {
                    lstPendingOrders = GetPendingOrders(VTTYPE.SalesOrder, true, YearId, iMasterId, iCompanyId);
                    // An empty or null result leaves PendingOrders unassigned for type 7.
                    if (lstPendingOrders?.Count > 0)
                    {
                        objDelinq.PendingOrders = lstPendingOrders.OrderByDescending(O => O.OrderDate).Take(5).ToArray();

                    }
                }
                else
                {
                    // For types other than 5 and 6, AccountType is empty, so neither branch runs
                    // and an empty array is stored.
                    if (AccountType.ToLower().Trim()=="sales")
                    {
                        lstPendingOrders = GetPendingOrders(VTTYPE.SalesOrder, false, YearId, iMasterId, iCompanyId);
                    }
                    else if (AccountType.ToLower().Trim() == "purchase")
                    {
                        lstPendingOrders = GetPendingOrders(VTTYPE.PurchaseOrder, false, YearId, iMasterId, iCompanyId);
                    }

                    objDelinq.PendingOrders = lstPendingOrders.ToArray(); ;
                }

                // In sub-ledger mode iTag50 is added to the derived table b. The outer WHERE can
                // then filter on it, since the tags table is joined only inside b.
                string strLastInvc1 = string.Empty;
                if (iAccounttype == 7)
                {
                    strLastInvc1 = m_bSubLedger ? string.Format(@",tCore_Data_Tags_{0}.iTag50", YearId) : "";
                    // Lists the five newest non-suspended invoices, with one row per header:
                    // quantities and line gross are summed across item lines, and NetAmount is the
                    // absolute header net. Type 7 accepts both sales and purchase invoice types.
                    strQuery = string.Format(@"Select Top 5  (e.sAbbr + '-' +a.sVoucherNo) InvoiceNumber,a.iDate ShippmentDate,sum(abs(c.fQuantity)) Quantity,
                                                    --d.sName  Item,abs(c.fQuantity) Quantity,c.mRate Rate,
                                                    sum(c.mGross) Amount,abs(a.fNet) NetAmount,b.iDueDate,a.iHeaderId   from tCore_Header_{0} a Inner join 
	                                                (select tCore_Data_{0}.* {6}  from tCore_Data_{0} {4} )  b on a.iHeaderId = b.iHeaderId Inner Join 
		                                            tCore_Indta_{0} c on b.iBodyId = c.iBodyId Inner Join 
		                                            vmCore_Product d on c.iProduct = d.iMasterId Inner Join 
		                                            cCore_Vouchers_{0} e  on e.iVoucherType =a.iVoucherType  
                                                    Where   {5} = {1} and (a.iVoucherType & 0xff00) in ({2},{3})  and a.bSuspended=0
                                                    group by  a.iHeaderId,e.sAbbr+'-'+a.sVoucherNo,a.iDate,b.iDueDate,a.fNet    
                                                    Order By a.iDate Desc", YearId, iMasterId, (int)VTTYPE.SalesInvoice, (int)VTTYPE.PurchaseInvoice, strSubledgertagJoin, GetTag50("iBookNo"), strLastInvc1);
                }
                else
                {
                    strLastInvc1 = m_bSubLedger ? string.Format(@",tCore_Data_Tags_{0}.iTag50", YearId) : "";
                    // Same shape as above, restricted to the single invoice type chosen from the
                    // account type (0 when the type is neither 5 nor 6).
                    strQuery = string.Format(@"Select Top 5  (e.sAbbr + '-' +a.sVoucherNo) InvoiceNumber,a.iDate ShippmentDate,sum(abs(c.fQuantity)) Quantity,
                                                    --d.sName  Item,abs(c.fQuantity) Quantity, c.mRate Rate,
                                                    sum(c.mGross) Amount,abs(a.fNet) NetAmount,b.iDueDate,a.iHeaderId   from tCore_Header_{0} a Inner join 
	                                                (select tCore_Data_{0}.* {5}  from tCore_Data_{0} {3} )  b on a.iHeaderId = b.iHeaderId Inner Join 
		                                            tCore_Indta_{0} c on b.iBodyId = c.iBodyId Inner Join 
		                                            vmCore_Product d on c.iProduct = d.iMasterId Inner Join 
		                                            cCore_Vouchers_{0} e  on e.iVoucherType =a.iVoucherType  
                                                    Where   {4} = {1} and (a.iVoucherType & 0xff00) = {2} and a.bSuspended=0
                                                    group by  a.iHeaderId,e.sAbbr+'-'+a.sVoucherNo,a.iDate,b.iDueDate ,a.fNet                                                    
                                                    Order By a.iDate Desc", YearId, iMasterId, VocherTypeInvoice, strSubledgertagJoin, GetTag50("iBookNo"), strLastInvc1);
                }

                List<LastInvoices> lstLastInvoices = new List<LastInvoices>();
                LastInvoices objLastInvoices = null;
          
                  
                using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    // Item and Rate are left blank because each row aggregates several item lines.
                    // Per-item values come from GetLastInvoiceBodyDetails.
                    while (dr.Read())
                    {
                        objLastInvoices = new LastInvoices();
                        // HeaderId is what a caller passes back to GetLastInvoiceBodyDetails with
                        // IsPendingOrder false.
                        objLastInvoices.HeaderId = Convert.ToInt32(dr["iHeaderId"].ToString());
                        objLastInvoices.InvoiceNumber = dr["InvoiceNumber"].ToString();
                        objLastInvoices.ShipmentDate = Convert.ToInt32(dr["ShippmentDate"]);
                        objLastInvoices.Item = string.Empty;
                        objLastInvoices.Quantity = Convert.ToDecimal(dr["Quantity"]);
                        objLastInvoices.Rate = decimal.Zero;
                        objLastInvoices.Gross = Convert.ToDecimal(dr["Amount"]);
                        objLastInvoices.Amount = Convert.ToDecimal(dr["NetAmount"]);
                        objLastInvoices.DueDate = Convert.ToInt32(dr["iDueDate"]);
                        lstLastInvoices.Add(objLastInvoices);
                    }
                }
                
                objDelinq.LastInvoices = lstLastInvoices.ToArray();

                // Statistics are read as computed variables for this master. Each call may write
                // to strError, so a later call's message can replace an earlier one.
                MasterCustomization objManageMasterCustomization = new MasterCustomization(iCompanyId);
                objDelinq.NoOfTimeCustomerDefault = Convert.ToInt32(objManageMasterCustomization.GetVariableValue(VariableName.NoOfTimeCustomerDefault, iMasterId, 0, ref strError,iCompanyId, false));
                objDelinq.AverageTimeTakenToClearBill = Convert.ToInt32(objManageMasterCustomization.GetVariableValue(VariableName.AverageTimeTakenToClearBill, iMasterId, 0, ref strError,iCompanyId, false));
                objDelinq.AverageDeviationFromDueDate = Convert.ToInt32(objManageMasterCustomization.GetVariableValue(VariableName.AverageDeviationFromDueDate, iMasterId, 0, ref strError,iCompanyId, false));
                objDelinq.TurnOver = objManageMasterCustomization.GetVariableValue(VariableName.SalesTurnOverAmtInMonth, iMasterId, 0, ref strError,iCompanyId, false);
                objDelinq.PreviousYearTurnOver = objManageMasterCustomization.GetVariableValue(VariableName.SalesTurnOverAmtInMonth, iMasterId, 0, ref strError,iCompanyId, this.m_bSubLedger);
                objDelinq.NoOfTimesChequeBounced = Convert.ToInt32(objManageMasterCustomization.GetVariableValue(VariableName.NoOfTimeChequeBounced, iMasterId, 0, ref strError, iCompanyId,this.m_bSubLedger));

                strQuery = string.Format(@"select dbo.fCore_GetCreditUserbyCustomer_{0}({1})", YearId, iMasterId);
                objDB.ExecuteScalar(CommandType.Text, strQuery);
                Transactions objTransaction = new Transactions();
                // Remaining credit for the given date and FA tag; used below to derive CreditUsed.
                decimal dCreditBalance = objTransaction.GetCreditLimitRemaining(iMasterId, Date,Fatag, iCompanyId);

                List<CommentsStruct> lstComments = new List<CommentsStruct>();
                // Comments are joined to mSec_Users for the login name. isnull turns a missing
                // header into 0 for comments not tied to a pending order.
                strQuery = string.Format(@"    
                                    select iCommentId ,iDate ,
                                    mCore_MangeCreditComments.iUserId ,mSec_Users.sLoginName as sUserName ,sComments,isnull(iHeaderId,0) iHeaderId
                                    from mCore_MangeCreditComments 
                                    Inner join mSec_Users on mSec_Users.iUserId = mCore_MangeCreditComments.iUserId            
                                    where [mCore_MangeCreditComments].iAccountId = {0}", iMasterId);
                using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    while (dr.Read())
                    {
                        CommentsStruct objComments = new CommentsStruct();
                        objComments.CommentId = Convert.ToInt32(dr["iCommentId"]);
                        objComments.UserId = Convert.ToInt32(dr["iUserId"]);
                        objComments.UserName = dr["sUserName"].ToString();
                        objComments.CommentDate = Convert.ToInt32(dr["iDate"]);
                        objComments.Comment = dr["sComments"].ToString();
                        // A value of 0 marks a comment that is not attached to a pending order.
                        objComments.PendingOrderId  = Convert.ToInt32(dr["iHeaderId"]);
                        lstComments.Add(objComments);
                    }
                }
                objDelinq.Comments = lstComments.ToArray();

                // A positive Fatag replaces the view's limit with the tag-specific one. If no row
                // exists, Convert.ToDecimal(null) gives 0, so the limit becomes 0.
                if (Fatag > 0)
                {
                    strQuery = string.Format(@"select  fCLCreditLimit from {2} where iMasterId={0} and iCLFATag={1}", iMasterId, Fatag, strSubLedgerCreditLimitDetails);
                    objDelinq.CreditLimit = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
                // CreditUsed is derived only for a positive limit, e.g. limit 10000 with remaining
                // 3500 gives 6500. A zero limit leaves CreditUsed at its default.
                if (objDelinq.CreditLimit > decimal.Zero)
                {
                   
                    objDelinq.CreditUsed = objDelinq.CreditLimit - dCreditBalance;
                }

                // iFlag, set from the account type above, picks the questionnaire set.
                objDelinq.QuestionareDtls = this.GetQuestResult(iFlag, iMasterId, iCompanyId);

                objDelinq.CreditLimitBody = GetCreditLimitBodydetails(iMasterId, iCompanyId).ToArray(); 
                #endregion
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }

            // Writes the closing log entry against the id from the opening entry.
            objSecurityLog.ActionType = AuditActionType.Edit;
            objSecurityLog.ActionId = LogActions.CreditProfileScreenAccess;
            objutilities.UpdateLog(objSecurityLog, iCompanyId, iId, m_objCalType);
            return objDelinq;
        }
        /// <summary>
        /// Gets the body details of a last invoice or a pending order
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="HeaderIdOrTransactionId"></param>
        /// <param name="AccountId"></param>
        /// <param name="IsPendingOrder"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public object GetLastInvoiceBodyDetails(int iCompanyId,int HeaderIdOrTransactionId,int AccountId,bool IsPendingOrder, ref string strError)
        {
            string strQuery = string.Empty;
            DbCommand cmd = null;
            LastInvoices objLastInvoice = null;
            PendingOrders objPendingOrder = null;
            List<LastInvoices> lstLastInvoice = new List<LastInvoices>();
            List<PendingOrders> lstPendingOrder  = new List<PendingOrders>();

            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            string qHeaderTran=string.Empty;
            string qHeaderTranValue = string.Empty;
            
            // Here the account type is read from the account or sub-ledger table,
            // and the query uses the current year tables.
            int YearId = FConvert.GetYearId(iCompanyId);
            // The account type decides which voucher types the item query accepts; the rule
            // differs from GetDelinquencyManagementDtls, where type 6 is the purchase side.
            string strQuery1 = string.Format(@"select iAccountType from {1} where iMasterId = {0}", AccountId, strSubLedgerAccount);
            int iAccounttype = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery1));
            
            // For type 7, pending orders mean sales orders only, while invoices include both sales
            // and purchase types.
            if (iAccounttype == 7)
            {
                if (IsPendingOrder)
                {
                    qHeaderTran = string.Format(@"and (a.iVoucherType & 0xff00) = {0} ", (int)VTTYPE.SalesOrder);
                }
                else
                {
                    qHeaderTran = string.Format(@"and (a.iVoucherType & 0xff00) in ({0},{1})", (int)VTTYPE.SalesInvoice, (int)VTTYPE.PurchaseInvoice);
                }
            }
            else if (iAccounttype == 5) // Customer
            {
                if (IsPendingOrder)
                {
                    qHeaderTran = string.Format(@"and (a.iVoucherType & 0xff00) = {0} ", (int)VTTYPE.SalesOrder);
                }
                else
                {
                    qHeaderTran = string.Format(@"and (a.iVoucherType & 0xff00) = {0} ", (int)VTTYPE.SalesInvoice);
                }
            }
            else if (iAccounttype == 4) // Supplier
            {
                
                if (IsPendingOrder)
                {
                    qHeaderTran = string.Format(@"and (a.iVoucherType & 0xff00) = {0} ", (int)VTTYPE.PurchaseOrder);
                }
                else
                {
                    qHeaderTran = string.Format(@"and (a.iVoucherType & 0xff00) = {0} ", (int)VTTYPE.PurchaseInvoice);
                }
            }

            // Pending orders are identified by the transaction id carried in
            // PendingOrders.iTransactionID. Invoices are identified by LastInvoices.HeaderId.
            if (IsPendingOrder)
            {
                qHeaderTranValue = string.Format(@"b.iTransactionId = {0}", HeaderIdOrTransactionId);
            }
            else
            {
                qHeaderTranValue = string.Format(@"a.iHeaderId = {0}", HeaderIdOrTransactionId);
            }




                // Returns one row per item line, unaggregated. If the account type matched no
                // branch, qHeaderTran is empty and no voucher-type filter applies. In sub-ledger
                // mode, iTag50 is exposed in b for the account match.
                strQuery = string.Format(@"Select   (e.sAbbr + '-' +a.sVoucherNo) InvoiceNumber,a.iDate ShippmentDate
                                                    ,d.sName Item, abs(c.fQuantity)Quantity, c.mRate Rate,
                                                    (c.mGross) Amount, b.iDueDate  from tCore_Header_{3} a Inner join
                                                    (select tCore_Data_{3}.* {5} from tCore_Data_{3} {4} )  b on a.iHeaderId = b.iHeaderId Inner Join
                                                    tCore_Indta_{3} c on b.iBodyId = c.iBodyId Inner Join
                                                    vmCore_Product d on c.iProduct = d.iMasterId Inner Join
                                                    cCore_Vouchers_{3} e  on e.iVoucherType = a.iVoucherType
                                                    Where {6} = {0} {1}  and a.bSuspended = 0 and {2}
                                                    Order By a.iDate Desc", AccountId, qHeaderTran, qHeaderTranValue, YearId, strSubledgertagJoin, m_bSubLedger ? string.Format(@",tCore_Data_Tags_{0}.iTag50", YearId) : "", GetTag50("iBookNo"));



            cmd = objDB.GetSqlStringCommand(strQuery);
            
            // The reader is closed explicitly after both loops rather than through a using block.
            IDataReader dr = objDB.ExecuteReader(cmd);
            // OrderDate and ShipmentDate both come from the voucher date column.
            if (IsPendingOrder) /* Pending Orders */
            {
                while (dr.Read())
                {                    
                    objPendingOrder = new PendingOrders();
                    objPendingOrder.OrderNo = dr["InvoiceNumber"].ToString();
                    objPendingOrder.OrderDate = Convert.ToInt32(dr["ShippmentDate"]);
                    objPendingOrder.ShipmentDate = Convert.ToInt32(dr["ShippmentDate"]);
                    objPendingOrder.Item = dr["Item"].ToString();
                    objPendingOrder.Quantity = Convert.ToDecimal(dr["Quantity"]);
                    objPendingOrder.Rate = Convert.ToDecimal(dr["Rate"]);
                    objPendingOrder.Amount = Convert.ToDecimal(dr["Amount"]);
                    objPendingOrder.DueDate = Convert.ToInt32(dr["iDueDate"]);
                    lstPendingOrder.Add(objPendingOrder);
                }
            }
            else
                /*Last Invoices/Bills*/
            {
                while (dr.Read())
                {
                    objLastInvoice = new LastInvoices();
                    objLastInvoice.InvoiceNumber = dr["InvoiceNumber"].ToString();
                    objLastInvoice.ShipmentDate = Convert.ToInt32(dr["ShippmentDate"]);
                    objLastInvoice.Item = dr["Item"].ToString();
                    objLastInvoice.Quantity = Convert.ToDecimal(dr["Quantity"]);
                    objLastInvoice.Rate = Convert.ToDecimal(dr["Rate"]);
                    objLastInvoice.Amount = Convert.ToDecimal(dr["Amount"]);
                    objLastInvoice.DueDate = Convert.ToInt32(dr["iDueDate"]);
                    lstLastInvoice.Add(objLastInvoice);
                }
            }
            dr.Close();
            // The return type is object, so callers cast it to List<PendingOrders> or
            // List<LastInvoices> according to the IsPendingOrder they passed.
            if (IsPendingOrder)
                return lstPendingOrder;
            else
                return lstLastInvoice;
        }
        /// <summary>
        /// Get the pending orders based on the vouchertype
        /// </summary>
        /// <param name="vouchertype"></param>
        /// <param name="IsBothSalesAndPurchase"></param>
        /// <param name="iYearid"></param>
        /// <param name="iMasterId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public List<PendingOrders> GetPendingOrders(VTTYPE vouchertype, bool IsBothSalesAndPurchase,int iYearid,int iMasterId, int iCompanyId)
        {
            PendingOrders objPendingOrder = null;
            List<PendingOrders> lstPendingOrder = new List<PendingOrders>();
            string strQuery = string.Empty;
            // Sales rows are appended first and purchase rows after. Each script returns at most
            // five rows, so up to ten come back unsorted, and the caller sorts them.
            if (IsBothSalesAndPurchase)
            {
                strQuery = GetPendingOrderScript(iYearid, iMasterId, iCompanyId, VTTYPE.SalesOrder);
                // An empty script, produced when the pending sales-order view is missing, is
                // skipped instead of executed.
                if (strQuery.Length > 0)
                {
                    using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                    {
                        while (dr.Read())
                        {
                            objPendingOrder = new PendingOrders();
                            objPendingOrder.OrderNo = dr["InvoiceNumber"].ToString();
                            objPendingOrder.OrderDate = Convert.ToInt32(dr["ShippmentDate"]);
                            objPendingOrder.ShipmentDate = Convert.ToInt32(dr["ShippmentDate"]);
                            // Only the columns common to both scripts are mapped; Item, Quantity
                            // and Rate are not read here.
                            objPendingOrder.Amount = Convert.ToDecimal(dr["Amount"]);
                            objPendingOrder.DueDate = Convert.ToInt32(dr["iDueDate"]);
                            objPendingOrder.iTransactionID = Convert.ToInt32(dr["TransactionID"]);
                            lstPendingOrder.Add(objPendingOrder);
                        }
                    }
                }
                strQuery = GetPendingOrderScript(iYearid, iMasterId, iCompanyId, VTTYPE.PurchaseOrder);
                if (strQuery.Length > 0)
                {
                    using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                    {
                        while (dr.Read())
                        {
                            objPendingOrder = new PendingOrders();
                            objPendingOrder.OrderNo = dr["InvoiceNumber"].ToString();
                            objPendingOrder.OrderDate = Convert.ToInt32(dr["ShippmentDate"]);
                            objPendingOrder.ShipmentDate = Convert.ToInt32(dr["ShippmentDate"]);
                            objPendingOrder.Amount = Convert.ToDecimal(dr["Amount"]);
                            objPendingOrder.DueDate = Convert.ToInt32(dr["iDueDate"]);
                            objPendingOrder.iTransactionID = Convert.ToInt32(dr["TransactionID"]);
                            lstPendingOrder.Add(objPendingOrder);
                        }
                    }
                }

            }
            else
            {
                // A voucher type other than SalesOrder or PurchaseOrder yields an empty script and
                // therefore an empty list.
                strQuery = GetPendingOrderScript(iYearid, iMasterId, iCompanyId, vouchertype);
                if (strQuery.Length > 0)
                {
                    using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                    {
                        while (dr.Read())
                        {
                            objPendingOrder = new PendingOrders();
                            objPendingOrder.OrderNo = dr["InvoiceNumber"].ToString();
                            objPendingOrder.OrderDate = Convert.ToInt32(dr["ShippmentDate"]);
                            objPendingOrder.ShipmentDate = Convert.ToInt32(dr["ShippmentDate"]);
                            objPendingOrder.Amount = Convert.ToDecimal(dr["Amount"]);
                            objPendingOrder.DueDate = Convert.ToInt32(dr["iDueDate"]);
                            objPendingOrder.iTransactionID = Convert.ToInt32(dr["TransactionID"]);
                            lstPendingOrder.Add(objPendingOrder);
                        }
                    }
                }
            }

            return lstPendingOrder;
        }
        /// <summary>
        /// Get the pending order script based on the vouchertype
        /// </summary>
        /// <param name="iYearid"></param>
        /// <param name="iMasterId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetPendingOrderScript(int iYearid, int iMasterId, int iCompanyId, VTTYPE type)
        {
            // Remains empty for any type not handled below.
            string strQuery=string.Empty;

            if (type==VTTYPE.PurchaseOrder)
            {
                // Takes the five newest data rows with iSerialNo 0 for the account and joins them
                // to fCore_PurchaseHierarchy_{year}() on transaction id to get the balance
                // quantity. The literal "Purchase" argument builds that function and alias name,
                // e.g. fCore_PurchaseHierarchy_3 for year 3.
                strQuery = string.Format(@"Select top 5 (e.sAbbr + '-' +a.sVoucherNo) InvoiceNumber,a.iDate ShippmentDate,d.sName  Item,abs({2}Hierarchy.BalanceQty)  Quantity,
                                              c.mRate Rate,c.mGross Amount,b.iDueDate,TransactionId as TransactionID 
                                            From    (select tCore_Data_{0}.* {5}  from tCore_Data_{0}
                                                     {3}                
                                                    where iSerialNo =0) b  inner join 
                                                    tCore_Indta_{0} c  on c.iBodyId =b.iBodyId Inner Join 
                                                    vmCore_Product d on c.iProduct = d.iMasterId Inner Join  
                                                    tCore_Header_{0} a on  a.iHeaderId=b.iHeaderId Inner Join 
                                                    cCore_Vouchers_{0} e  on e.iVoucherType =a.iVoucherType  inner join 		                                                
                                                    (Select BalanceQty,TransactionId from dbo.fCore_{2}Hierarchy_{0}()) {2}Hierarchy on  {2}Hierarchy.TransactionId=b.iTransactionId
                                            Where   {4} = {1} Order By a.iDate Desc", iYearid, iMasterId, "Purchase", strSubledgertagJoin, GetTag50("iBookNo"), m_bSubLedger ? string.Format(@",tCore_Data_Tags_{0}.iTag50", iYearid) : "");
            }
            // Pending sales orders come from a per-year view, v_PendingSO_{year}, whose existence
            // is checked first.
            if (type == VTTYPE.SalesOrder)
            {

                // Views are listed in INFORMATION_SCHEMA.TABLES, so a count of 0 means the view is
                // absent and the script stays empty.
                strQuery = string.Format(@"declare @Count int
                       SELECT @Count = COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = N'v_PendingSO_{0}'
                       select @Count ", iYearid);
                DbCommand cmdCount = objDB.GetSqlStringCommand(strQuery);
                int iCount = Convert.ToInt32(objDB.ExecuteScalar(cmdCount));
                if (iCount > 0)
                {
                    // Grouping by voucher type, abbreviation and number gives one row per order,
                    // with the earliest date and due date, the smallest transaction id and the
                    // summed gross. For example, an order with line gross values 400 and 600
                    // yields Amount 1000; the newest five orders are kept.
                    strQuery = string.Format(@"select Top 5 (sAbbr + '-' + VoucherNo) InvoiceNumber , min(Date_) ShippmentDate, Min(DueDate) iDueDate,min(TransactionID) as TransactionID,sum(Gross) as Amount from v_PendingSO_{0} where CustomerID = {1} group by VoucherType, sAbbr, VoucherNo order by ShippmentDate desc", iYearid, iMasterId);
                }
                else
                    strQuery = "";
            }
            // Callers check the length of the returned script and run it only when it is
            // non-empty.
            return strQuery;
        }

        #endregion


    }
}
