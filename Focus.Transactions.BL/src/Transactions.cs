/*
 * Posts, loads and deletes vouchers stored in year-suffixed tables: a header, data rows, inventory
 * rows, links and an audit log, all named by the company's year id. Posting runs from PostVoucher
 * or PostVoucherFromWeb into PostVoucherWithTrans. That method validates the voucher, uses the
 * caller's database transaction or opens its own, and hands off to PostInto. PostInto writes the
 * header, then for each row its data row, inventory row and links, then QC requisitions and the
 * audit row, and it signals failure through a status with Posted false, which the wrapper turns
 * into a rollback. Deletes go through DeleteRows, which clears child tables before tCore_Data
 * because their filters read tCore_Data. Loads rebuild a Transaction from the same tables after
 * HeaderIdOf finds the header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Saves, loads and deletes vouchers (the business logic behind ITransaction). A voucher is a
    /// header row (tCore_Header_{year}), its body rows (tCore_Data_{year}: Code debited and Book
    /// credited with Amounts[0]; a row of one account has Book 0 and a signed amount, debit
    /// positive), the inventory part of a row
    /// (tCore_Indta_{year}) and its links to base documents (tCore_Links_{year}).
    /// </summary>
    public partial class Transactions : ITransaction
    {
        /// <summary>
        /// Signature of VoucherSaved; the event args carry the posted Transaction and the
        /// VoucherPostStatus PostInto returned.
        /// </summary>
        public delegate void VoucherSavedEventHandler(object sender, VoucherSavedEventArgs e);

        /// <summary>
        /// Raised after a voucher whose header asks to be saved in a thread (Flags.SaveInThread)
        /// has been posted.
        /// </summary>
        public event VoucherSavedEventHandler VoucherSaved;

        /// <summary>The calendar type dates are shown in (set by the service from the session).</summary>
        public CalendarType m_objCalType;

        /// <summary>
        /// Set by callers that build a voucher in code: the header flags (UpdateInv, UpdateFA) are
        /// already set as they mean them. When false, PostVoucher reads the voucher type first and
        /// refuses a type that is not defined.
        /// </summary>
        public bool bInfPresent;

        #region helpers

        private static string Year(int iCompId)
        {
            return FConvert.GetYearId(iCompId).ToString();
        }

        /// <summary>
        /// Current time in the integer form the time columns hold; it is used for created and
        /// modified times and for a header posted with Time 0.
        /// </summary>
        private static int NowTime()
        {
            return Time.Now.Value;
        }

        #endregion

        #region Post

        /// <summary>
        /// Passes no database or transaction, so the voucher is committed or rolled back in its own
        /// transaction before this returns; both sync flags are passed on.
        /// </summary>
        public VoucherPostStatus PostVoucher(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError, bool bPostFromSync = false, bool bSyncServer = false, int iViewId = 0)
        {
            return PostVoucherWithTrans(objTrans, iLogId, iCompId, iLoginId, ref strError, bPostFromSync, bSyncServer, null, null);
        }

        /// <summary>
        /// Posts a voucher that comes from the web (or not, bFromWeb) as PostVoucher does.
        /// </summary>
        public VoucherPostStatus PostVoucherFromWeb(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError, bool bPostFromSync, bool bSyncServer, bool bFromWeb, string strSessionId)
        {
            // A null transaction or header passes through unchanged and is refused by validation;
            // Flags is created here only so that FromWeb can be recorded.
            if (objTrans != null && objTrans.Header != null)
            {
                if (objTrans.Header.Flags == null)
                {
                    objTrans.Header.Flags = new VoucherFlags();
                }
                objTrans.Header.Flags.FromWeb = bFromWeb;
            }
            return PostVoucherWithTrans(objTrans, iLogId, iCompId, iLoginId, ref strError, bPostFromSync, bSyncServer, null, null);
        }

        /// <summary>
        /// Posts the voucher inside the caller's database transaction when one is given (nothing is
        /// committed here then), else in its own, committed when the voucher is posted.
        /// </summary>
        public VoucherPostStatus PostVoucherWithTrans(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError, bool bPostFromSync, bool bSyncServer, Database objDb = null, DbTransaction objTran = null)
        {
            // Stored on the instance before validation, so they hold these values even when the
            // post is refused.
            m_iCompId = iCompId;
            m_iLogId = iLogId;
            // A refusal here returns an empty status with strError set, before any connection is
            // opened.
            string strInvalid = ValidateVoucher(objTrans);
            if (strInvalid != null)
            {
                strError = strInvalid;
                return new VoucherPostStatus();
            }
            // With a caller's transaction, the caller commits or rolls back, and VoucherSaved is
            // not raised on this path.
            if (objTran != null)
            {
                return PostInto(objTrans, iLogId, iCompId, iLoginId, ref strError, objDb ?? DatabaseWrapper.GetDatabase(iCompId), objTran);
            }
            objDb = objDb ?? DatabaseWrapper.GetDatabase(iCompId);
            using (DbConnection objCon = objDb.CreateConnection())
            {
                objCon.Open();
                // Every write for the voucher, including QC requisitions and the audit row, runs
                // in this one transaction, so a failing row or QC check leaves no header behind.
                DbTransaction objOwnTran = objCon.BeginTransaction();
                VoucherPostStatus objStatus = PostInto(objTrans, iLogId, iCompId, iLoginId, ref strError, objDb, objOwnTran);
                // PostInto reports the failures it checks or catches through Posted rather than by
                // throwing, so this branch is where such a failure becomes a rollback.
                if (objStatus.Posted)
                {
                    objOwnTran.Commit();
                }
                else
                {
                    objOwnTran.Rollback();
                }
                // Raised only after the commit and only when the header's Flags asks for it;
                // handlers see the header id and the body ids that PostInto wrote back onto
                // objTrans.
                if (objStatus.Posted && objTrans.Header.Flags != null && objTrans.Header.Flags.SaveInThread && VoucherSaved != null)
                {
                    VoucherSaved(this, new VoucherSavedEventArgs(objTrans, objStatus));
                }
                return objStatus;
            }
        }

        /// <summary>
        /// Same as PostVoucher with both sync flags false.
        /// </summary>
        public VoucherPostStatus PostLinkVoucher(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError)
        {
            return PostVoucher(objTrans, iLogId, iCompId, iLoginId, ref strError, false, false, 0);
        }

        /// <summary>
        /// Writes the voucher in the given database transaction. A voucher with a header id and
        /// Flags.Editing replaces the rows of that voucher; any other is saved as new, under its
        /// DocNo or, when that is empty, the series' next number.
        /// </summary>
        private VoucherPostStatus PostInto(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError, Database objDb, DbTransaction objTran)
        {
            VoucherPostStatus objStatus = new VoucherPostStatus();
            string strMsg = ValidateVoucher(objTrans);
            // Unless bInfPresent is set, the voucher type must have a row in cCore_Vouchers_0;
            // this read runs inside objTran like every write below.
            if (strMsg == null && !bInfPresent && ToInt(Scalar(objDb, objTran, "select count(*) from cCore_Vouchers_0 where iVoucherType = @p0", objTrans.Header.VoucherType)) == 0)
            {
                strMsg = "Voucher type " + objTrans.Header.VoucherType + " is not defined";
            }
            // Failures checked before the try return here with strError set and the status as
            // constructed.
            if (strMsg != null)
            {
                strError = strMsg;
                return objStatus;
            }
            try
            {
                string y = Year(iCompId);
                TransHeader objHeader = objTrans.Header;
                VoucherFlags objFlags = objHeader.Flags ?? new VoucherFlags();
                int iDate = objHeader.Date;
                // A header Time of 0 means now; the value chosen is also returned as SavedTime.
                int iTime = objHeader.Time != 0 ? objHeader.Time : NowTime();
                // Created and modified dates are always today, whatever the voucher's own Date is.
                int iToday = Date.DateToInt(DateTime.Today);
                int iHeaderId = objHeader.HeaderId;
                // Both conditions are needed. A header id without Editing saves a new voucher, and
                // HeaderId is replaced by the new id at the end; so a reloaded voucher posted
                // again without Editing is refused as a duplicate number unless its DocNo is
                // changed or cleared.
                bool bEdit = iHeaderId > 0 && objFlags.Editing;
                if (bEdit)
                {
                    // The old data rows, their inventory rows and links go first. The header row
                    // is updated in place, so iHeaderId and its created fields stay, and all rows
                    // are inserted again below with new body and transaction ids.
                    DeleteRows(objDb, objTran, iHeaderId, y);
                    Execute(objDb, objTran, "update tCore_Header_" + y + " set iDate = @p1, iTime = @p2, sVoucherNo = @p3, iModifiedBy = @p4, iModifiedDate = @p5, iModifiedTime = @p6, bSuspended = @p7, bUpdateStocks = @p8, bUpdateFA = @p9, iAuthStatus = @p10 where iHeaderId = @p0",
                        iHeaderId, iDate, iTime, objHeader.DocNo, iLoginId, iToday, NowTime(), objFlags.Suspended, objFlags.UpdateInv, objFlags.UpdateFA, objFlags.Approved ? 1 : 0);
                }
                else
                {
                    // An empty number takes the value NextVoucherNo gives inside the same
                    // transaction; a given number must not already exist for this voucher type in
                    // this year's table.
                    if (string.IsNullOrEmpty(objHeader.DocNo))
                    {
                        objHeader.DocNo = NextVoucherNo(objDb, objTran, objHeader.VoucherType, null, iCompId);
                    }
                    else if (ToInt(Scalar(objDb, objTran, "select count(*) from tCore_Header_" + y + " where iVoucherType = @p0 and sVoucherNo = @p1", objHeader.VoucherType, objHeader.DocNo)) > 0)
                    {
                        strError = "Voucher number " + objHeader.DocNo + " already exists";
                        return objStatus;
                    }
                    // The insert returns the generated id through OUTPUT. The created and modified
                    // columns get the same values because @p4 to @p6 are reused, and bCancelled
                    // and iPrintCount start at 0.
                    iHeaderId = ToInt(Scalar(objDb, objTran, "insert into tCore_Header_" + y + " (iVoucherType, sVoucherNo, iDate, iTime, iCreatedBy, iCreatedDate, iCreatedTime, iModifiedBy, iModifiedDate, iModifiedTime, bSuspended, bCancelled, bUpdateStocks, bUpdateFA, iAuthStatus, iPrintCount) output inserted.iHeaderId values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p4, @p5, @p6, @p7, 0, @p8, @p9, @p10, 0)",
                        objHeader.VoucherType, objHeader.DocNo, iDate, iTime, iLoginId, iToday, NowTime(), objFlags.Suspended, objFlags.UpdateInv, objFlags.UpdateFA, objFlags.Approved ? 1 : 0));
                }
                List<int> lstBodyIds = new List<int>();
                List<long> lstTransIds = new List<long>();
                // Rows are numbered 1, 2, 3 in BodyData order through ++iSeq; the rows' own
                // Sequence values are not read, and LoadVoucherById orders by this column.
                short iSeq = 0;
                foreach (TransBody objBody in objTrans.BodyData)
                {
                    // The [0] entries are used whenever the arrays have any entry, even a zero;
                    // the fallbacks cover only null or empty arrays. For example, OriginalAmounts
                    // null, OrigAmount 50 and Amounts {100, -100} store mAmount1 100 and mAmount2
                    // 50.
                    decimal dOrig = objBody.OriginalAmounts != null && objBody.OriginalAmounts.Length > 0 ? objBody.OriginalAmounts[0] : objBody.OrigAmount;
                    decimal dAmount = objBody.Amounts != null && objBody.Amounts.Length > 0 ? objBody.Amounts[0] : dOrig;
                    DataTable dtIds = Table(objDb, objTran, "insert into tCore_Data_" + y + " (iHeaderId, iSequence, iBookNo, iCode, iFaTag, iInvTag, iCurrencyId, fExchangeRate, mAmount1, mAmount2, iDueDate, bSuspendUpdateFA, bSuspendUpdateStocks) output inserted.iBodyId, inserted.iTransactionId values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
                        iHeaderId, ++iSeq, objBody.Book, objBody.Code, objBody.FATag, objBody.InvTag, objBody.CurrencyId, objBody.ExchangeRate, dAmount, dOrig, objBody.DueDate,
                        objBody.Flags != null && objBody.Flags.SuspendFA, objBody.Flags != null && objBody.Flags.SuspendInv);
                    // The generated ids are written back onto the row object, so the caller's
                    // Transaction, the QC step below and VoucherSaved handlers all see them.
                    objBody.BodyId = ToInt(dtIds.Rows[0]["iBodyId"]);
                    objBody.TransactionId = Convert.ToInt64(dtIds.Rows[0]["iTransactionId"]);
                    lstBodyIds.Add(objBody.BodyId);
                    lstTransIds.Add(objBody.TransactionId);
                    // Only product rows get an inventory row. A BaseQuantity of 0 stores the
                    // entered Quantity, so Quantity 5 with BaseQuantity 0 writes 5 to both
                    // quantity columns.
                    if (objBody.Sales != null && objBody.Sales.Product > 0)
                    {
                        Execute(objDb, objTran, "insert into tCore_Indta_" + y + " (iBodyId, iProduct, iUnit, fQuantity, fQuantityInBase, mRate, mGross, mStockValue) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                            objBody.BodyId, objBody.Sales.Product, objBody.Sales.Unit, objBody.Sales.Quantity, objBody.Sales.BaseQuantity != 0 ? objBody.Sales.BaseQuantity : objBody.Sales.Quantity,
                            objBody.Sales.Rate, objBody.Sales.Gross, objBody.Sales.StockValue);
                    }
                    if (objBody.Links != null)
                    {
                        foreach (DataLink objLink in objBody.Links)
                        {
                            // Each link hangs off the row's new transaction id and is inserted
                            // with bBase 0 and bClosed 0.
                            Execute(objDb, objTran, "insert into tCore_Links_" + y + " (iTransactionId, iRefId, iLinkId, iVoucherType, fValue, bBase, bClosed) values (@p0, @p1, @p2, @p3, @p4, 0, 0)",
                                objBody.TransactionId, objLink.RefId, objLink.LinkId, objLink.VoucherType, objLink.UsedValue);
                        }
                    }
                }
                // A new voucher of a type with QC on raises a QC requisition for each product line
                // in the voucher's transaction; one that fails fails the save (QC_Inspection_Error).
                if (!bEdit && LoadQCEnabledVocherTypes(iCompId).Contains(objHeader.VoucherType))
                {
                    QC objQC = new QC();
                    for (int i = 0; i < objTrans.BodyData.Length; i++)
                    {
                        TransBody objLine = objTrans.BodyData[i];
                        // Runs after every row has been inserted, so each line's TransactionId is
                        // already the saved one; the whole BodyData, the header and the row index
                        // are passed along.
                        if (objLine.Sales != null && objLine.Sales.Product > 0 && !objQC.SaveRequistionOnVoucherSave(objHeader.VoucherType, objHeader.DocNo, objLine.TransactionId,
                            objLine.Sales.Product, Convert.ToDecimal(objLine.Sales.Quantity), iDate, objDb, objTran, iCompId, objTrans.BodyData, objHeader, i).bResult)
                        {
                            // Messages is set but strError is not, and Posted stays unset, so the
                            // own-transaction wrapper rolls back everything written so far.
                            objStatus.Messages = new[] { MessagesToUI.QC_Inspection_Error };
                            return objStatus;
                        }
                    }
                }
                // Written back so that the passed voucher object, new or edited, now carries its
                // stored header id.
                objHeader.HeaderId = iHeaderId;
                objStatus.Posted = true;
                objStatus.HeaderId = iHeaderId;
                objStatus.VoucherNo = objHeader.DocNo;
                objStatus.BodyIds = lstBodyIds.ToArray();
                // AllBodyIds is the same array instance as BodyIds.
                objStatus.AllBodyIds = objStatus.BodyIds;
                objStatus.TransIds = lstTransIds.ToArray();
                objStatus.SavedTime = iTime;
                objStatus.Authorized = objFlags.Approved;
                // The audit row is written only when the log id is above 0. Action 1 marks a new
                // voucher and 2 an edit; DeleteVoucherById writes 3.
                if (iLogId > 0)
                {
                    Execute(objDb, objTran, "insert into tCore_TransAuditLog_" + y + " (iHeaderId, iVoucherType, iUserId, iLogId, iDate, iTime, iAction) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                        iHeaderId, objHeader.VoucherType, iLoginId, iLogId, iToday, NowTime(), bEdit ? 2 : 1);
                }
            }
            catch (Exception ex)
            {
                // Any database error ends here. Posted false makes the own-transaction wrapper
                // roll back, including the rows an edit had already deleted.
                strError = ex.Message;
                objStatus.Posted = false;
            }
            return objStatus;
        }

        /// <summary>
        /// Why the voucher can't be posted, or null: it needs a header with a voucher type and a
        /// date, at least one row, and every row an account (Code; Book may be the accounts book,
        /// 0, for a row posted to one account with a signed amount) or a product.
        /// </summary>
        public static string ValidateVoucher(Transaction objTrans)
        {
            // Checks run in this order and the first failing check's text is returned; null means
            // the voucher may be posted.
            if (objTrans == null || objTrans.Header == null)
            {
                return "No voucher to post";
            }
            if (objTrans.Header.VoucherType <= 0)
            {
                return "The voucher has no voucher type";
            }
            if (objTrans.Header.Date <= 0)
            {
                return "The voucher has no date";
            }
            if (objTrans.BodyData == null || objTrans.BodyData.Length == 0)
            {
                return "The voucher has no rows";
            }
            for (int i = 0; i < objTrans.BodyData.Length; i++)
            {
                TransBody objBody = objTrans.BodyData[i];
                // Book is not checked, only Code or a product. For example, BodyData[2] with Code
                // 0 and no Sales gives "Row 3 needs an account", while Code 0 with Sales.Product 7
                // passes.
                bool bProduct = objBody.Sales != null && objBody.Sales.Product > 0;
                if (!bProduct && objBody.Code <= 0)
                {
                    return "Row " + (i + 1) + " needs an account";
                }
            }
            return null;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Links and inventory rows are deleted before tCore_Data because both are found through
        /// subqueries on tCore_Data; in the reverse order they would be left behind. The header row
        /// is left to the caller.
        /// </summary>
        private static void DeleteRows(Database objDb, DbTransaction objTran, int iHeaderId, string y)
        {
            Execute(objDb, objTran, "delete from tCore_Links_" + y + " where iTransactionId in (select iTransactionId from tCore_Data_" + y + " where iHeaderId = @p0)", iHeaderId);
            Execute(objDb, objTran, "delete from tCore_Indta_" + y + " where iBodyId in (select iBodyId from tCore_Data_" + y + " where iHeaderId = @p0)", iHeaderId);
            Execute(objDb, objTran, "delete from tCore_Data_" + y + " where iHeaderId = @p0", iHeaderId);
        }

        public VoucherDeleteStatus DeleteVoucher(int iVoucherType, string strVoucherNo, int iLogId, int iCompId, int iLoginId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Looks the header up by type and number in the current year's table only.
            int iHeaderId = ToInt(Scalar(objDb, null, "select iHeaderId from tCore_Header_" + Year(iCompId) + " where iVoucherType = @p0 and sVoucherNo = @p1", iVoucherType, strVoucherNo));
            return DeleteVoucherById(iVoucherType, iHeaderId, iLogId, iCompId, iLoginId);
        }

        /// <summary>
        /// Deletes the voucher unless another voucher's rows link to its rows.
        /// </summary>
        public VoucherDeleteStatus DeleteVoucherById(int iVoucherType, int iHeaderId, int iLogId, int iCompId, int iLoginId)
        {
            VoucherDeleteStatus objStatus = new VoucherDeleteStatus();
            // A header id of 0 or less is refused before any connection is opened.
            if (iHeaderId <= 0)
            {
                objStatus.Exception = "Voucher not found";
                return objStatus;
            }
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            using (DbConnection objCon = objDb.CreateConnection())
            {
                objCon.Open();
                DbTransaction objTran = objCon.BeginTransaction();
                try
                {
                    // Counts links from other vouchers' rows whose iRefId is one of this voucher's
                    // transaction ids; links between this voucher's own rows do not count. If this
                    // voucher has a row with transaction id 501 and another voucher's row links
                    // with iRefId 501, the count is 1 and nothing is deleted.
                    int iLinked = ToInt(Scalar(objDb, objTran, "select count(*) from tCore_Links_" + y + " L join tCore_Data_" + y + " D on L.iRefId = D.iTransactionId where D.iHeaderId = @p0 and L.iTransactionId not in (select iTransactionId from tCore_Data_" + y + " where iHeaderId = @p0)", iHeaderId));
                    if (iLinked > 0)
                    {
                        objTran.Rollback();
                        objStatus.Exception = "The voucher is linked to other vouchers";
                        return objStatus;
                    }
                    // Child rows go first, then the header, all in one transaction that the catch
                    // rolls back as a whole.
                    DeleteRows(objDb, objTran, iHeaderId, y);
                    Execute(objDb, objTran, "delete from tCore_Header_" + y + " where iHeaderId = @p0 and iVoucherType = @p1", iHeaderId, iVoucherType);
                    if (iLogId > 0)
                    {
                        Execute(objDb, objTran, "insert into tCore_TransAuditLog_" + y + " (iHeaderId, iVoucherType, iUserId, iLogId, iDate, iTime, iAction) values (@p0, @p1, @p2, @p3, @p4, @p5, 3)",
                            iHeaderId, iVoucherType, iLoginId, iLogId, Date.DateToInt(DateTime.Today), NowTime());
                    }
                    objTran.Commit();
                    objStatus.Deleted = true;
                }
                catch (Exception ex)
                {
                    objTran.Rollback();
                    objStatus.Exception = ex.Message;
                }
            }
            return objStatus;
        }

        /// <summary>
        /// Erases the company's vouchers (bOnlyTrans) or, with bDelOrgInfo, also their audit log.
        /// </summary>
        public void EraseAll(bool bOnlyTrans, bool bDelOrgInfo, int iCompId, int iLoginId)
        {
            // Runs without a transaction, so each delete stands alone; child tables are emptied
            // before parents, as in DeleteRows.
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            foreach (string strTable in new[] { "tCore_Links_", "tCore_Indta_", "tCore_Data_", "tCore_Header_" })
            {
                Execute(objDb, null, "delete from " + strTable + y);
            }
            // The audit log is cleared when bDelOrgInfo is set or when bOnlyTrans is false. With
            // bOnlyTrans true and bDelOrgInfo false, the log is kept.
            if (bDelOrgInfo || !bOnlyTrans)
            {
                Execute(objDb, null, "delete from tCore_TransAuditLog_" + y);
            }
        }

        #endregion

        #region Load

        public Transaction LoadVoucher(int iVoucherType, string strVoucherNo, int iCompId, int iLoginId, bool bFromUI = false)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            int iHeaderId = ToInt(Scalar(objDb, null, "select iHeaderId from tCore_Header_" + Year(iCompId) + " where iVoucherType = @p0 and sVoucherNo = @p1", iVoucherType, strVoucherNo));
            // Returns null when no header has this type and number.
            return iHeaderId > 0 ? LoadVoucherById(iVoucherType, iHeaderId, LoadTransactionBy.HeaderId, iCompId, iLoginId, bFromUI) : null;
        }

        /// <summary>
        /// Loads the voucher that holds the given id (a header id, or the transaction, body or
        /// link reference id of one of its rows); with bLoadBasic only the header.
        /// </summary>
        public Transaction LoadVoucherById(int iVocuherType, long iId, LoadTransactionBy objLoadUsing, int iCompId, int iLoginId, bool bFromUI = false, bool bLoadBasic = false, bool bLoadBills = true)
        {
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Any id kind is first turned into a header id; when no header row matches, the method
            // returns null.
            long iHeaderId = HeaderIdOf(objDb, iId, objLoadUsing, y);
            DataTable dtHeader = Table(objDb, null, "select * from tCore_Header_" + y + " where iHeaderId = @p0", iHeaderId);
            if (dtHeader.Rows.Count == 0)
            {
                return null;
            }
            DataRow drH = dtHeader.Rows[0];
            Transaction objTrans = new Transaction();
            objTrans.Header.HeaderId = ToInt(drH["iHeaderId"]);
            objTrans.Header.VoucherType = ToInt(drH["iVoucherType"]);
            objTrans.Header.DocNo = Convert.ToString(drH["sVoucherNo"]);
            objTrans.Header.Date = ToInt(drH["iDate"]);
            objTrans.Header.Time = ToInt(drH["iTime"]);
            objTrans.Header.EnteredBy = ToInt(drH["iCreatedBy"]);
            objTrans.Header.ModifiedBy = ToInt(drH["iModifiedBy"]);
            objTrans.Header.CreatedDate = ToInt(drH["iCreatedDate"]);
            objTrans.Header.ModifiedDate = ToInt(drH["iModifiedDate"]);
            objTrans.Header.PrintCount = (short)ToInt(drH["iPrintCount"]);
            // Approved is true only when iAuthStatus is 1, the value PostInto writes for an
            // approved voucher; AlreadyLoaded is set on every voucher read here.
            objTrans.Header.Flags = new VoucherFlags
            {
                Suspended = Convert.ToBoolean(drH["bSuspended"]),
                Cancelled = Convert.ToBoolean(drH["bCancelled"]),
                UpdateInv = Convert.ToBoolean(drH["bUpdateStocks"]),
                UpdateFA = Convert.ToBoolean(drH["bUpdateFA"]),
                Approved = ToInt(drH["iAuthStatus"]) == 1,
                AlreadyLoaded = true,
                FromUI = bFromUI
            };
            if (bLoadBasic)
            {
                // A basic load returns an empty BodyData array, not null.
                objTrans.BodyData = new TransBody[0];
                return objTrans;
            }
            // The left join keeps rows without an inventory row, and ordering by iSequence returns
            // rows in the order they were posted.
            DataTable dtBody = Table(objDb, null, "select D.*, I.iProduct, I.iUnit, I.fQuantity, I.fQuantityInBase, I.mRate, I.mGross, I.mStockValue from tCore_Data_" + y + " D left join tCore_Indta_" + y + " I on I.iBodyId = D.iBodyId where D.iHeaderId = @p0 order by D.iSequence", iHeaderId);
            List<TransBody> lstBody = new List<TransBody>();
            foreach (DataRow dr in dtBody.Rows)
            {
                TransBody objBody = new TransBody();
                objBody.BodyId = ToInt(dr["iBodyId"]);
                objBody.TransactionId = Convert.ToInt64(dr["iTransactionId"]);
                objBody.Sequence = (short)ToInt(dr["iSequence"]);
                objBody.Book = ToInt(dr["iBookNo"]);
                objBody.Code = ToInt(dr["iCode"]);
                objBody.FATag = ToInt(dr["iFaTag"]);
                objBody.InvTag = ToInt(dr["iInvTag"]);
                objBody.CurrencyId = ToInt(dr["iCurrencyId"]);
                objBody.ExchangeRate = ToDec(dr["fExchangeRate"]);
                objBody.DueDate = ToInt(dr["iDueDate"]);
                // Each column holds one amount, so the second entry is its negation: mAmount1 250
                // loads as Amounts {250, -250}. mAmount2 fills OriginalAmounts and OrigAmount the
                // same way.
                objBody.Amounts = new decimal[] { ToDec(dr["mAmount1"]), -ToDec(dr["mAmount1"]) };
                objBody.OriginalAmounts = new decimal[] { ToDec(dr["mAmount2"]), -ToDec(dr["mAmount2"]) };
                objBody.OrigAmount = ToDec(dr["mAmount2"]);
                // Sales stays null unless the join found an inventory row with a product above 0,
                // the same test PostInto and ValidateVoucher use.
                if (dr["iProduct"] != DBNull.Value && ToInt(dr["iProduct"]) > 0)
                {
                    objBody.Sales = new TransSales
                    {
                        Product = ToInt(dr["iProduct"]),
                        Unit = ToInt(dr["iUnit"]),
                        Quantity = ToDec(dr["fQuantity"]),
                        BaseQuantity = ToDec(dr["fQuantityInBase"]),
                        Rate = ToDec(dr["mRate"]),
                        Gross = ToDec(dr["mGross"]),
                        StockValue = ToDec(dr["mStockValue"])
                    };
                }
                // Links are read with one query per row.
                DataTable dtLinks = Table(objDb, null, "select iRefId, iLinkId, iVoucherType, fValue from tCore_Links_" + y + " where iTransactionId = @p0", objBody.TransactionId);
                objBody.Links = dtLinks.Rows.Cast<DataRow>().Select(l => new DataLink
                {
                    RefId = Convert.ToInt64(l["iRefId"]),
                    LinkId = ToInt(l["iLinkId"]),
                    VoucherType = ToInt(l["iVoucherType"]),
                    UsedValue = ToDec(l["fValue"])
                }).ToArray();
                lstBody.Add(objBody);
            }
            objTrans.BodyData = lstBody.ToArray();
            return objTrans;
        }

        private static long HeaderIdOf(Database objDb, long iId, LoadTransactionBy objLoadUsing, string y)
        {
            switch (objLoadUsing)
            {
                case LoadTransactionBy.TransactionId:
                    return ToInt(Scalar(objDb, null, "select iHeaderId from tCore_Data_" + y + " where iTransactionId = @p0", iId));
                case LoadTransactionBy.BodyId:
                    return ToInt(Scalar(objDb, null, "select iHeaderId from tCore_Data_" + y + " where iBodyId = @p0", iId));
                case LoadTransactionBy.RefId:
                    // Several rows may link to the same ref id; top 1 takes the header of one of
                    // them.
                    return ToInt(Scalar(objDb, null, "select top 1 D.iHeaderId from tCore_Data_" + y + " D join tCore_Links_" + y + " L on L.iTransactionId = D.iTransactionId where L.iRefId = @p0", iId));
                // Any other choice, HeaderId included, treats iId as the header id itself.
                default:
                    return iId;
            }
        }

        /// <summary>
        /// Turns the stored signs of a loaded voucher into the signs its voucher type shows.
        /// </summary>
        public Transaction ProcessAfterLoading(Transaction objTrans)
        {
            // Delegates to FTransUtils.ProcessAfterLoading and returns its result.
            return FTransUtils.ProcessAfterLoading(objTrans);
        }

        #endregion
    }
}
