/*
 * Saves letters of credit with their supporting documents, marks documents deleted, checks whether
 * an LC number is unique and posts the release of a letter against its invoices. All members share
 * the objDB and objTrans fields. Each public method sets objDB for the company it is given, and
 * the save and the release open a connection and keep their transaction in objTrans. PostRelease
 * relies on ReleaseLCPosting having set both fields before it is called. m_objCalType must be set
 * before saving or releasing, because the current time and the due dates are computed in that
 * calendar. The save and the release run all their writes in one transaction that is rolled back
 * on any failure, while document deletion runs its statements without one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using System.Xml;

namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// The main piece of the letters of credit (the pieces 2–5 are 011's): the state they share and the
    /// contract's members no piece holds: save, the LC number's uniqueness, deleting supporting
    /// documents and the release posting.
    /// </summary>
    public partial class LetterOfCredit : ILetterOfCredit
    {
        #region Private Members
        /// <summary>
        /// Set again by every public method from its company id; the release and its helpers read
        /// it, so it holds the database of the last company used.
        /// </summary>
        private Database objDB = null;
        /// <summary>
        /// The open transaction of the current save or release. PostRelease passes it to the
        /// voucher posting, so the vouchers commit or roll back together with the letter's own
        /// rows.
        /// </summary>
        private DbTransaction objTrans = null;
        /// <summary>
        /// Calendar for the current time stamp in the save and for the due-date arithmetic in the
        /// release; the caller must set it beforehand.
        /// </summary>
        public CalendarType m_objCalType;
        private Utilities objUtilities = null;
        private SecurityLog objSecurityLog = null;
        #endregion

        #region Audit
        /// <summary>Whether the calls write audit entries (tSec_ActionLogs), and the session's log id and source.</summary>
        public bool bAuditLog = false;
        public int iAuditLogId = 0;
        public ActionSource iAuditSource;
        /// <summary>Handed to the posting of the release vouchers (Transactions.bInfPresent).</summary>
        public bool bInfPresent = false;
        #endregion

        /// <summary>
        /// Saves a letter of credit (mCore_LetterOfCredit): a new one (VoucherID 0) is added as created, an
        /// existing one is updated; with its new supporting documents (mCore_LCSupportingDocument) and the
        /// descriptions of those it had. A record received from another location (isServer) keeps its
        /// location and creation stamp and is stamped as received. The letter's id, or -1 with iErrorNo -1
        /// and the message when the save fails (nothing is kept then).
        /// </summary>
        public int SaveLetterOfcreditDetails(int iCompanyId, LetterOfCreditStruct objLetterOfCredit, ref int iErrorNo, ref string strErrorMsg, bool isServer, int iLoginId, int iLanguageID)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // Taken once, so the created, modified and sync stamps written in this save share one
            // value.
            long lNow = new FDateTime().NowLong(m_objCalType);
            using (DbConnection objConn = objDB.CreateConnection())
            {
                objConn.Open();
                objTrans = objConn.BeginTransaction();
                try
                {
                    string strQry;
                    // A positive VoucherID is an existing letter. The update leaves iLocationId,
                    // iCreatedDate and iMarginTransId as stored, and its trailing select returns
                    // the same id, so ExecuteScalar yields the letter id on either path.
                    if (objLetterOfCredit.VoucherID > 0)
                    {
                        strQry = @"update mCore_LetterOfCredit set sVoucherNo=@sVoucherNo, iDate=@iDate, sLCNumber=@sLCNumber, sLCDescription=@sLCDescription,
                            iTransactionType=@iTransactionType, iAccountId=@iAccountId, iIssueingBankId=@iIssueingBankId, iReceivingBankId=@iReceivingBankId,
                            sReceivingBank=@sReceivingBank, iDateOfIssue=@iDateOfIssue, iExpiryDate=@iExpiryDate, iLCTypeId=@iLCTypeId, mLCValue=@mLCValue,
                            iCurrencyId=@iCurrencyId, mExchangeRate=@mExchangeRate, iCreditLimitTypeId=@iCreditLimitTypeId, iRevolvingTypeId=@iRevolvingTypeId,
                            iStatusID=@iStatusID, iAtSightUsanceType=@iAtSightUsanceType, dMarginAmount=@dMarginAmount, iMarginAccount=@iMarginAccount,
                            iNoOfDays=@iNoOfDays, iFATag=@iFATag, bEditedFrom=@bEditedFrom, iModifiedDate=@iModifiedDate, iSyncReceivedDate=@iSyncReceivedDate,
                            iEditingLocation=@iEditingLocation
                            where iLetterOfCreditId=@iLetterOfCreditId; select @iLetterOfCreditId;";
                    }
                    else
                    {
                        // A new letter starts with iMarginTransId 0. Its identity is read back
                        // through SCOPE_IDENTITY, which reports this insert only, not triggers or
                        // other sessions.
                        strQry = @"insert into mCore_LetterOfCredit (sVoucherNo, iDate, sLCNumber, sLCDescription, iTransactionType, iAccountId, iIssueingBankId,
                            iReceivingBankId, sReceivingBank, iDateOfIssue, iExpiryDate, iLCTypeId, mLCValue, iCurrencyId, mExchangeRate, iCreditLimitTypeId,
                            iRevolvingTypeId, iStatusID, iAtSightUsanceType, dMarginAmount, iMarginAccount, iMarginTransId, iNoOfDays, iFATag, iLocationId,
                            bEditedFrom, iCreatedDate, iModifiedDate, iSyncReceivedDate, iEditingLocation)
                            values (@sVoucherNo, @iDate, @sLCNumber, @sLCDescription, @iTransactionType, @iAccountId, @iIssueingBankId,
                            @iReceivingBankId, @sReceivingBank, @iDateOfIssue, @iExpiryDate, @iLCTypeId, @mLCValue, @iCurrencyId, @mExchangeRate, @iCreditLimitTypeId,
                            @iRevolvingTypeId, @iStatusID, @iAtSightUsanceType, @dMarginAmount, @iMarginAccount, 0, @iNoOfDays, @iFATag, @iLocationId,
                            @bEditedFrom, @iCreatedDate, @iModifiedDate, @iSyncReceivedDate, @iEditingLocation); select SCOPE_IDENTITY();";
                    }
                    DbCommand objCmd = objDB.GetSqlStringCommand(strQry);
                    // Added for both statements, but only the update refers to it.
                    objDB.AddInParameter(objCmd, "@iLetterOfCreditId", DbType.Int32, objLetterOfCredit.VoucherID);
                    objDB.AddInParameter(objCmd, "@sVoucherNo", DbType.String, objLetterOfCredit.VoucherNo ?? string.Empty);
                    objDB.AddInParameter(objCmd, "@iDate", DbType.Int32, objLetterOfCredit.Date);
                    objDB.AddInParameter(objCmd, "@sLCNumber", DbType.String, objLetterOfCredit.LCNumber ?? string.Empty);
                    objDB.AddInParameter(objCmd, "@sLCDescription", DbType.String, objLetterOfCredit.LCDescription ?? string.Empty);
                    objDB.AddInParameter(objCmd, "@iTransactionType", DbType.Int16, objLetterOfCredit.TransactionType);
                    objDB.AddInParameter(objCmd, "@iAccountId", DbType.Int32, objLetterOfCredit.IssuedTo);
                    objDB.AddInParameter(objCmd, "@iIssueingBankId", DbType.Int32, objLetterOfCredit.IssuingBank);
                    objDB.AddInParameter(objCmd, "@iReceivingBankId", DbType.Int32, objLetterOfCredit.ReceivingBank);
                    objDB.AddInParameter(objCmd, "@sReceivingBank", DbType.String, objLetterOfCredit.sReceivingBankAccountNumber ?? string.Empty);
                    objDB.AddInParameter(objCmd, "@iDateOfIssue", DbType.Int32, objLetterOfCredit.DateOfIssue);
                    objDB.AddInParameter(objCmd, "@iExpiryDate", DbType.Int32, objLetterOfCredit.Expiry);
                    objDB.AddInParameter(objCmd, "@iLCTypeId", DbType.Int16, objLetterOfCredit.LCType);
                    objDB.AddInParameter(objCmd, "@mLCValue", DbType.Decimal, objLetterOfCredit.LCValue);
                    objDB.AddInParameter(objCmd, "@iCurrencyId", DbType.Int32, objLetterOfCredit.CurrencyID);
                    objDB.AddInParameter(objCmd, "@mExchangeRate", DbType.Double, objLetterOfCredit.ExchangeRate);
                    objDB.AddInParameter(objCmd, "@iCreditLimitTypeId", DbType.Int16, objLetterOfCredit.CreditLimitType);
                    objDB.AddInParameter(objCmd, "@iRevolvingTypeId", DbType.Int16, objLetterOfCredit.RevolvingType);
                    objDB.AddInParameter(objCmd, "@iStatusID", DbType.Int16, objLetterOfCredit.Status);
                    objDB.AddInParameter(objCmd, "@iAtSightUsanceType", DbType.Int16, objLetterOfCredit.AtSightUsanceType);
                    objDB.AddInParameter(objCmd, "@dMarginAmount", DbType.Decimal, objLetterOfCredit.MarginAmount);
                    objDB.AddInParameter(objCmd, "@iMarginAccount", DbType.Int32, objLetterOfCredit.iMarginAccount);
                    objDB.AddInParameter(objCmd, "@iNoOfDays", DbType.Int32, objLetterOfCredit.NoOfDays);
                    objDB.AddInParameter(objCmd, "@iFATag", DbType.Int32, objLetterOfCredit.FATag);
                    objDB.AddInParameter(objCmd, "@iLocationId", DbType.Int32, objLetterOfCredit.LocationId);
                    objDB.AddInParameter(objCmd, "@bEditedFrom", DbType.Boolean, objLetterOfCredit.EditedFrom);
                    // With isServer, the record's own creation and modification stamps are kept
                    // and the sync-received stamp is now. Otherwise creation and modification are
                    // now and the record's sync stamp passes through. On update only the modified
                    // and sync stamps are written.
                    objDB.AddInParameter(objCmd, "@iCreatedDate", DbType.Int64, isServer ? objLetterOfCredit.CreatedDate : lNow);
                    objDB.AddInParameter(objCmd, "@iModifiedDate", DbType.Int64, isServer ? objLetterOfCredit.ModifiedDate : lNow);
                    objDB.AddInParameter(objCmd, "@iSyncReceivedDate", DbType.Int64, isServer ? lNow : objLetterOfCredit.SyncRecDate);
                    objDB.AddInParameter(objCmd, "@iEditingLocation", DbType.Int32, objLetterOfCredit.EditingLocationId);
                    // Convert.ToInt32 handles both the decimal that SCOPE_IDENTITY returns and the
                    // int of the update's select.
                    int iLCId = Convert.ToInt32(objDB.ExecuteScalar(objCmd, objTrans));

                    // A null document list is treated as empty. Each document's statement runs in
                    // the same transaction, so a failing document also undoes the letter's insert
                    // or update.
                    foreach (SupportingDocument objDoc in objLetterOfCredit.SupportingDocument ?? new SupportingDocument[0])
                    {
                        // An existing document keeps its name and data; only its description is
                        // rewritten.
                        if (objDoc.SupportingDocID > 0)
                        {
                            objCmd = objDB.GetSqlStringCommand("update mCore_LCSupportingDocument set sDescription=@sDescription where iLCSupportingDocumentId=@iDocId");
                            objDB.AddInParameter(objCmd, "@iDocId", DbType.Int32, objDoc.SupportingDocID);
                        }
                        else
                        {
                            objCmd = objDB.GetSqlStringCommand(@"insert into mCore_LCSupportingDocument (iLetterOfCreditId, sDocumentName, biDocumentData, sDescription, bMarkDeleted)
                                values (@iLetterOfCreditId, @sDocumentName, @biDocumentData, @sDescription, 0)");
                            objDB.AddInParameter(objCmd, "@iLetterOfCreditId", DbType.Int32, iLCId);
                            objDB.AddInParameter(objCmd, "@sDocumentName", DbType.String, objDoc.DocumentData == null ? string.Empty : objDoc.DocumentData.FileName ?? string.Empty);
                            // A document without file data is stored with a NULL blob; one with no
                            // DocumentData at all also gets an empty name.
                            objDB.AddInParameter(objCmd, "@biDocumentData", DbType.Binary, objDoc.DocumentData == null || objDoc.DocumentData.FileData == null ? (object)DBNull.Value : objDoc.DocumentData.FileData);
                        }
                        // Added after the branch because both statements take the description.
                        objDB.AddInParameter(objCmd, "@sDescription", DbType.String, objDoc.Description ?? string.Empty);
                        objDB.ExecuteNonQuery(objCmd, objTrans);
                    }
                    objTrans.Commit();
                    return iLCId;
                }
                catch (Exception ex)
                {
                    // Rolls back the letter and every document written so far. iErrorNo and
                    // strErrorMsg are touched only on failure, so the caller should initialise
                    // them.
                    objTrans.Rollback();
                    iErrorNo = -1;
                    strErrorMsg = ex.Message;
                    return -1;
                }
            }
        }

        /// <summary>
        /// Marks the given supporting documents (ids comma separated) deleted (bMarkDeleted) and returns them
        /// as they were; bStatus tells whether the marking went through (strErrorMsg the failure).
        /// </summary>
        public List<SupportingDocument> DeleteLCSupportedDocument(int iCompanyId, int iLocId, string strLOCDocIds, ref bool bStatus, ref string strErrorMsg)
        {
            List<SupportingDocument> lstDocs = new List<SupportingDocument>();
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // One command serves both the select and the update, carrying one Int32 parameter
                // per id. Its text is set once the parameter names are known.
                DbCommand objCmd = objDB.GetSqlStringCommand(string.Empty);
                List<string> lstParams = new List<string>();
                // Example: "12, 15," gives @iDoc0 = 12 and @iDoc1 = 15 and the list
                // "@iDoc0,@iDoc1"; the empty tail is dropped and the spaces are trimmed. Only
                // parameter names enter the SQL text. A non-numeric id throws here and ends in the
                // catch with bStatus false.
                foreach (string strId in (strLOCDocIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string strParam = "@iDoc" + lstParams.Count;
                    objDB.AddInParameter(objCmd, strParam, DbType.Int32, Convert.ToInt32(strId.Trim()));
                    lstParams.Add(strParam);
                }
                // Set before any statement runs. An empty or null id list returns at once with
                // bStatus true and an empty list.
                bStatus = true;
                if (lstParams.Count == 0)
                    return lstDocs;
                string strIn = string.Join(",", lstParams);
                objCmd.CommandText = "select iLCSupportingDocumentId, sDocumentName, biDocumentData, sDescription from mCore_LCSupportingDocument where iLCSupportingDocumentId in (" + strIn + ")";
                // The documents are read before the update, so the caller gets their name, data
                // and description. Ids that match no row are simply absent from the list.
                using (IDataReader objReader = objDB.ExecuteReader(objCmd))
                {
                    while (objReader.Read())
                    {
                        lstDocs.Add(new SupportingDocument
                        {
                            SupportingDocID = Convert.ToInt32(objReader["iLCSupportingDocumentId"]),
                            DocumentData = new DocumentData
                            {
                                FileName = Convert.ToString(objReader["sDocumentName"]),
                                FileData = objReader["biDocumentData"] == DBNull.Value ? null : (byte[])objReader["biDocumentData"]
                            },
                            Description = Convert.ToString(objReader["sDescription"])
                        });
                    }
                }
                objCmd.CommandText = "update mCore_LCSupportingDocument set bMarkDeleted = 1 where iLCSupportingDocumentId in (" + strIn + ")";
                // Runs outside any transaction. If it throws, the documents already read are still
                // returned, with bStatus false and the message.
                objDB.ExecuteNonQuery(objCmd);
            }
            catch (Exception ex)
            {
                bStatus = false;
                strErrorMsg = ex.Message;
            }
            return lstDocs;
        }

        /// <summary>
        /// Whether no letter of credit (other than deleted ones) already has this LC number.
        /// </summary>
        public bool CheckUniqueLCNumber(int iCompanyId, string strLCNumber, int iLocId)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // A null number is looked up as the empty string, and the result is true only when the
            // count is zero.
            DbCommand objCmd = objDB.GetSqlStringCommand("select count(*) from mCore_LetterOfCredit where iStatusID<>5 and sLCNumber = @sLCNumber");
            objDB.AddInParameter(objCmd, "@sLCNumber", DbType.String, strLCNumber ?? string.Empty);
            return Convert.ToInt32(objDB.ExecuteScalar(objCmd)) == 0;
        }

        /// <summary>
        /// Releases a letter of credit against its selected invoices (LCVoucherDetails.bSelected): one voucher
        /// of iPaymentType pays their value (in the letter's currency) to the party from the issuing bank, or
        /// from the acceptance account when the release is by acceptance (due iCreditDays after the release);
        /// the part the bank lends on a trust receipt (dTRAmount) comes from the TR account, and a post-dated
        /// voucher repays it from the bank TRNOfDays after the release. The release's details and the vouchers'
        /// ids go to tCore_LCPostingDetails and the letter becomes released, all in one database transaction.
        /// The posted vouchers (id the transaction id, name the voucher number); empty with iErrorNo -1 and
        /// the message when nothing is selected or a posting fails.
        /// </summary>
        public List<IdNamePair> ReleaseLCPosting(LetterOfCreditStruct objLC, int iCompanyId, ref int iErrorNo, ref string strErrorMsg, int iLoginId, int iLanguageId, int iPaymentType, int iCreditDays)
        {
            List<IdNamePair> lstPosted = new List<IdNamePair>();
            // Only invoices flagged bSelected take part; a null detail list counts as none
            // selected.
            LCVoucherDetails[] arrSelected = (objLC.LCVoucherDetails ?? new LCVoucherDetails[0]).Where(p => p.bSelected).ToArray();
            if (arrSelected.Length == 0 || objLC.lstLCReleaseDetails == null || objLC.lstLCReleaseDetails.Length == 0)
            {
                iErrorNo = -1;
                strErrorMsg = "Select the invoices to release";
                return lstPosted;
            }
            // Only the first release detail is used.
            LCReleaseDetails objRelease = objLC.lstLCReleaseDetails[0];
            // Each invoice value is converted with the current culture's number format. Example:
            // selected invoices of 600 and 400 give dAmount 1000.
            decimal dAmount = arrSelected.Sum(p => Convert.ToDecimal(p.InvoiceValue, System.Globalization.CultureInfo.CurrentCulture));
            // The trust-receipt part is capped at the released total, and a non-positive value
            // means none. With dAmount 1000, a dTRAmount of 300 stays 300, 1500 becomes 1000 and
            // -50 becomes 0.
            decimal dTRAmount = objRelease.dTRAmount > 0 ? Math.Min(objRelease.dTRAmount, dAmount) : 0;
            // A positive acceptance account switches the source of the non-TR part from the
            // issuing bank to that account and gives the rows a due date.
            bool bAcceptance = objRelease.iAcceptanceAccountId > 0;
            int iFromAccount = bAcceptance ? objRelease.iAcceptanceAccountId : objLC.IssuingBank;
            // Example: for a release on day D with iCreditDays 90, the due date is D plus 90 days
            // in m_objCalType. Without acceptance it is 0, which also leaves the rows' due-date
            // flag false.
            int iDueDate = bAcceptance ? (int)new Date(objRelease.iReleasedDate, m_objCalType).Add(iCreditDays, DateAdd.Day) : 0;
            // The remark quotes the first selected invoice's number. It is prefixed "PO No:" when
            // the high byte of that invoice's voucher type is 0x0A, and "PV No:" otherwise.
            string strRemarks = ((arrSelected[0].iVouchertype & 0xFF00) == 0x0A00 ? "PO No:" : "PV No:") + arrSelected[0].InvoiceNo;

            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // The payment type's voucher fields are read once and reused for the headers and lines
            // of both vouchers.
            VWVoucherFields[] arrFields = new VoucherWiz().GetDocFields(iPaymentType, iCompanyId, iLoginId, iLanguageId);
            Focus.Transactions.BL.Transactions objTransactions = new Focus.Transactions.BL.Transactions();
            objTransactions.bInfPresent = bInfPresent;
            using (DbConnection objConn = objDB.CreateConnection())
            {
                objConn.Open();
                // Stored in the field because PostRelease reads objDB and objTrans, so the
                // postings of both vouchers join this transaction.
                objTrans = objConn.BeginTransaction();
                try
                {
                    List<TransBody> lstBody = new List<TransBody>();
                    // Continuing the example, 700 comes from iFromAccount and 300 from the TR
                    // account, both paid to the party in one voucher. When dTRAmount equals
                    // dAmount, the first set of rows is skipped.
                    if (dAmount - dTRAmount > 0)
                        lstBody.AddRange(ReleaseRows(iPaymentType, objLC.IssuedTo, iFromAccount, dAmount - dTRAmount, iDueDate, objRelease.iReleasedDate, objLC));
                    if (dTRAmount > 0)
                        lstBody.AddRange(ReleaseRows(iPaymentType, objLC.IssuedTo, objRelease.iTRAccountId, dTRAmount, iDueDate, objRelease.iReleasedDate, objLC));
                    // A result of 0 means the voucher was refused; the posting's error text comes
                    // back through strErrorMsg.
                    long lPayTransId = PostRelease(objTransactions, iPaymentType, lstBody, objRelease.iReleasedDate, objLC, arrFields, strRemarks, iCompanyId, iLoginId, lstPosted, ref strErrorMsg);
                    if (lPayTransId == 0)
                    {
                        objTrans.Rollback();
                        iErrorNo = -1;
                        // A fresh list is returned so the caller never sees vouchers that the
                        // rollback undid; at the second failure lstPosted already holds the first
                        // voucher.
                        return new List<IdNamePair>();
                    }
                    long lTRPDCTransId = 0;
                    if (dTRAmount > 0)
                    {
                        // The repayment voucher is dated on its own due date, the release date
                        // plus TRNOfDays, and moves dTRAmount from the issuing bank to the TR
                        // account.
                        int iTRDueDate = (int)new Date(objRelease.iReleasedDate, m_objCalType).Add(objRelease.TRNOfDays, DateAdd.Day);
                        lTRPDCTransId = PostRelease(objTransactions, iPaymentType, ReleaseRows(iPaymentType, objRelease.iTRAccountId, objLC.IssuingBank, dTRAmount, iTRDueDate, iTRDueDate, objLC),
                            iTRDueDate, objLC, arrFields, strRemarks, iCompanyId, iLoginId, lstPosted, ref strErrorMsg);
                        if (lTRPDCTransId == 0)
                        {
                            objTrans.Rollback();
                            iErrorNo = -1;
                            return new List<IdNamePair>();
                        }
                    }

                    // The delete leaves at most one posting row per letter, so a repeated release
                    // replaces the earlier details. The acceptance PDC and interest transaction
                    // ids start at 0.
                    DbCommand objCmd = objDB.GetSqlStringCommand(@"delete from tCore_LCPostingDetails where iLCId=@iLCId;
                        insert into tCore_LCPostingDetails (iLCId, iPurOrSalTransId, iPostingTypeId, iReleasedDate, sBLNo, iTRAccountId, dTRAmount, iAcceptanceAccountId,
                        iNoOfDays, sTRReferenceNo, iPayOrRecTransId, iTRPayOrRecTransId, iTRPDCTransId, iAcceptancePayOrRecTransId, iAcceptancePDCTransId, iAcceptanceDueDate,
                        iTRNOOfDays, iInterestAccount, dInterestRate, iPostingFrequency, iInterestCal, iInterestTransId)
                        values (@iLCId, @iPurOrSalTransId, @iPostingTypeId, @iReleasedDate, @sBLNo, @iTRAccountId, @dTRAmount, @iAcceptanceAccountId,
                        @iNoOfDays, @sTRReferenceNo, @iPayOrRecTransId, @iTRPayOrRecTransId, @iTRPDCTransId, @iAcceptancePayOrRecTransId, 0, @iAcceptanceDueDate,
                        @iTRNOOfDays, @iInterestAccount, @dInterestRate, @iPostingFrequency, @iInterestCal, 0);
                        update mCore_LetterOfCredit set iStatusID=@iStatusID where iLetterOfCreditId=@iLCId;");
                    objDB.AddInParameter(objCmd, "@iLCId", DbType.Int32, objLC.VoucherID);
                    // The release is tied to the first selected invoice's transaction even when
                    // several invoices are selected.
                    objDB.AddInParameter(objCmd, "@iPurOrSalTransId", DbType.Int64, arrSelected[0].iVoucherTransId);
                    objDB.AddInParameter(objCmd, "@iPostingTypeId", DbType.Int32, objRelease.iPostingTypeId);
                    objDB.AddInParameter(objCmd, "@iReleasedDate", DbType.Int32, objRelease.iReleasedDate);
                    objDB.AddInParameter(objCmd, "@sBLNo", DbType.String, objRelease.sBLNo ?? string.Empty);
                    objDB.AddInParameter(objCmd, "@iTRAccountId", DbType.Int32, objRelease.iTRAccountId);
                    objDB.AddInParameter(objCmd, "@dTRAmount", DbType.Decimal, dTRAmount);
                    objDB.AddInParameter(objCmd, "@iAcceptanceAccountId", DbType.Int32, objRelease.iAcceptanceAccountId);
                    objDB.AddInParameter(objCmd, "@iNoOfDays", DbType.Int32, objRelease.iNoOfDays);
                    objDB.AddInParameter(objCmd, "@sTRReferenceNo", DbType.String, objRelease.sTRReferenceNo ?? string.Empty);
                    // The single payment voucher id goes under the acceptance column when released
                    // by acceptance and under the plain column otherwise. It also goes under the
                    // TR column when a TR part exists, because the TR rows sit in that same
                    // voucher.
                    objDB.AddInParameter(objCmd, "@iPayOrRecTransId", DbType.Int64, bAcceptance ? 0 : lPayTransId);
                    objDB.AddInParameter(objCmd, "@iTRPayOrRecTransId", DbType.Int64, dTRAmount > 0 ? lPayTransId : 0);
                    objDB.AddInParameter(objCmd, "@iTRPDCTransId", DbType.Int64, lTRPDCTransId);
                    objDB.AddInParameter(objCmd, "@iAcceptancePayOrRecTransId", DbType.Int64, bAcceptance ? lPayTransId : 0);
                    objDB.AddInParameter(objCmd, "@iAcceptanceDueDate", DbType.Int32, iDueDate);
                    objDB.AddInParameter(objCmd, "@iTRNOOfDays", DbType.Int32, objRelease.TRNOfDays);
                    objDB.AddInParameter(objCmd, "@iInterestAccount", DbType.Int32, objRelease.iInterestAccount);
                    objDB.AddInParameter(objCmd, "@dInterestRate", DbType.Decimal, objRelease.dInterestRate);
                    objDB.AddInParameter(objCmd, "@iPostingFrequency", DbType.Int16, objRelease.iPostingFrequency);
                    objDB.AddInParameter(objCmd, "@iInterestCal", DbType.Int16, objRelease.iInterestCal);
                    // Written in the same batch and transaction as the posting row, so the letter
                    // is marked released only when every voucher has posted.
                    objDB.AddInParameter(objCmd, "@iStatusID", DbType.Int16, (short)LCStatus.Released);
                    objDB.ExecuteNonQuery(objCmd, objTrans);
                    objTrans.Commit();
                    return lstPosted;
                }
                catch (Exception ex)
                {
                    // Reached by an exception from either posting or from the SQL batch; the
                    // rollback also undoes vouchers already posted in this transaction.
                    objTrans.Rollback();
                    iErrorNo = -1;
                    strErrorMsg = ex.Message;
                    return new List<IdNamePair>();
                }
            }
        }

        /// <summary>
        /// The rows that move dAmount from iFrom to iTo in a voucher of iVoucherType, as the interest posting
        /// builds them: a payment (0x1300) takes one row (the account paid, the bank in its book), other types
        /// two rows against each other.
        /// </summary>
        private List<TransBody> ReleaseRows(int iVoucherType, int iTo, int iFrom, decimal dAmount, int iDueDate, int iDate, LetterOfCreditStruct objLC)
        {
            List<TransBody> lstBody = new List<TransBody>();
            // The high byte of the voucher type selects the layout. For 0x1300, a single row
            // carries the negated amount, with iTo as its account and iFrom as the second
            // argument. Otherwise iFrom gets +dAmount and iTo gets -dAmount, both with 1 as the
            // second argument. Every row uses the letter's FA tag, currency and exchange rate, and
            // its boolean is true only when iDueDate is positive.
            if ((iVoucherType & 0xFF00) == 0x1300)
            {
                lstBody.Add(FillReleaseLCBody(iTo, iFrom, -dAmount, objLC.FATag, 0, iDueDate > 0, iDueDate, iDate, objLC.CurrencyID, Convert.ToDecimal(objLC.ExchangeRate)));
            }
            else
            {
                lstBody.Add(FillReleaseLCBody(iFrom, 1, dAmount, objLC.FATag, 0, iDueDate > 0, iDueDate, iDate, objLC.CurrencyID, Convert.ToDecimal(objLC.ExchangeRate)));
                lstBody.Add(FillReleaseLCBody(iTo, 1, -dAmount, objLC.FATag, 0, iDueDate > 0, iDueDate, iDate, objLC.CurrencyID, Convert.ToDecimal(objLC.ExchangeRate)));
            }
            return lstBody;
        }

        /// <summary>
        /// Posts one release voucher (header and narrations as the interest posting fills them) in the open
        /// database transaction and adds it to lstPosted; its first transaction id, or 0 when it is refused.
        /// </summary>
        private long PostRelease(Focus.Transactions.BL.Transactions objTransactions, int iVoucherType, List<TransBody> lstBody, int iDate, LetterOfCreditStruct objLC,
            VWVoucherFields[] arrFields, string strRemarks, int iCompanyId, int iLoginId, List<IdNamePair> lstPosted, ref string strErrorMsg)
        {
            Transaction objTransaction = new Transaction();
            objTransaction.Header = FillReleaseLCHeader(iVoucherType, iDate, objLC.LCType, iLoginId, objLC.VoucherID);
            objTransaction.BodyData = lstBody.ToArray();
            objTransaction.HeaderExtra = FillReleaseLCHeaderExtra(iVoucherType, "LC Release", arrFields, strRemarks);
            // Every line gets the same narration fields and an empty sales block.
            foreach (TransBody objBody in objTransaction.BodyData)
            {
                objBody.BodyExtra = FillReleaseLCBodyExtra(iVoucherType, "LC Release", arrFields, strRemarks);
                objBody.Sales = new TransSales();
            }
            // Posted through the shared objDB and objTrans, so nothing is committed until
            // ReleaseLCPosting commits.
            VoucherPostStatus objStatus = objTransactions.PostVoucherWithTrans(objTransaction, 0, iCompanyId, iLoginId, ref strErrorMsg, false, false, objDB, objTrans);
            if (objStatus == null || !objStatus.Posted)
                return 0;
            // The ID keeps only the low 31 bits of the transaction id, so the cast to int cannot
            // turn negative; for example, 4294967301 becomes 5. Tag carries the full value.
            lstPosted.Add(new IdNamePair { ID = (int)(objStatus.TransIds[0] & int.MaxValue), Name = objStatus.VoucherNo, Tag = objStatus.TransIds[0] });
            // Only the voucher's first transaction id is returned, and that is the id
            // ReleaseLCPosting stores in the posting details.
            return objStatus.TransIds[0];
        }

        /// <summary>
        /// Writes an element holding the given text (the masters' export the letters of credit carry along).
        /// </summary>
        private void WriteXMLLine(ref XmlWriter objWriter, string strElement, string strValue)
        {
            // A null value is written as an empty element rather than left out, so the element is
            // always present.
            objWriter.WriteElementString(strElement, strValue ?? string.Empty);
        }
    }
}
