/*
 * Maps a source voucher into a voucher for other companies during inter-company data sync.
 * GetAllMappedCompanies reads the inter-company settings table and keeps one settings row per
 * destination company: the first row whose positive voucher type, account, product and tag filters
 * all match the voucher lines. MappingVoucherDetails swaps in the mapped voucher type and resets
 * the header so the copy starts as a fresh document. MappingAccountForNonInventoryVchrs then
 * builds the target body, converting between credit/debit notes and journals when the two voucher
 * classes differ. Failures come back as false, with a message key or exception text in strErrorMsg
 * and, for body mapping, often a negative iErrorNo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Reflection;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreTransaction.DataStructs;
using System.ServiceModel.Description;
using System.ServiceModel;
using Focus.Security.DataStructs;



namespace Focus.CoreMasters.BL
{
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        /// <summary>
        /// Returns the destination-company settings rows that apply to the given voucher lines. It
        /// returns null when the settings table has no rows or when anything throws, including a
        /// database error. It returns an empty list when rows exist but none match, so callers must
        /// treat both results as no target.
        /// </summary>
        private List<InterCompanySettings> GetAllMappedCompanies(int iCompanyId, List<VoucherDetails> lstVoucherDtls)
        {
            List<InterCompanySettings> lstCompanySettings = new List<InterCompanySettings>();
            // Assigns the shared objDB field rather than a local, so after the call this
            // instance's objDB points at iCompanyId's database.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            DbConnection objConn = null;
            IDataReader drdReader = null;
            try
            {
                objConn = objDB.CreateConnection();
                objConn.Open();
                // The table name ends with the FConvert.GetYearId value for the company, so the
                // settings are read from that suffixed table. The query uses select *, so the six
                // columns read below must exist.
                string strQuery = string.Format("select * from mCore_InterCompanySetting_{0};", FConvert.GetYearId(iCompanyId));
                drdReader = objDB.ExecuteReader(CommandType.Text, strQuery);
                InterCompanySettings objSettings = null;
                while (drdReader.Read())
                {
                    objSettings = new InterCompanySettings();
                    objSettings.VoucherTypeId = Convert.ToInt32(drdReader["iVoucherType"]);
                    objSettings.ProductId = Convert.ToInt32(drdReader["iProduct"]);
                    objSettings.InvTag = Convert.ToInt32(drdReader["iInvTag"]);
                    objSettings.FATag = Convert.ToInt32(drdReader["iFATag"]);
                    objSettings.AccountId = Convert.ToInt32(drdReader["iAccount"]);
                    // iDestinationCompId becomes CompanyId, which is the key used below to keep at
                    // most one row per company.
                    objSettings.CompanyId = Convert.ToInt32(drdReader["iDestinationCompId"]);
                    lstCompanySettings.Add(objSettings);
                }
                // The reader is closed before filtering, so the filter works only on the in-memory
                // list.
                drdReader.Close();
                if (lstCompanySettings.Count <= 0)
                    return null;

                #region Filter Companies for Mapping in Master
                // lstCompSettings holds at most one row per CompanyId. The first row in reader
                // order that passes every filter wins, and later rows for a company already kept
                // are skipped without checks. A row that fails a filter does not block later rows
                // for the same company.
                List<InterCompanySettings> lstCompSettings = new List<InterCompanySettings>();
                for (int i = 0; i < lstCompanySettings.Count; i++)
                {
                    // Each filter below with a positive setting value must match the voucher
                    // lines, or the row is dropped through continue. A value of zero or less acts
                    // as a wildcard, so bIsExist ends true only when all five checks pass.
                    bool bIsExist = false;
                    if (lstCompSettings.Where(p=>p.CompanyId==lstCompanySettings[i].CompanyId).Count() <= 0)
                    {
                        if (lstCompanySettings[i].VoucherTypeId > 0)
                        {
                            // The voucher type is compared only with the first line's
                            // VoucherTypeId, so the list is expected to hold the lines of one
                            // voucher. An empty list throws here, and the catch returns null.
                            if (lstCompanySettings[i].VoucherTypeId == lstVoucherDtls[0].VoucherTypeId)
                                bIsExist = true;
                            else
                            {
                                bIsExist = false;
                                continue;
                            }
                        }
                        else
                            bIsExist = true;

                        if (lstCompanySettings[i].AccountId > 0)
                        {
                            // An account setting matches if it appears as any line's Code or
                            // BookNo. Example: lines Code 12/BookNo 40 and Code 15/BookNo 40 give
                            // {12, 40, 15}, so AccountId 40 passes and AccountId 41 is dropped.
                            List<int> lstCodes = lstVoucherDtls.Select(p => p.Code).ToList();
                            List<int> lstBookNos = lstVoucherDtls.Select(p => p.BookNo).ToList();
                            if (lstCodes.Concat(lstBookNos).Distinct().ToList().Contains(lstCompanySettings[i].AccountId))
                                bIsExist = true;
                            else
                            {
                                bIsExist = false;
                                continue;
                            }
                        }
                        else
                            bIsExist = true;
                        if (lstCompanySettings[i].ProductId > 0)
                        {
                            // Product, FA tag and inventory tag each pass when any single line
                            // carries the value, so different lines may satisfy different filters.
                            if (lstVoucherDtls.Select(p => p.ProductId).ToList().Contains(lstCompanySettings[i].ProductId))
                                bIsExist = true;
                            else
                            {
                                bIsExist = false;
                                continue;
                            }
                        }
                        else
                            bIsExist = true;

                        if (lstCompanySettings[i].FATag > 0)
                        {
                            if (lstVoucherDtls.Select(p => p.FATag).ToList().Contains(lstCompanySettings[i].FATag))
                                bIsExist = true;
                            else
                            {
                                bIsExist = false;
                                continue;
                            }
                        }
                        else
                            bIsExist = true;

                        if (lstCompanySettings[i].InvTag > 0)
                        {
                            if (lstVoucherDtls.Select(p => p.InvTag).ToList().Contains(lstCompanySettings[i].InvTag))
                                bIsExist = true;
                            else
                            {
                                bIsExist = false;
                                continue;
                            }
                        }
                        else
                            bIsExist = true;
                        if (bIsExist == true)
                            lstCompSettings.Add(lstCompanySettings[i]);
                    }
                }
                #endregion          
                return lstCompSettings;
            }
            catch (Exception exp)
            {
                return null;
            }
            finally
            {
                // The connection is closed here on every exit path, including the early null
                // return when the table is empty.
                if (objConn.State == ConnectionState.Open)
                    objConn.Close();
            }
        }

        /// <summary>
        /// Prepares the target header from the voucher mapping. The first mapping entry whose
        /// MapDocTypeId equals the source voucher type supplies the target voucher type. It returns
        /// false with the key msgIONoVchrMap when there is no mapping list or no entry for the
        /// source type, and false with the exception message on any error. The body is not touched
        /// here.
        /// </summary>
        private bool MappingVoucherDetails(IOMappingData objMappingData, Transactions.DataStructs.Transaction objSrcTransaction, ref Transactions.DataStructs.Transaction objMapTransaction, ref string strErrorMsg)
        {
            try
            {
                // Each step is written to m_strLogFileName with the method name, and failure
                // entries also carry the current time.
                Focus.Common.DataStructs.FConvert.LogFile(m_strLogFileName, string.Format("Method: {0};In Voucher Mapping", MethodBase.GetCurrentMethod().Name));
                if (objMappingData.objVoucherMapping == null)
                {
                    strErrorMsg = "msgIONoVchrMap";
                    Focus.Common.DataStructs.FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}; ERROR({1}):{2}:", MethodBase.GetCurrentMethod().Name, DateTime.Now, @"Voucher Mapping does not exists."));
                    return false;
                }
                // Count > 0 guarantees that ToArray()[0] below has an element. The same Where is
                // evaluated twice, and if several entries share the MapDocTypeId, the first in
                // list order is used.
                if (objMappingData.objVoucherMapping.Where(p => p.MapDocTypeId == objSrcTransaction.Header.VoucherType).Select(q => Convert.ToInt32(q.CurrDocTypeId)).Count() > 0)
                {
                    // Date is reset to today in the m_objCalType calendar. DocNo is emptied and
                    // HeaderId is zeroed so the mapped voucher carries neither the source's number
                    // nor its header id.
                    objMapTransaction.Header.Date = new Date().GetToday(m_objCalType).Value;
                    objMapTransaction.Header.VoucherType = objMappingData.objVoucherMapping.Where(p => p.MapDocTypeId == objSrcTransaction.Header.VoucherType).Select(q => Convert.ToInt32(q.CurrDocTypeId)).ToArray()[0];
                    objMapTransaction.Header.DocNo = "";
                    objMapTransaction.Header.HeaderId = 0;
                    strErrorMsg = "";
                    // Source flags are assigned to the target and Editing is then cleared on the
                    // target's flags. Without source flags, new flags with Editing false are
                    // created, so either way the target ends with Editing false.
                    if (objSrcTransaction.Header.Flags == null)
                        objMapTransaction.Header.Flags = new VoucherFlags() { Editing = false };
                    else
                    {
                        objMapTransaction.Header.Flags = objSrcTransaction.Header.Flags;
                        objMapTransaction.Header.Flags.Editing = false;
                    }
                    return true;
                }
                else
                {
                    strErrorMsg = "msgIONoVchrMap";
                    Focus.Common.DataStructs.FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}; ERROR({1}):{2}:", MethodBase.GetCurrentMethod().Name, DateTime.Now, @"Voucher Mapping does not exists."));
                    return false;
                }
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.Message;
                Focus.Common.DataStructs.FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}; ERROR({1}):{2}:", MethodBase.GetCurrentMethod().Name, DateTime.Now, exp.Message));
                return false;
            }
        }

        #region  Mapping non inventory vchrs
        /// <summary>
        /// Builds the target body lines for a non-inventory voucher. It first classifies the pair
        /// of voucher classes, then hands off to one of three builders. iErrorNo and both ref flags
        /// are reset on entry, so after the call they reflect only this call, and the flags show
        /// which conversion was chosen.
        /// </summary>
        private bool MappingAccountForNonInventoryVchrs(int iSrcCompany, int iTargetCompanyId, IOMappingData objMappingData, Transaction objSrcTransaction, ref Transaction objMappedTransaction, ref List<TransBody> lstMapTransBody, ref int iErrorNo, ref string strErrorMsg, ref bool bIsCreditToJournals, ref bool bIsJournalToCreditNote, int iUserId, int iLanguageId, int iUpdatedTargetHeaderId)
        {
            Focus.Common.DataStructs.FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}; ({1}):{2}",  MethodBase.GetCurrentMethod().Name, DateTime.Now, @"In Mapping Accounts for Non Inventory Vouchers"));
            iErrorNo = 0;
            bIsCreditToJournals = false;
            bIsJournalToCreditNote = false;
            try
            {
                //Check whether immediate stage/prime stage voucher with more than one debit toJournal/JournalToDebit note
                if ((objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Credit || (objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Debit)
                {
                    // Masking with ClassTypes compares only the class part of the voucher type.
                    // The target counts as journal-like for Journal, JApproval, JReversing,
                    // JAutoReversing or the class value 8448, and the same five values are tested
                    // for the source further down.
                    if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Journal || (objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.JApproval || (objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.JReversing || (objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.JAutoReversing || (objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == 8448)
                    {
                        // A note becomes a two-line journal built from its first line alone, so a
                        // note with more than one line is refused with -8 instead of being copied
                        // in part.
                        if (objSrcTransaction.BodyData.Length > 1)
                        {
                            strErrorMsg = "msgIOCNoteDNoteVoucherWithMultipleDebitAndCreditAccountCannotPostedToJN";
                            iErrorNo = -8;
                            Focus.Common.DataStructs.FConvert.LogFile(m_strLogFileName, "Credit/Debit Note Voucher with multiple Debit and Credit Account cannot be posted to Journal Vouchers.");
                            return false;
                        }
                        bIsCreditToJournals = true;
                    }
                }

                // This is the reverse case: a journal-like source going into a credit or debit
                // note.
                if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Credit || (objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Debit)
                {
                    if ((objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Journal || (objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.JApproval || (objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.JReversing || (objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.JAutoReversing || (objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == 8448)
                    {
                        // Journals are converted from their first two lines, so more than two
                        // lines are refused with -8. Fewer than two lines pass this check and are
                        // rejected inside FormDebitOrCreditNoteBodyFromJournals.
                        if (objSrcTransaction.BodyData.Length > 2)
                        {
                            strErrorMsg = "msgIOJournalVouchersWithMultipleDebitAndCreditAccountsCannotPostToCN";
                            Focus.Common.DataStructs.FConvert.LogFile(m_strLogFileName, "Journal Vouchers with multiple Debit and Credit Accounts cannot be posted to Credit/DebitNote.");
                            iErrorNo = -8;
                            return false;
                        }
                        bIsJournalToCreditNote = true;
                    }
                }

                // Credit-to-journal is tested first. When neither conversion applies, including
                // same-class pairs, the lines go to MappingAccProdDetails with the source and
                // target voucher types.
                if (bIsCreditToJournals)
                    return FormJournalVoucherBodyFromCreditOrDebitNote(objMappingData, objSrcTransaction, objMappedTransaction, ref lstMapTransBody, ref iErrorNo, ref strErrorMsg);
                if (bIsJournalToCreditNote)
                    return FormDebitOrCreditNoteBodyFromJournals(objMappingData, objSrcTransaction, objMappedTransaction, ref lstMapTransBody, ref iErrorNo, ref strErrorMsg);
                else
                    return MappingAccProdDetails(iSrcCompany, iTargetCompanyId, objMappingData, objSrcTransaction.BodyData.ToList(), ref lstMapTransBody, objSrcTransaction.Header.VoucherType, objMappedTransaction.Header.VoucherType, ref iErrorNo, false, iUserId, iLanguageId, iUpdatedTargetHeaderId);
            }
            catch (Exception exp)
            {
                // iErrorNo is not reset here, so it keeps any value a builder set before throwing.
                // For example, it keeps -1 from FormJournalVoucherBodyFromCreditOrDebitNote, which
                // rethrows.
                strErrorMsg = exp.Message;
                return false;
            }
        }

        /// <summary>
        /// Turns the first line of a credit or debit note into two balancing journal lines and
        /// appends them to lstMapTransBody. One line is for the mapped Code account and one is for
        /// the mapped Book account. On exception it sets -1 and rethrows, unlike
        /// FormDebitOrCreditNoteBodyFromJournals, which returns false.
        /// </summary>
        public bool FormJournalVoucherBodyFromCreditOrDebitNote(IOMappingData objMappingData, Transaction objSrcTransaction, Transaction objMappedTransaction, ref List<TransBody> lstMapTransBody, ref int iErrorNo, ref string strErrorMsg)
        {
            try
            {
                int iAccount = 0;
                int iBook = 0;
                int[] iAccountdetail = null;
                int[] ibookdetail = null;
                if (objSrcTransaction.BodyData[0].Code > 0)
                {
                    // Source ids are translated through objAccountMapping by matching
                    // MappedMasterId and taking the first CurrentMasterId. When there is no match,
                    // the id stays 0.
                    iAccountdetail = objMappingData.objAccountMapping.Where(p => p.MappedMasterId == objSrcTransaction.BodyData[0].Code).Select(p => p.CurrentMasterId).ToArray<int>();
                    if (iAccountdetail != null && iAccountdetail.Count() > 0)
                    {
                        iAccount = iAccountdetail[0];
                    }

                }
                else
                {
                    iAccount = 0;
                }

                if (objSrcTransaction.BodyData[0].Book > 0)
                {
                    ibookdetail = objMappingData.objAccountMapping.Where(p => p.MappedMasterId == objSrcTransaction.BodyData[0].Book).Select(p => p.CurrentMasterId).ToArray<int>();
                    if (ibookdetail != null && ibookdetail.Count() > 0)
                    {
                        iBook = ibookdetail[0];
                    }
                }
                else
                {
                    iBook = 0;
                }
                // The method fails with -3 only when neither side maps. If one side maps, the
                // other line is still written with Code 0.
                if (iAccount <= 0 && iBook <= 0)
                {
                    iErrorNo = -3;
                    strErrorMsg = "msgIONoAccMap";
                    return false;
                }
                decimal[] arrAmount = new decimal[2];
                // Signs follow the note class. Example: a credit note for 500 (or -500, since Abs
                // is taken) gives [-500, 500] on the account line and the reversed [500, -500] on
                // the book line, and a debit note gives the opposite. Any other class leaves both
                // amounts at 0.
                if ((objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Credit)
                {
                    arrAmount[0] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                    arrAmount[1] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                }
                else if ((objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Debit)
                {
                    arrAmount[0] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                    arrAmount[1] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                }
                TransBody objBodyData = new TransBody();
                objBodyData.Code = iAccount;
                // Book is set to the literal 1 on both lines; the mapped book account goes into
                // the second line's Code instead.
                objBodyData.Book = 1;
                objBodyData.OriginalAmounts = arrAmount;
                // On this line, Amounts and OriginalAmounts share the one arrAmount array.
                objBodyData.Amounts = arrAmount;
                objBodyData.DueDate = objSrcTransaction.BodyData[0].DueDate;
                objBodyData.AuthStatus = _AuthStatus.UnAuthorise;
                lstMapTransBody.Add(objBodyData);

                //Second row
                objBodyData = new TransBody();
                objBodyData.Code = iBook;
                objBodyData.Book = 1;
                // Enumerable.Reverse(...).ToArray() makes a new array, so arrAmount keeps its
                // order for the first line. The second line's two amount properties share that new
                // array.
                objBodyData.OriginalAmounts = Enumerable.Reverse(arrAmount).ToArray();
                objBodyData.Amounts = objBodyData.OriginalAmounts;
                objBodyData.DueDate = objSrcTransaction.BodyData[0].DueDate;
                objBodyData.AuthStatus = _AuthStatus.UnAuthorise;
                lstMapTransBody.Add(objBodyData);
                return true;
            }
            catch (Exception Exp)
            {
                iErrorNo = -1;
                strErrorMsg = Exp.Message;
                throw;
            }
        }

        /// <summary>
        /// Turns a journal's first two lines into one credit or debit note line and appends it to
        /// lstMapTransBody. One mapped account goes into Code and the other into Book. It fails
        /// with msgIOInvalidDrCrAcc for fewer than two lines, leaving iErrorNo as it was. It fails
        /// with -3 when neither account maps or on any exception.
        /// </summary>
        public bool FormDebitOrCreditNoteBodyFromJournals(IOMappingData objMappingData, Transaction objSrcTransaction, Transaction objMappedTransaction, ref List<TransBody> lstMapTransBody, ref int iErrorNo, ref string strErrorMsg)
        {
            int iAccount = 0;
            int iBook = 0;
            bool bMappingExists = false;
            try
            {
                if (objSrcTransaction.BodyData.Length < 2)
                {
                    strErrorMsg = "msgIOInvalidDrCrAcc";
                    return false;
                }
                TransBody objBodyData = new TransBody();
                int[] iAccountdetail = null;
                int[] ibookdetail = null;
                if (objSrcTransaction.BodyData[0].Code > 0)
                {
                    iAccountdetail = objMappingData.objAccountMapping.Where(p => p.MappedMasterId == objSrcTransaction.BodyData[0].Code).Select(p => p.CurrentMasterId).ToArray<int>();
                    if (iAccountdetail != null && iAccountdetail.Count() > 0)
                    {
                        iAccount = iAccountdetail[0];
                    }

                }
                else
                {
                    iAccount = 0;
                }
                if (objSrcTransaction.BodyData[1].Code > 0)
                {
                    ibookdetail = objMappingData.objAccountMapping.Where(p => p.MappedMasterId == objSrcTransaction.BodyData[1].Code).Select(p => p.CurrentMasterId).ToArray<int>();
                    if (ibookdetail != null && ibookdetail.Count() > 0)
                    {
                        iBook = ibookdetail[0];
                    }
                }
                else
                {
                    iBook = 0;
                }

                // As in the note-to-journal conversion, the check passes if either mapped id is
                // positive, so one side may still be 0.
                if (iAccount <= 0 && iBook <= 0)
                {
                    iErrorNo = -3;
                    strErrorMsg = "msgIONoAccMap";
                    return false;
                }

                decimal[] arrAmount = new decimal[2];
                int iDrAc = 0;
                int iCrAc = 0;
                // The switch compares the voucher type masked with ClassTypes, as the caller does,
                // so only these class values take the reversing branches and every other journal
                // falls to default.
                switch(objSrcTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes)
                {
                    // For a reversing journal, a positive first-line amount makes iAccount the
                    // debit side, and zero or negative swaps the two. Here the target class only
                    // decides the amount signs; Code and Book are set after the switch.
                    case (int)VoucherClasses.JReversing:
                        if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Credit)
                        {
                            if (objSrcTransaction.BodyData[0].Amounts[0] > decimal.Zero)
                            {
                                iDrAc = iAccount;
                                iCrAc = iBook;
                            }
                            else
                            {
                                iDrAc = iBook;
                                iCrAc = iAccount;
                            }
                            arrAmount[0] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                            arrAmount[1] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                        }
                        else if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Debit)
                        {
                            if (objSrcTransaction.BodyData[0].Amounts[0] > decimal.Zero)
                            {
                                iDrAc = iAccount;
                                iCrAc = iBook;
                            }
                            else
                            {
                                iDrAc = iBook;
                                iCrAc = iAccount;
                            }
                            arrAmount[0] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                            arrAmount[1] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                        }
                        break;
                    // The auto-reversing case uses the opposite test: iAccount is the debit side
                    // only when the first amount is negative. Example: amount 300 into a debit
                    // note gives Dr = iBook, Cr = iAccount and amounts [300, -300].
                    case (int)VoucherClasses.JAutoReversing:
                        if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Credit)
                        {
                            if (objSrcTransaction.BodyData[0].Amounts[0] < decimal.Zero)
                            {
                                iDrAc = iAccount;
                                iCrAc = iBook;
                            }
                            else
                            {
                                iDrAc = iBook;
                                iCrAc = iAccount;
                            }
                            arrAmount[0] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                            arrAmount[1] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                        }
                        else if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Debit)
                        {
                            if (objSrcTransaction.BodyData[0].Amounts[0] < decimal.Zero)
                            {
                                iDrAc = iAccount;
                                iCrAc = iBook;
                            }
                            else
                            {
                                iDrAc = iBook;
                                iCrAc = iAccount;
                            }
                            arrAmount[0] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                            arrAmount[1] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                        }
                        break;
                    // Other journal classes pick the debit and credit sides the same way
                    // JReversing does, but write Code and Book here, and bMappingExists prevents
                    // the later overwrite. Example: a first amount of 200 gives Dr = iAccount, Cr
                    // = iBook. Into a credit note that is Code = iBook, Book = iAccount, amounts
                    // [-200, 200]; into a debit note it is Code = iAccount, Book = iBook, amounts
                    // [200, -200].
                    default:
                        bMappingExists = true;
                        if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Credit)
                        {
                            if (objSrcTransaction.BodyData[0].Amounts[0] > decimal.Zero)
                            {
                                iDrAc = iAccount;
                                iCrAc = iBook;
                            }
                            else
                            {
                                iDrAc = iBook;
                                iCrAc = iAccount;
                            }
                            objBodyData.Code = iCrAc;
                            objBodyData.Book = iDrAc;
                            arrAmount[0] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                            arrAmount[1] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                        }
                        else if ((objMappedTransaction.Header.VoucherType & (int)VoucherClasses.ClassTypes) == (int)VoucherClasses.Debit)
                        {
                            if (objSrcTransaction.BodyData[0].Amounts[0] > decimal.Zero)
                            {
                                iDrAc = iAccount;
                                iCrAc = iBook;
                            }
                            else
                            {
                                iDrAc = iBook;
                                iCrAc = iAccount;
                            }
                            objBodyData.Code = iDrAc;
                            objBodyData.Book = iCrAc;
                            arrAmount[0] = Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                            arrAmount[1] = decimal.MinusOne * Math.Abs(objSrcTransaction.BodyData[0].Amounts[0]);
                        }
                        break;
                }

                // Amounts and OriginalAmounts share arrAmount, and OrigAmount is the absolute
                // value of its first element. If the target is neither credit nor debit, the
                // amounts stay 0, and in the reversing cases Code and Book are 0 as well.
                objBodyData.Amounts = arrAmount;
                objBodyData.OrigAmount = Math.Abs(arrAmount[0]);
                objBodyData.OriginalAmounts = arrAmount;
                // In the reversing cases, Code always receives the debit account and Book the
                // credit account, whatever the target note class.
                if (!bMappingExists)
                {
                    objBodyData.Code = iDrAc;
                    objBodyData.Book = iCrAc;
                }
                // BodyId is zeroed, the due date is taken from the first source line, and the line
                // starts as UnAuthorise.
                objBodyData.BodyId = 0;
                objBodyData.DueDate = objSrcTransaction.BodyData[0].DueDate;
                objBodyData.AuthStatus = _AuthStatus.UnAuthorise;
                lstMapTransBody.Add(objBodyData);
                return true;
            }
            catch (Exception Exp)
            {
                // Errors are reported as -3 with the exception text and a false result, not
                // rethrown.
                iErrorNo = -3;
                strErrorMsg = Exp.Message;
                return false;
            }
        }
        #endregion
    }//Class Ends
}//NameSpace Ends
