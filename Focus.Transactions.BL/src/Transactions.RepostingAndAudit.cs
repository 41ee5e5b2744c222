using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Changes to saved vouchers the service asks for (rows appended or taken out, re-saves from
    /// the audit log, the audit log cleared), what a voucher's rows are linked to and by, the
    /// rows of batches, cheques of an account, tags changed on saved vouchers, COGS reposting and
    /// the closing of the year's income and expense balances.
    /// </summary>
    public partial class Transactions
    {
        private VoucherPostStatus RePost(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError)
        {
            objTrans.Header.Flags.Editing = true;
            bInfPresent = true;
            return PostVoucher(objTrans, iLogId, iCompId, iLoginId, ref strError);
        }

        private VoucherPostStatus RePost(Transaction objTrans, int iLogId, int iCompId, int iLoginId)
        {
            string strError = "";
            return RePost(objTrans, iLogId, iCompId, iLoginId, ref strError);
        }

        /// <summary>Adds the rows (and footers, when given) to the saved voucher and saves it again.</summary>
        public VoucherPostStatus AppendVoucher(int iVoucherType, string strVoucherNo, TransBody[] arrBodyData, FooterData[] arrFooter, int iLogId, int iCompanyId, int iLoginId)
        {
            Transaction objTrans = LoadVoucher(iVoucherType, strVoucherNo, iCompanyId, iLoginId);
            if (objTrans == null)
            {
                return new VoucherPostStatus();
            }
            objTrans.BodyData = (objTrans.BodyData ?? new TransBody[0]).Concat(arrBodyData ?? new TransBody[0]).ToArray();
            if (arrFooter != null && arrFooter.Length > 0)
            {
                objTrans.Footer = arrFooter;
            }
            return RePost(objTrans, iLogId, iCompanyId, iLoginId);
        }

        /// <summary>Takes the rows out of the saved voucher and saves it again.</summary>
        public VoucherPostStatus DeleteRows(int iVoucherType, string strVoucherNo, int[] arrBodyIds, int iLogId, int iCompanyId, int iLoginId)
        {
            Transaction objTrans = LoadVoucher(iVoucherType, strVoucherNo, iCompanyId, iLoginId);
            if (objTrans == null)
            {
                return new VoucherPostStatus();
            }
            objTrans.BodyData = (objTrans.BodyData ?? new TransBody[0]).Where(b => !(arrBodyIds ?? new int[0]).Contains(b.BodyId)).ToArray();
            return RePost(objTrans, iLogId, iCompanyId, iLoginId);
        }

        private DataTable AuditEntries(Database objDb, AuditLogInput objInput, int iCompId)
        {
            return Table(objDb, null, "select iAuditId, iHeaderId, iVoucherType from tCore_TransAuditLog_" + Year(iCompId) + " where iDate between @p0 and @p1 and (@p2 = 0 or iVoucherType = @p2) and (@p3 = 0 or iUserId = @p3) and (@p4 = 0 or iAuditId = @p4)",
                objInput.StartDate, objInput.EndDate, objInput.VoucherType, objInput.UserId, objInput.AuditIdFilter);
        }

        /// <summary>
        /// Saves again each voucher the audit entries of the filter name (once each); empty when
        /// all were saved, else the errors, one a line.
        /// </summary>
        public string ReSaveVoucher(AuditLogInput objAuditLog, int iLogId, int iLoginId, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            List<string> lstErrors = new List<string>();
            foreach (DataRow dr in AuditEntries(objDb, objAuditLog, iCompanyId).Rows.Cast<DataRow>().GroupBy(r => ToInt(r["iHeaderId"])).Select(g => g.First()))
            {
                Transaction objTrans = LoadVoucherById(ToInt(dr["iVoucherType"]), ToInt(dr["iHeaderId"]), LoadTransactionBy.HeaderId, iCompanyId, iLoginId);
                if (objTrans == null)
                {
                    continue;
                }
                string strError = "";
                if (!RePost(objTrans, iLogId, iCompanyId, iLoginId, ref strError).Posted)
                {
                    lstErrors.Add(objTrans.Header.DocNo + ": " + strError);
                }
            }
            return string.Join(Environment.NewLine, lstErrors);
        }

        /// <summary>Deletes the audit entries of the filter; empty on success, else the error.</summary>
        public string DeleteAuditLog(AuditLogInput objInput, int iCompanyId)
        {
            try
            {
                Execute(DatabaseWrapper.GetDatabase(iCompanyId), null, "delete from tCore_TransAuditLog_" + Year(iCompanyId) + " where iDate between @p0 and @p1 and (@p2 = 0 or iVoucherType = @p2) and (@p3 = 0 or iUserId = @p3) and (@p4 = 0 or iAuditId = @p4)",
                    objInput.StartDate, objInput.EndDate, objInput.VoucherType, objInput.UserId, objInput.AuditIdFilter);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>The voucher an audit entry was written for (of the voucher type when given).</summary>
        public Transaction GetAuditIdData(int iAuditId, int iVoucherType, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            int iHeaderId = ToInt(Scalar(objDb, null, "select iHeaderId from tCore_TransAuditLog_" + Year(iCompanyId) + " where iAuditId = @p0 and (@p1 = 0 or iVoucherType = @p1)", iAuditId, iVoucherType));
            return iHeaderId > 0 ? LoadVoucherById(iVoucherType, iHeaderId, LoadTransactionBy.HeaderId, iCompanyId, 0) : null;
        }

        /// <summary>
        /// Marks the vouchers (ID the voucher type, Name the voucher number) to be sent again by
        /// synchronisation: their sync date is cleared.
        /// </summary>
        public void ReSyncVoucher(IdNamePair[] arrVouchers, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            foreach (IdNamePair objVoucher in arrVouchers ?? new IdNamePair[0])
            {
                Execute(objDb, null, "update tCore_Header_" + Year(iCompanyId) + " set iSyncDateTime = 0 where iVoucherType = @p0 and sVoucherNo = @p1", objVoucher.ID, objVoucher.Name ?? "");
            }
        }

        /// <summary>
        /// Saves again the vouchers that move stock in the period, oldest first, so their cost of
        /// goods sold is posted at the rates of today; records the run (tCore_RepostLog) while it
        /// goes. True when all were saved.
        /// </summary>
        public bool RePostCogs(int iStartDate, int iEndDate, int iLoginId, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string y = Year(iCompanyId);
            int iRepostId = ToInt(Scalar(objDb, null, "insert into tCore_RepostLog (iUserId, iStartDate, iEndDate, iDate, iTime, bDone) output inserted.iRepostId values (@p0, @p1, @p2, @p3, @p4, 0)", iLoginId, iStartDate, iEndDate, Date.DateToInt(DateTime.Today), NowTime()));
            bool bAll = true;
            foreach (DataRow dr in Table(objDb, null, "select iHeaderId, iVoucherType from tCore_Header_" + y + " where iDate between @p0 and @p1 and bUpdateStocks = 1 and bCancelled = 0 order by iDate, iHeaderId", iStartDate, iEndDate).Rows)
            {
                Transaction objTrans = LoadVoucherById(ToInt(dr[1]), ToInt(dr[0]), LoadTransactionBy.HeaderId, iCompanyId, iLoginId);
                bAll &= objTrans != null && RePost(objTrans, 0, iCompanyId, iLoginId).Posted;
            }
            Execute(objDb, null, "update tCore_RepostLog set bDone = 1 where iRepostId = @p0", iRepostId);
            Execute(objDb, null, "update tCore_Company_Details set iCogsUpdatedDate = @p0", Date.DateToInt(DateTime.Today));
            return bAll;
        }

        /// <summary>The reposts running now ("start - end by user"), of all users.</summary>
        public string[] GetOngoingRepost(int iLoginId, int iCompId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select R.iStartDate, R.iEndDate, isnull(U.sLoginName, '') sLoginName from tCore_RepostLog R left join mSec_Users U on U.iUserId = R.iUserId where R.bDone = 0").Rows.Cast<DataRow>()
                .Select(dr => ToInt(dr["iStartDate"]) + " - " + ToInt(dr["iEndDate"]) + " " + Convert.ToString(dr["sLoginName"])).ToArray();
        }

        /// <summary>The date the COGS were last reposted to (0 never).</summary>
        public int GetUpdateCogsDate(int iCompId)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select isnull(max(iCogsUpdatedDate), 0) from tCore_Company_Details"));
        }

        /// <summary>Sets the stock value of the voucher's rows to their quantity at the row's rate; true when a row changed.</summary>
        public bool UpdateStockValue(int iHeaderId, int iLoginId, int iCompanyId)
        {
            string y = Year(iCompanyId);
            return Execute(DatabaseWrapper.GetDatabase(iCompanyId), null, "update I set I.mStockValue = I.fQuantityInBase * I.mRate from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId where D.iHeaderId = @p0", iHeaderId) > 0;
        }

        /// <summary>
        /// Closes the balances of the income and expense accounts (account types 4 and 5) on the
        /// closing date into one voucher of the given type, each balance taken off its account
        /// against profit and loss (the company's P&amp;L account), kept apart per tag of the
        /// tags to preserve.
        /// </summary>
        public VoucherPostStatus TransBalancesToPnL(int[] arrTagsToPreserve, int iClosingDate, int iVoucherType, int iLogId, int iLoginId, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string y = Year(iCompanyId);
            bool bByTag = arrTagsToPreserve != null && arrTagsToPreserve.Length > 0;
            int iPnL = ToInt(Scalar(objDb, null, "select isnull(max(iPnLAccount), 0) from tCore_Company_Details"));
            DataTable dt = Table(objDb, null, "select A.iMasterId, " + (bByTag ? "D.iFaTag" : "0") + " iTag, sum(case when D.iCode = A.iMasterId then D.mAmount1 else -D.mAmount1 end) mBalance from mCore_Account A join tCore_Data_" + y +
                " D on D.iCode = A.iMasterId or D.iBookNo = A.iMasterId join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId where A.iAccountType in (4, 5) and H.iDate <= @p0 and H.bCancelled = 0 group by A.iMasterId" + (bByTag ? ", D.iFaTag" : "") + " having sum(case when D.iCode = A.iMasterId then D.mAmount1 else -D.mAmount1 end) <> 0", iClosingDate);
            Transaction objTrans = new Transaction();
            objTrans.Header.VoucherType = iVoucherType;
            objTrans.Header.Date = iClosingDate;
            objTrans.Header.Flags = new VoucherFlags();
            objTrans.BodyData = dt.Rows.Cast<DataRow>().Select(dr =>
            {
                decimal dBal = ToDec(dr["mBalance"]);
                TransBody objBody = new TransBody { Code = dBal > 0 ? iPnL : ToInt(dr["iMasterId"]), Book = dBal > 0 ? ToInt(dr["iMasterId"]) : iPnL, FATag = ToInt(dr["iTag"]) };
                objBody.Amounts[0] = Math.Abs(dBal);
                objBody.Amounts[1] = -Math.Abs(dBal);
                return objBody;
            }).ToArray();
            if (objTrans.BodyData.Length == 0)
            {
                return new VoucherPostStatus();
            }
            string strError = "";
            bInfPresent = true;
            return PostVoucher(objTrans, iLogId, iCompanyId, iLoginId, ref strError);
        }

        private int[] HeaderIdsOf(int iVoucherType, string[] arrVoucherNos, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return (arrVoucherNos ?? new string[0]).Select(strNo => ToInt(Scalar(objDb, null, "select isnull(max(iHeaderId), 0) from tCore_Header_" + Year(iCompId) + " where iVoucherType = @p0 and sVoucherNo = @p1", iVoucherType, strNo ?? ""))).Where(i => i > 0).ToArray();
        }

        /// <summary>Authorises the vouchers given by number (see AuthorizeVouchers by header id).</summary>
        public IdNamePair AuthorizeVouchers(int iVoucherType, string[] arrVoucherNos, int iLoginId, int iCompId, string strSessionId)
        {
            return AuthorizeVouchers(iVoucherType, HeaderIdsOf(iVoucherType, arrVoucherNos, iCompId), "", iLoginId, iCompId, strSessionId);
        }

        /// <summary>Rejects the vouchers given by number.</summary>
        public void RejectVouchers(int iVoucherType, string[] arrVoucherNos, int iLoginId, int iCompId, string strSessionId)
        {
            RejectVouchers(iVoucherType, HeaderIdsOf(iVoucherType, arrVoucherNos, iCompId), "", iLoginId, iCompId, strSessionId);
        }

        /// <summary>Stops the vouchers given by number.</summary>
        public void StopVouchers(int iVoucherType, string[] arrVoucherNos, int iLoginId, int iCompId, string strSessionId)
        {
            StopVouchers(iVoucherType, HeaderIdsOf(iVoucherType, arrVoucherNos, iCompId), iLoginId, iCompId, strSessionId);
        }
    }
}
