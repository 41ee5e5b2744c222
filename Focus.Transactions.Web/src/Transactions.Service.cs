/*
 * Exposes transaction service operations as thin wrappers. Each method turns the caller's session
 * string into a company id, and where needed a login id, log id, calendar type or license flag. It
 * then asks ClassFactory.Instance for a fresh business object, sets its m_objCalType and forwards
 * the call with those ids added. No state is kept between calls, because every call builds its own
 * business object. PrintWebVoucher renders a stored layout and a voucher to a temporary file.
 * ServeRequestByCompanyId unpacks a compressed Param, dispatches on its first element and
 * compresses the reply, and UpdateServerSettings writes settings as XML beside the executing
 * assembly.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;

namespace Focus.Transactions.Web
{
    public partial class Transaction : Focus.Transactions.Web.ITransaction, Focus.Common.DataStructs.ISessionMgmt
    {

        #region Methods

        #region Email/Print History

        /// <summary>
        /// Records an email send for one voucher. The login id is taken from the session and
        /// inserted between iHeaderId and the email id when forwarding, so the business call's
        /// argument order differs from this method's.
        /// </summary>
        private void IncrementEmailCount(int iVoucherType, string strVoucherNo, int iHeaderId, string strEmailId, int iDate, int iTime, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            int iLoginId   = GetLoginId(strSession);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSession);
            objTransactions.IncrementEmailCount(iVoucherType, strVoucherNo, iHeaderId, iLoginId, strEmailId, iDate, iTime, iCompanyId);
        }

        /// <summary>
        /// Resolves the session ids the same way as IncrementEmailCount, but forwards the same
        /// arguments to the print-and-email counter instead.
        /// </summary>
        private void IncrementPrintEmailCount(int iVoucherType, string strVoucherNo, int iHeaderId, string strEmailId, int iDate, int iTime, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            int iLoginId   = GetLoginId(strSession);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSession);
            objTransactions.IncrementPrintEmailCount(iVoucherType, strVoucherNo, iHeaderId, iLoginId, strEmailId, iDate, iTime, iCompanyId);
        }

        /// <summary>
        /// Returns the email history the business layer holds for the header. The login id resolved
        /// here is not passed on; only the company id scopes the lookup.
        /// </summary>
        private DataStructs.EmailSent[] LoadEmailsSent(int iHeaderId, string strSession)
        {
            int iCompanyId = this.GetCompanyId(strSession);
            int iLoginId = this.GetLoginId(strSession);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSession);
            return objTransactions.LoadEmailSent(iHeaderId, iCompanyId);
        }

        #endregion

        #region Closing Links


        /// <summary>
        /// Opens or closes links for a set of transaction ids in one call, with bClosing forwarded
        /// as given. This wrapper also resolves the session's log id and passes it to VoucherPopups
        /// along with the company and login ids.
        /// </summary>
        private Focus.Common.DataStructs.IdNamePair OpenCloseLinks(long[] arrTransIds, bool bClosing, int iDate, int iTime, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId   = GetLoginId(strSessionId);
            int iLogId   = GetLogId(strSessionId);

            Focus.Transactions.BL.VoucherPopups objPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objPopups.m_objCalType = GetCalType(strSessionId);
            return objPopups.OpenCloseLink(arrTransIds, bClosing, iDate, iTime, iCompanyId, iLoginId, iLogId);
        }

        #endregion


        #region Authorize

        /// <summary>
        /// Lists the users returned for the header's next authorization step, scoped by company
        /// only.
        /// </summary>
        private Common.DataStructs.IdNamePair[] GetNextAuthUsers(int iHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetNextAuthUsers(iHeaderId, iCompanyId);
        }

        #endregion


        #region Supply Qty

        /// <summary>
        /// Looks up the order rate for a vendor and item under a voucher type. Both the company and
        /// login ids are forwarded to the business call.
        /// </summary>
        private decimal GetOrderRate(int iVoucherType, int iVendor, int iItem, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetOrderRate(iVoucherType, iVendor, iItem, iCompanyId, iLoginId);
        }

        #endregion


        #region Prod Qty

        /// <summary>
        /// Returns the remaining quantity for production order iProdOrderId under voucher type iVT,
        /// scoped by company.
        /// </summary>
        private decimal GetRemainingProdQty(int iVT, long iProdOrderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetRemainingProdQty(iVT, iProdOrderId, iCompanyId);
        }

        #endregion

        #region Cheques

        /// <summary>
        /// Returns the next cheque number of book iBookNo as text, as computed by the business
        /// layer for this company.
        /// </summary>
        private string GetNextChequeNo(int iBookNo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetNextChequeNo(iBookNo, iCompanyId);
        }

        /// <summary>
        /// Returns an id/name pair instead of plain text, unlike GetNextChequeNo. The business call
        /// always receives a fixed 0 as its second argument, so callers cannot vary it.
        /// </summary>
        private Focus.Common.DataStructs.IdNamePair GetNextChequeNoSeries(int iBookNo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetNextChequeNoSeries(iBookNo, 0, iCompanyId);
        }

        /// <summary>
        /// Checks strCheque against cheque book iBookNo for header iHeaderId and returns the
        /// business layer's verdict unchanged.
        /// </summary>
        private bool IsChequeValid(int iHeaderId, string strCheque, int iBookNo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.IsChequeValid(iHeaderId, strCheque, iBookNo, iCompanyId);
        }

        #endregion

        #region Tran functions

        /// <summary>
        /// Evaluates function number iFnNo against the passed transaction at iRowIndex. The error
        /// text filled through the ref parameter stays local, so callers receive only the decimal.
        /// </summary>
        private decimal GetSqlFnValue(DataStructs.Transaction objTrans, int iFnNo, int iRowIndex, bool bAll, string strSessionId)
        {
            string strError = string.Empty;
            int iCompanyId = GetCompanyId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetSqlFnValue(objTrans, iFnNo, iRowIndex, bAll, iCompanyId, ref strError);
        }

        /// <summary>
        /// Returns text instead of a decimal, unlike GetSqlFnValue, and takes no bAll flag. The
        /// error text is likewise kept local.
        /// </summary>
        private string GetSqlFnValueString(DataStructs.Transaction objTrans, int iFnNo, int iRowIndex, string strSessionId)
        {
            string strError = string.Empty;
            int iCompanyId = GetCompanyId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetSqlFnValueString(objTrans, iFnNo, iRowIndex, iCompanyId, ref strError);
        }

        #endregion

        #region Registration

        /// <summary>
        /// Pages through master records for a master type. iTotalPage and arrDisplayFields are ref
        /// outputs of the business call that are dropped here, so callers get only the rows for
        /// iPageNo and not the page count. The business method also takes its arguments in a
        /// different order: login and company ids come mid-list, and group, editing, search and
        /// language arguments follow them.
        /// </summary>
        private List<string> GetMastersData(int iMasterTypeId, Focus.Common.DataStructs.GroupType iGroupType, string strFilter, short iPageNo, string strSearchString, string strMandatoryField, byte iSearchOn, int iLangId, int iAltLangId, int iGroupId, bool bEditing, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId   = GetLoginId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            short iTotalPage = 0;
            Focus.Common.DataStructs.OptionFlds[] arrDisplayFields = null;
            return objTransactions.GetMastersData(iMasterTypeId, iGroupType, strFilter, iPageNo, strSearchString, strMandatoryField, iLoginId, iCompanyId, ref iTotalPage, ref arrDisplayFields, iGroupId, bEditing, iSearchOn, iLangId, iAltLangId);
        }

        /// <summary>
        /// Pages unit data for an item relative to iBaseUnitId. The display fields and error text
        /// come back by ref and are discarded, leaving only the list of rows.
        /// </summary>
        private List<string> GetUnitsData(int iItemId, int iBaseUnitId, short iPageNo, string strSearchString, string strSessionId)
        {
            string strError = "";
            Focus.Common.DataStructs.OptionFlds[] arrDispFields = null;

            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId   = GetLoginId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetUnitsData(iItemId, iBaseUnitId, iPageNo, strSearchString, iLoginId, iCompanyId, ref arrDispFields, ref strError);
        }

        /// <summary>
        /// Pages rows from a named table by primary and display field, as a second GetMastersData
        /// overload. An empty string is always passed between the mandatory fields and the login
        /// id.
        /// </summary>
        private List<string> GetMastersData(string strTableName, string strPrimaryField, string strDisplayField, string strFilter, short iPageNo, string strSearchString, string strMandatoryFields, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);

            return objTransactions.GetMastersData(strTableName, strPrimaryField, strDisplayField,strFilter,
                                iPageNo, strSearchString, strMandatoryFields,"",iLoginId, iCompanyId);
        }

        #endregion



        #region Get Alert detail

        /// <summary>
        /// Returns alert details for the header as id/name pairs, scoped by company.
        /// </summary>
        private Focus.Common.DataStructs.IdNamePair[] GetAlertDetail(int iHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetAlertDetail(iHeaderId, iCompanyId);
        }

        #endregion


        #region Master Hierarchy

        /// <summary>
        /// Turns the comma-separated hierarchy string from Common.BL.Utilities into integer ids.
        /// Utilities is created directly, not through ClassFactory, so no calendar type is set.
        /// Example: "4,12,31" gives [4, 12, 31], while a null or empty string gives null rather
        /// than an empty array.
        /// </summary>
        private int[] GetMasterHierarchy(int iMasterTypeId, int iMasterId, string strSessionId)
        {
            string strHierarchy = null;
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Common.BL.Utilities objUtilities = new Focus.Common.BL.Utilities();
            strHierarchy = objUtilities.GetMasterHierarchy(iMasterTypeId, iMasterId, iCompanyId);

            // Returning early keeps Split from producing a single empty entry, which
            // Convert.ToInt32 would reject.
            if (string.IsNullOrEmpty(strHierarchy)) return null;

            // Each piece must be an integer string. A non-numeric piece makes Convert.ToInt32
            // throw, and nothing in this method catches it.
            string[] strArr = strHierarchy.Split(',');
            int[] intArr = new int[strArr.Length];
            for (int i = 0; i < intArr.Length; i++)
            {
                intArr[i] = Convert.ToInt32(strArr[i]);
            }
            return intArr;
        }

        /// <summary>
        /// Fetches masters of one type for the given master ids and levels, passing both arrays
        /// through unchanged.
        /// </summary>
        private Focus.Common.DataStructs.IdNamePair[] GetLevelWiseMasters(int iMasterTypeId, int[] arrMasters, int[] arrLevels, string sSession)
        {
            int iCompanyId = GetCompanyId(sSession);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(sSession);
            return objTransactions.GetLevelWiseMasters(iMasterTypeId, arrMasters, arrLevels, iCompanyId);
        }

        #endregion
        
        #region Link Masters

        /// <summary>
        /// Returns the master field ids configured between a base voucher type and a link voucher
        /// type, scoped by company.
        /// </summary>
        private int[] LoadLinkMasterFields(int iBaseVoucher, int iLinkVoucher, string sSession)
        {
            int iCompanyId = GetCompanyId(sSession); 

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(sSession);
            return objTransactions.LoadLinkMasterFields(iBaseVoucher, iLinkVoucher, iCompanyId);
        }

        #endregion

        #region Sales Quotation
        /// <summary>
        /// Forwards a status object and value pair, with IsBody passed through, and returns the
        /// business layer's string result.
        /// </summary>
        private string UpdateTransactionStatus(Focus.Common.DataStructs.TransactionStatus objStatus, Focus.Common.DataStructs.IdValuePair objValue, bool IsBody, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.UpdateTransactionStatus(objStatus, objValue, IsBody, iCompanyId);
        }
        #endregion

        #region Voucher Wiz

        /// <summary>
        /// Maps master ids to dependent masters as id/value pairs, using the VoucherWiz business
        /// object rather than Transactions.
        /// </summary>
        private Focus.Common.DataStructs.IdValuePair[] GetDependantMasters(int[] arrMasterId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.TranSettings.BL.VoucherWiz objVwiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVwiz.m_objCalType = GetCalType(strSessionId);
            return objVwiz.GetDependantMasters(arrMasterId, iCompanyId);
        }

        #endregion

        #region Local Currency
        /// <summary>
        /// Resolves local currency details for an FA tag at a date. iDate is a long here, while
        /// most other wrappers take int dates.
        /// </summary>
        public Focus.Common.DataStructs.LocalCurrency GetLocalCurrencyDetails(int iFATag, int iFATagId, int iPrefLocalCurrencyId, int iTransactionCurrencyId, long iDate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.VoucherPopups objPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objPopups.m_objCalType = GetCalType(strSessionId);
            return objPopups.GetLocalCurrencyDetails(iFATag, iFATagId, iPrefLocalCurrencyId, iTransactionCurrencyId, iDate, iCompanyId);
        }
        #endregion

        #region Currency

        /// <summary>
        /// A ref argument needs a variable, so objDb is declared null and passed in. Whatever the
        /// call assigns to it is not used afterwards.
        /// </summary>
        public Focus.Common.DataStructs.DefaultCurrency GetCurrencyDetails(int iCurrencyId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.VoucherPopups objPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objPopups.m_objCalType = GetCalType(strSessionId);
            Database objDb = null;
            return objPopups.GetCurrencyDetails(iCurrencyId, ref objDb, iCompanyId);
        }

        #endregion
        
        #region PL Closing

        /// <summary>
        /// iLogId comes from the caller here, not from the session as in OpenCloseLinks. The login
        /// and company ids are still read from the session.
        /// </summary>
        public DataStructs.VoucherPostStatus TransBalancesToPnL(int[] arrTagsToPreserve, int iClosingDate, int iVoucherType, int iLogId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId   = GetLoginId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            // Only this wrapper sets the license flag. Like m_objCalType, it travels on the object
            // rather than in the argument list, so it has to be assigned before TransBalancesToPnL
            // runs.
            objTransactions.bInfPresent = IsLicensePresent(strSessionId);
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.TransBalancesToPnL(arrTagsToPreserve, iClosingDate, iVoucherType, iLogId, iLoginId, iCompanyId);
        }

        #endregion
        #region Cogs

        /// <summary>
        /// Reposts COGS between two int dates for this company, passing the session's login id, and
        /// returns the business layer's success flag.
        /// </summary>
        public bool RepostCogs(int iStartDate, int iEndDate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject(); 
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.RePostCogs(iStartDate, iEndDate, iLoginId, iCompanyId);
        }

        #endregion
        #region Convert
        /// <summary>
        /// Mark Voucher as Converted
        /// </summary>
        /// <param name="arrTransIds"></param>
        /// <param name="strSessionId"></param>
        /// <returns></returns>
        public bool MarkConverted(long[] arrTransIds, string strSessionId)
        {
            // Hands every id in arrTransIds to the business layer in a single call, together with
            // the session's login and company ids.
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.MarkConverted(arrTransIds, iLoginId, iCompanyId);
        }

        #endregion
        #region Get Voucher Count

        /// <summary>
        /// Returns voucher counts for account iAcc as id/name pairs. The business call takes the
        /// company id before the login id, the reverse of GetOrderRate.
        /// </summary>
        public Focus.Common.DataStructs.IdNamePair[] GetVoucherCountsByAcc(int iAcc, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetVoucherCountsByAcc(iAcc, iCompanyId, iLoginId);
        }

        #endregion
        #region Check Stock
        /// <summary>
        /// Checks stock for row iRow of the in-memory transaction. The trailing null and false are
        /// fixed arguments, and the login id resolved here is not forwarded.
        /// </summary>
        private bool CheckStock(DataStructs.Transaction objTrans, int iRow, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId   = GetLoginId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.CheckStock(objTrans, iRow, iCompanyId, null, false);
        }
        #endregion

        #region Requested Raw Materials For Material Request


        /// <summary>
        /// Reports whether procurement is done for a production order. Unlike the other
        /// Transactions wrappers, it assigns no calendar type before the call.
        /// </summary>
        private bool CheckIfProcurementIsDoneForPO(long iProdOrderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            return objTransactions.CheckIfProcurementIsDoneForPO(iProdOrderId, iCompanyId);
        }

        #endregion

        /// <summary>
        /// Lists document fields through VoucherWiz. The business call takes the company id, then
        /// the login id, then iLanguageId.
        /// </summary>
        public List<Common.DataStructs.IdNamePair> GetAllDocFields(int iLanguageId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            Focus.TranSettings.BL.VoucherWiz objVwiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVwiz.m_objCalType = GetCalType(strSessionId);
            return objVwiz.GetAllDocFields(iCompanyId, iLoginId, iLanguageId);
        }

        /// <summary>
        /// Lists all voucher settings for the session's company and login through VoucherWiz.
        /// </summary>
        public List<Common.DataStructs.IdNamePair> GetAllVoucherSettings(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            Focus.TranSettings.BL.VoucherWiz objVwiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVwiz.m_objCalType = GetCalType(strSessionId);
            return objVwiz.GetAllVoucherSettings(iCompanyId, iLoginId);
        }

        #region SkidVerification

        /// <summary>
        /// Looks up a skid id through the Preference business object and returns the id/name pair
        /// it reports.
        /// </summary>
        public Common.DataStructs.IdNamePair SkidIdExists(string strSkidId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            
            Focus.TranSettings.BL.Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.SkidIdExists(strSkidId, iCompanyId);
        }

        #endregion

        /// <summary>
        /// Loads a transaction body for an RFID tag, scoped by company only. The login id is
        /// resolved but not passed to the call.
        /// </summary>
        public DataStructs.TransBody GetRFIDData(string strRFID, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            
            Focus.Transactions.BL.Transactions objTransactions = ClassFactory.Instance.CreateTransactionObject();
            objTransactions.m_objCalType = GetCalType(strSessionId);
            return objTransactions.GetRFIDData(strRFID, iCompanyId);
        }


        #region "Batch Code Generation"
        /// <summary>
        /// Saves the whole batch code generation array for the company in one call and returns the
        /// Preference object's string result.
        /// </summary>
        public string SaveBatchCodeGeneration(TranSettings.DataStructs.BatchCodeGeneration[] arrBatchCode, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.TranSettings.BL.Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.SaveBatchCodeGeneration(arrBatchCode, iCompanyId);
        }

        /// <summary>
        /// Returns the stored batch code generation array for the company, the data that
        /// SaveBatchCodeGeneration writes.
        /// </summary>
        public Focus.TranSettings.DataStructs.BatchCodeGeneration[] LoadBatchCodeGeneration(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Focus.TranSettings.BL.Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.LoadBatchCodeGeneration(iCompanyId);
        }
        #endregion

        #region Printing

        /// <summary>
        /// Takes the login id from the caller and reads only the company id from the session. The
        /// logo is set on the printer object before CallInvoicePrintAPI, which takes no logo
        /// argument.
        /// </summary>
        public string PrintVoucherAPI(int iVoucherType, string sVoucherNo, int iLayoutId, int iLoginId, string sFileName,byte[] arrCompanyLogo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            var invoice=new Focus.Printing.VoucherPrint.InvoicePrinting();
            invoice.CompanyLogo = arrCompanyLogo;
            return invoice.CallInvoicePrintAPI(iVoucherType, sVoucherNo, iLayoutId, iLoginId, sFileName, iCompanyId);
        }

        /// <summary>
        /// Renders a voucher with a stored layout to a file under the temp folder and returns that
        /// path. Every failure comes back as a string starting with "!" instead of an exception, so
        /// callers must check the first character.
        /// </summary>
        public string PrintWebVoucher(RD.DataStructs.PrintLayoutInput objInput, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Common.DataStructs.CalendarType iCalType = GetCalType(strSessionId);

            Printing.PrintPreferences objPrintPrefs = null;
            RD.DataStructs.LayoutInformation objLayoutInfo = null;
            DataStructs.Transaction objTransaction = null;
            BL.Transactions objTransactions = null;
            string result = null;
            try
            {
                objPrintPrefs = new Printing.PrintPreferences();
                objPrintPrefs.FileFormat = "png";

                // A missing layout record, or a record with no Layout, stops here before any
                // voucher is loaded.
                objLayoutInfo = new RD.BL.InvoiceLayout().LoadPrintingInvoice(objInput.LayoutId, iCompanyId);
                if (objLayoutInfo == null || objLayoutInfo.Layout == null)
                    result = "!Layout not found";
                else
                {
                    objTransactions = new BL.Transactions();
                    // A non-empty VoucherNo takes precedence; only a null or empty VoucherNo falls
                    // back to loading by TransactionId.
                    if (!string.IsNullOrEmpty(objInput.VoucherNo))
                        objTransaction = objTransactions.LoadVoucher(objInput.VoucherType, objInput.VoucherNo, iCompanyId, iLoginId, false);
                    else
                        objTransaction = objTransactions.LoadVoucherById(objInput.VoucherType, objInput.TransactionId, DataStructs.LoadTransactionBy.LoadById, iCompanyId, iLoginId, false, false, true);

                    // A voucher with no BodyData counts as not found, so printing only proceeds
                    // for a loaded voucher with body data.
                    if (objTransaction == null || objTransaction.BodyData == null)
                        result = "!Voucher not found";
                    else
                    {
                        // Builds the path from the temp folder, a number from RandomNumber(100000,
                        // 999999), the layout name and the document number, with no separators or
                        // extension. Example: C:\Temp\ plus 482913, SalesInv and SI001 gives
                        // C:\Temp\482913SalesInvSI001.
                        string strPath = System.IO.Path.GetTempPath() + Common.DataStructs.FConvert.RandomNumber(100000, 999999) + objLayoutInfo.Layout.Name + objTransaction.Header.DocNo;

                        // WebPrintClass receives strPath and the PNG preferences. CompanyLogo is
                        // set through the initializer, so it is in place before PrintVoucher runs.
                        new Printing.WebPrintClass(objTransaction, objLayoutInfo, objInput.DocumentSetId, strPath, iCalType, objPrintPrefs, iCompanyId, iLoginId, 0, "", 0, null,null,null) 
                            { CompanyLogo = objInput.CompanyLogo }.PrintVoucher();

                        // The path is returned only after PrintVoucher finishes without throwing.
                        result = strPath;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from loading or printing becomes "!" plus its message, the same
                // shape as the not-found results above.
                result = "!" + e.Message;
            }

            return result;
        }

        #endregion
        #endregion

        #region Service interface Implementation (Soap Web Service)

        /// <summary>
        /// The entry Service that return data based on Focus.Method mentioned in the input
        /// </summary>
        /// <param name="Params">Input that contains Params</param>
        public Common.DataStructs.Param ServeRequestByCompanyId(Common.DataStructs.Param Params,int iCompanyId)
        {
            // The decompression and casts sit outside the try, so a malformed payload throws to
            // the caller instead of yielding null. Params must decompress to an Input whose Params
            // is an object array with the TransMethods value first.
            Common.DataStructs.Input objInput = (Common.DataStructs.Input)Common.DataStructs.Compression.DeConvert(Params);            
            Common.DataStructs.TransMethods iMethods = (Common.DataStructs.TransMethods)((object[])objInput.Params)[0];

            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            try
            {

                switch (iMethods)
                {

                    case Common.DataStructs.TransMethods.GetStockData:


                        decimal dQty = 0;
                        decimal dValue = 0;
                        decimal dAltQty = 0;

                        Common.DataStructs.Output objStkOutput = new Common.DataStructs.Output();
                        Common.DataStructs.StockData objStockData = new Common.DataStructs.StockData();

                        // Element 1 must be an InputStockData. The fixed 1 is passed to
                        // GetStockData, and only its result goes back in ReturnData.
                        objStkOutput.ReturnData = GetStockData((Common.DataStructs.InputStockData)((object[])objInput.Params)[1], iCompanyId, 1);
                       
                        objStockData.Quantity = dQty;
                        objStockData.Value = dValue;
                        objStockData.AltQuantity = dAltQty;

                        // The reply is packed with Compression.Convert, the counterpart of the
                        // DeConvert used on the request.
                        return Common.DataStructs.Compression.Convert(objStkOutput);
                    case Common.DataStructs.TransMethods.GetFilterVoucherTypeId:

                        // Elements 1 to 4 must be an int array followed by three ints, in that
                        // order. A wrong type at any position makes a cast throw inside the try,
                        // and the method then returns null.
                        var voucherids = GetFilterVoucherTypeId((int[])((object[])objInput.Params)[1], (int)((object[])objInput.Params)[2], (int)((object[])objInput.Params)[3], (int)((object[])objInput.Params)[4], iCompanyId);
                        return Common.DataStructs.Compression.Convert(new Common.DataStructs.Output { ReturnData = voucherids });

                }
            }
            catch (Exception ex)
            {
                // The message is captured but not returned. Exceptions inside the switch, and any
                // TransMethods value without a case, end in the null return below.
                string sError = ex.Message;
            }           
            return null;
        }


        #endregion
        
        #region  UpdateServerSettingsFile

        /// <summary>
        /// Update server configuration setting in the XML file 
        /// </summary>
        /// <param name="objServSetting"></param>
        /// <param name="sError"></param>
        public void UpdateServerSettings(Common.DataStructs.ServSetting objServSetting, ref string sError)
        {
            System.IO.StreamWriter myWriter = null;
            
            // The serializer is built for ServSetting, so objServSetting is written as that type's
            // XML.
            XmlSerializer mySerializer = new XmlSerializer(typeof(Common.DataStructs.ServSetting));

            try
            {
                //pointing the directory of server settings
                string sFilePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                // Assembly.CodeBase is a file URI, so GetDirectoryName yields a string starting
                // with "file:\", and the next step drops those six characters. Example:
                // file:\C:\App\bin\XMLFILES becomes C:\App\bin\XMLFILES.
                sFilePath += "\\XMLFILES";
                sFilePath = sFilePath.Substring(6);

                // Creating the folder first lets StreamWriter open the file even when XMLFILES
                // does not exist yet.
                if (!System.IO.Directory.Exists(sFilePath))
                {
                    System.IO.Directory.CreateDirectory(sFilePath);
                }

                sFilePath += "\\ServerSettings.xml";

                // Clearing the read-only flag first lets the existing file be overwritten.
                if (System.IO.File.Exists(sFilePath))
                {
                    System.IO.FileInfo oInfo = new System.IO.FileInfo(sFilePath);
                    oInfo.IsReadOnly = false;
                }

                // This StreamWriter constructor overwrites any existing content rather than
                // appending to it.
                myWriter = new System.IO.StreamWriter(sFilePath);
                mySerializer.Serialize(myWriter, objServSetting);
                myWriter.Close();
            }
            catch (Exception ex)
            {
                // Errors are reported only through sError. On success, sError keeps whatever value
                // the caller passed in.
                sError = ex.Message;
            }
        }

        #endregion



    }
}
