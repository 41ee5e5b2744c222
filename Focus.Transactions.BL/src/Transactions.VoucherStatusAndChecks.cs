/*
 * Handles voucher lifecycle work on the company's year-specific tables: finding a posted voucher
 * by type and number, keeping versions, voiding rows, cancelling, suspending and authorising, plus
 * stock, credit-limit, overdue-bill, balance, rate, link and e-mail-log queries. Each method opens
 * the company database through DatabaseWrapper. It builds table names by appending Year(iCompId)
 * to prefixes such as tCore_Header_ and tCore_Data_, and passes values in order as @p0, @p1 and so
 * on through Execute, Scalar or Table. StatusOf turns a voucher number into a header id for
 * VoidRows, CancelVoucher and LogEmail. Every authorisation entry point goes through
 * SetAuthStatus, which updates each header and writes one audit row per header it changes.
 */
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
    public partial class Transactions
    {
        /// <summary>Authorisation states of a voucher (iAuthStatus): pending, authorised, rejected, stopped.</summary>
        public const int AUTH_PENDING = 0, AUTH_AUTHORIZED = 1, AUTH_REJECTED = 2, AUTH_STOPPED = 3;

        /// <summary>
        /// Builds the comma-separated id text that goes into an SQL "in (...)" clause. Each id is a
        /// number formatted by ToString. An empty sequence yields "0", so the clause becomes in (0)
        /// rather than an empty in (), which SQL Server rejects. For example, {4, 9} gives "4,9"
        /// and {} gives "0".
        /// </summary>
        private static string InList(IEnumerable<long> arrIds)
        {
            string strList = string.Join(",", arrIds.Select(i => i.ToString()));
            return strList.Length == 0 ? "0" : strList;
        }

        /// <summary>
        /// Posted depends only on HeaderId being above zero. Every caller checks Posted before it
        /// updates anything, so a lookup that ends with an id of zero or less leaves the voucher
        /// untouched.
        /// </summary>
        private VoucherPostStatus StatusOf(Database objDb, int iVoucherType, string strVoucherNo, int iCompId)
        {
            int iHeaderId = ToInt(Scalar(objDb, null, "select iHeaderId from tCore_Header_" + Year(iCompId) + " where iVoucherType = @p0 and sVoucherNo = @p1", iVoucherType, strVoucherNo));
            return new VoucherPostStatus { HeaderId = iHeaderId, VoucherNo = strVoucherNo, Posted = iHeaderId > 0 };
        }

        #region Versions, voids, cancels

        /// <summary>
        /// Keeps the voucher as it stood (its export text, tCore_VoucherVersions) and posts the
        /// new one in its place.
        /// </summary>
        public VoucherPostStatus PostVoucherVersion(Transaction objTrans, int iLogId, int iCompId, int iLoginId, ref string strError, bool bPostFromSync, bool bSyncServer)
        {
            // Only a voucher that is already saved (header id above zero) gets a version row. A
            // new voucher goes straight to posting.
            if (objTrans.Header.HeaderId > 0)
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompId);
                // The insert computes the version number as one more than the highest stored for
                // this header, so the first version is 1 and later ones are 2, 3 and so on. The
                // stored text is the export of the voucher as it stands in the database now, taken
                // before PostVoucherWithTrans replaces it. Doing these in the other order would
                // store the new state instead of the old one.
                Execute(objDb, null, "insert into tCore_VoucherVersions (iHeaderId, iVersion, sVoucher, iUserId) values (@p0, (select isnull(max(iVersion), 0) + 1 from tCore_VoucherVersions where iHeaderId = @p0), @p1, @p2)",
                    objTrans.Header.HeaderId, ExportTransVoucherData(new[] { objTrans.Header.HeaderId }, iCompId), iLoginId);
                // These flags are set only when a version row was written, and they travel with
                // objTrans into PostVoucherWithTrans.
                objTrans.Header.Flags.Editing = true;
                objTrans.Header.Flags.Version = true;
            }
            // Posting runs in every case, including for a voucher without a header id. strError is
            // passed by reference, so the caller sees whatever the posting reports.
            return PostVoucherWithTrans(objTrans, iLogId, iCompId, iLoginId, ref strError, bPostFromSync, bSyncServer);
        }

        /// <summary>
        /// Voids rows of the voucher: they stop counting in the accounts and, unless bUpdateInv, in
        /// the stock.
        /// </summary>
        public VoucherPostStatus VoidRows(int iVoucherType, string strVoucherNo, int[] arrBodyIds, bool bUpdateInv, int iLogId, int iCompId, int iLoginId)
        {
            // When the voucher is not found nothing is changed, and the returned status has Posted
            // false and no BodyIds.
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            VoucherPostStatus objStatus = StatusOf(objDb, iVoucherType, strVoucherNo, iCompId);
            if (objStatus.Posted)
            {
                // bVoid and bSuspendUpdateFA are always set. bSuspendUpdateStocks gets the inverse
                // of bUpdateInv: bUpdateInv true leaves stock updating on, and false suspends it.
                // Only rows of this header whose body id is listed are touched, and an empty array
                // becomes in (0). The int body ids are widened to long for InList.
                Execute(objDb, null, "update tCore_Data_" + Year(iCompId) + " set bVoid = 1, bSuspendUpdateFA = 1, bSuspendUpdateStocks = @p1 where iHeaderId = @p0 and iBodyId in (" + InList(arrBodyIds.Select(b => (long)b)) + ")", objStatus.HeaderId, !bUpdateInv);
                // The status echoes the requested ids, whether or not each one matched a row of
                // this header.
                objStatus.BodyIds = arrBodyIds;
            }
            return objStatus;
        }

        /// <summary>
        /// Cancels the voucher, or only the listed rows (voided with their stock).
        /// </summary>
        public VoucherPostStatus CancelVoucher(int iVoucherType, string strVoucherNo, int[] arrBodyIds, int iLogId, int iCompId, int iLoginId)
        {
            // Listed row ids turn the cancel into a row void with bUpdateInv false, so those rows
            // also stop updating stock. A null or empty array cancels the whole voucher instead.
            if (arrBodyIds != null && arrBodyIds.Length > 0)
            {
                return VoidRows(iVoucherType, strVoucherNo, arrBodyIds, false, iLogId, iCompId, iLoginId);
            }
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            VoucherPostStatus objStatus = StatusOf(objDb, iVoucherType, strVoucherNo, iCompId);
            if (objStatus.Posted)
            {
                // A whole-voucher cancel only flags the header and records who changed it; no data
                // rows are updated here. The overdue, balance, profit and tag queries in this
                // class skip headers with bCancelled = 1.
                Execute(objDb, null, "update tCore_Header_" + Year(iCompId) + " set bCancelled = 1, iModifiedBy = @p1 where iHeaderId = @p0", objStatus.HeaderId, iLoginId);
            }
            return objStatus;
        }

        /// <summary>
        /// Passes its arguments unchanged to DeleteVoucherById.
        /// </summary>
        public VoucherDeleteStatus DeleteVoucherByIdWrapper(int iVoucherType, int iHeaderId, int iLogId, int iCompId, int iLoginId)
        {
            return DeleteVoucherById(iVoucherType, iHeaderId, iLogId, iCompId, iLoginId);
        }

        /// <summary>
        /// Suspends the vouchers (they stop counting until unsuspended); a status per voucher.
        /// </summary>
        public VoucherPostStatus[] SuspendVouchers(int iVoucherType, int[] arrHeaderId, int iLogId, int iLoginId, int iCompId, VoucherSource objSource)
        {
            // Returns one status per input header id, in input order, and runs two queries per id.
            // The update is limited to the given voucher type, so an id of another type reports
            // Posted false. The voucher number is looked up without the type filter, so it is
            // filled in even then. Posted here means the suspend update changed a row. A null
            // array throws when Select is called.
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return arrHeaderId.Select(h => new VoucherPostStatus
            {
                HeaderId = h,
                Posted = Execute(objDb, null, "update tCore_Header_" + Year(iCompId) + " set bSuspended = 1, iModifiedBy = @p2 where iHeaderId = @p0 and iVoucherType = @p1", h, iVoucherType, iLoginId) > 0,
                VoucherNo = Convert.ToString(Scalar(objDb, null, "select sVoucherNo from tCore_Header_" + Year(iCompId) + " where iHeaderId = @p0", h))
            }).ToArray();
        }

        /// <summary>
        /// Flags data rows by transaction id and returns true when Execute's result is above zero.
        /// An empty array becomes in (0).
        /// </summary>
        public bool MarkConverted(long[] arrTransIds, int iLoginId, int iCompId)
        {
            return Execute(DatabaseWrapper.GetDatabase(iCompId), null, "update tCore_Data_" + Year(iCompId) + " set bPDCConverted = 1 where iTransactionId in (" + InList(arrTransIds) + ")") > 0;
        }

        #endregion

        #region Authorisation

        private int SetAuthStatus(int iVoucherType, IEnumerable<int> arrHeaderIds, int iStatus, string strRemarks, int iNodeId, int iLoginId, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            int iCount = 0;
            foreach (int iHeaderId in arrHeaderIds)
            {
                if (Execute(objDb, null, "update tCore_Header_" + Year(iCompId) + " set iAuthStatus = @p1 where iHeaderId = @p0 and (@p2 = 0 or iVoucherType = @p2)", iHeaderId, iStatus, iVoucherType) > 0)
                {
                    Execute(objDb, null, "insert into tCore_TransAuth_" + Year(iCompId) + " (iHeaderId, iNodeId, iUserId, iStatus, sRemarks, iDate, iTime) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                        iHeaderId, iNodeId, iLoginId, iStatus, strRemarks ?? "", Date.DateToInt(DateTime.Today), Time.Now.Value);
                    iCount++;
                }
            }
            return iCount;
        }

        /// <summary>Authorises the voucher at the node; true when it was.</summary>
        public bool Authorize(Transaction objTrans, AuthData[] arrAuthData, int iNodeId, int iLoginId, int iCompId, ref string sRemarks, string strSessionId)
        {
            // Returns true when the single header matched the voucher's own type and was updated.
            return SetAuthStatus(objTrans.Header.VoucherType, new[] { objTrans.Header.HeaderId }, AUTH_AUTHORIZED, sRemarks, iNodeId, iLoginId, iCompId) > 0;
        }

        /// <summary>Authorises the vouchers; ID the count authorised, Name the remarks.</summary>
        public IdNamePair AuthorizeVouchers(int iVoucherType, int[] arrHeaderId, string sRemarks, int iLoginId, int iCompId, string strSessionId)
        {
            // The audit rows record node 0. A voucher type of 0 authorises the ids whatever their
            // type. The remarks come back unchanged as Name.
            return new IdNamePair(SetAuthStatus(iVoucherType, arrHeaderId, AUTH_AUTHORIZED, sRemarks, 0, iLoginId, iCompId), sRemarks);
        }

        public void RejectVoucher(Transaction objTrans, AuthData[] arrAuthData, int iNodeId, int iLoginId, int iCompId, string strSessionId)
        {
            // A rejection made from a transaction records empty remarks and the given node.
            SetAuthStatus(objTrans.Header.VoucherType, new[] { objTrans.Header.HeaderId }, AUTH_REJECTED, "", iNodeId, iLoginId, iCompId);
        }

        public void RejectVouchers(int iVoucherType, int[] arrHeaderId, string sRemarks, int iLoginId, int iCompId, string strSessionId)
        {
            // A bulk rejection records node 0 and the caller's remarks.
            SetAuthStatus(iVoucherType, arrHeaderId, AUTH_REJECTED, sRemarks, 0, iLoginId, iCompId);
        }

        public void StopVoucher(Transaction objTrans, AuthData[] arrAuthData, int iNodeId, int iLoginId, int iCompId, string strSessionId)
        {
            // Stopping works like rejecting, with status 3 and empty remarks.
            SetAuthStatus(objTrans.Header.VoucherType, new[] { objTrans.Header.HeaderId }, AUTH_STOPPED, "", iNodeId, iLoginId, iCompId);
        }

        public void StopVouchers(int iVoucherType, int[] arrVouchers, int iLoginId, int iCompId, string strSessionId)
        {
            // A bulk stop records node 0 and empty remarks.
            SetAuthStatus(iVoucherType, arrVouchers, AUTH_STOPPED, "", 0, iLoginId, iCompId);
        }

        #endregion

        #region Stock and credit checks

        public decimal GetStockServ(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly, int iWarehouse, int iDep, ref decimal dAltQty, long iTransactionId, decimal dPrevUsedQty, long iBatchId, int iCompId, int iUserId, bool bRoundOff)
        {
            // Forwards to GetStock with no database object and with the suspended-voucher switch
            // off. dQty, dVal and dAltQty are passed by reference, so the values GetStock leaves
            // in them reach the caller.
            return GetStock(iProduct, iDate, ref dQty, ref dVal, bRateOnly, iWarehouse, iDep, ref dAltQty, iTransactionId, dPrevUsedQty, iBatchId, iCompId, iUserId, null, bRoundOff, false);
        }

        public decimal GetStockQty(int iProduct, int iDep, int iDate, int iWarehouse, long iTransactionId, long iBatchId, int iCompId, int iUserId)
        {
            // Only GetStock's return value comes back. The quantity, value and alternate quantity
            // it fills are locals and are dropped. Rate-only is off and dPrevUsedQty is 0.
            decimal dQty = 0, dVal = 0, dAlt = 0;
            return GetStock(iProduct, iDate, ref dQty, ref dVal, false, iWarehouse, iDep, ref dAlt, iTransactionId, 0, iBatchId, iCompId, iUserId, null, false, false);
        }

        /// <summary>
        /// Whether the stock on the voucher's date (the row itself left out) covers the quantity
        /// the row takes out; a row that brings stock in always passes.
        /// </summary>
        public bool CheckStock(Transaction objTrans, int iRow, int iCompId, Database objDb, bool bIncludeSuspended)
        {
            TransBody objBody = objTrans.BodyData[iRow];
            // A row without sales data, or whose product id is not above zero, passes without a
            // stock check.
            if (objBody.Sales == null || objBody.Sales.Product <= 0)
            {
                return true;
            }
            // The base quantity is used when it is non-zero, otherwise the entered quantity. For
            // example, base 0 and quantity 12 gives 12.
            decimal dOut = objBody.Sales.BaseQuantity != 0 ? objBody.Sales.BaseQuantity : objBody.Sales.Quantity;
            // Inward voucher types and quantities of zero or less pass without a query.
            if (FConvert.IsItInwardVoucher(objTrans.Header.VoucherType) || dOut <= 0)
            {
                return true;
            }
            decimal dQty = 0, dVal = 0, dAlt = 0;
            // Stock is read on the header date at the row's InvTag through the caller's objDb,
            // with bIncludeSuspended passed through. Only dQty is used afterwards; GetStock's
            // return value is ignored.
            GetStock(objBody.Sales.Product, objTrans.Header.Date, ref dQty, ref dVal, false, objBody.InvTag, 0, ref dAlt, objBody.TransactionId, 0, 0, iCompId, 0, objDb, false, bIncludeSuspended);
            // Equal stock passes: 10 against 10 out is true, and 9.5 against 10 is false.
            return dQty >= dOut;
        }

        /// <summary>
        /// The accounts the voucher debits beyond what is left of their credit limit (accounts
        /// without a limit pass): ID the account, Name its name, Tag the amount over the limit.
        /// </summary>
        public IdNamePair[] CheckCreditLimit(Transaction objTrans, int iCompId, int iLoginId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            List<IdNamePair> lstOver = new List<IdNamePair>();
            // Only rows with an account code above zero count. Rows are grouped so an account that
            // appears on several rows is checked once against their total.
            foreach (var objAcc in objTrans.BodyData.Where(b => b.Code > 0).GroupBy(b => b.Code))
            {
                // One master query runs per account. A missing account, or a limit of zero or less
                // (null reads as 0), skips the account.
                DataTable dt = Table(objDb, null, "select sName, isnull(fCreditLimit, 0) fCreditLimit from mCore_Account where iMasterId = @p0", objAcc.Key);
                if (dt.Rows.Count == 0 || ToDec(dt.Rows[0]["fCreditLimit"]) <= 0)
                {
                    continue;
                }
                // Each row adds its first Amounts entry when it has one, otherwise its OrigAmount.
                // For example, a row with Amounts {300} and a row without Amounts but with
                // OrigAmount 200 total 500.
                decimal dDebit = objAcc.Sum(b => b.Amounts != null && b.Amounts.Length > 0 ? b.Amounts[0] : b.OrigAmount);
                // The remaining limit is fetched for the header date and for the FA tag of the
                // group's first row. For example, 350 remaining against a 500 debit gives 150
                // over.
                decimal dOver = CreditOver(GetCreditLimitRemaining(objAcc.Key, objTrans.Header.Date, objAcc.First().FATag, iCompId), dDebit);
                if (dOver > 0)
                {
                    // Tag carries the excess over the limit, not the whole debit.
                    lstOver.Add(new IdNamePair(objAcc.Key, Convert.ToString(dt.Rows[0]["sName"]), dOver));
                }
            }
            return lstOver.ToArray();
        }

        /// <summary>
        /// How far a new debit goes past what is left of a credit limit (0 when it fits).
        /// </summary>
        public static decimal CreditOver(decimal dRemaining, decimal dDebit)
        {
            // For example, remaining 1000 with debit 1200 gives 200, and debit 900 gives 0. A
            // negative remaining counts the whole debit plus the shortfall, so remaining -100 with
            // debit 50 gives 150.
            return dDebit > dRemaining ? dDebit - dRemaining : 0;
        }

        /// <summary>
        /// The account's bills due before the date: ID the header, Name the voucher number, Tag the
        /// amount.
        /// </summary>
        public IdNamePair[] CheckOverdueBills(int iAccount, int iFATag, int iDate, int iCompId)
        {
            string y = Year(iCompId);
            // Rows need a due date above zero and strictly before iDate, and iFATag 0 means any
            // tag. Suspended and cancelled vouchers are left out, and the earliest due date comes
            // first. Each matching data row is its own entry, so a voucher with two overdue rows
            // appears twice.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select H.iHeaderId, H.sVoucherNo, D.mAmount1 from tCore_Data_" + y + " D join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where D.iCode = @p0 and (@p1 = 0 or D.iFaTag = @p1) and D.iDueDate > 0 and D.iDueDate < @p2 and H.bSuspended = 0 and H.bCancelled = 0 order by D.iDueDate", iAccount, iFATag, iDate);
            // Columns are read by position: header id, voucher number, then amount.
            return dt.Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), ToDec(dr[2]))).ToArray();
        }

        #endregion

        #region Balances by tag, rates

        /// <summary>
        /// A product's stock (bInventoryData) per warehouse or an account's balance per FA tag on
        /// the date.
        /// </summary>
        public TagwiseBalance[] LoadTagwiseData(int iMasterId, bool bInventoryData, int iAccountingDate, int iCompId, int iUserId)
        {
            string y = Year(iCompId);
            // The inventory branch sums base quantity and stock value per iInvTag over vouchers
            // dated on or before the date that are neither suspended nor cancelled and have
            // bUpdateStocks set. The account branch adds mAmount1 for rows whose iCode is the
            // account and subtracts it for rows where the account is only iBookNo. For example,
            // 500 on iCode and 200 on iBookNo give 300 for that tag. Quantity is always 0 there,
            // and only vouchers with bUpdateFA count.
            string strSql = bInventoryData
                ? "select D.iInvTag iTag, sum(I.fQuantityInBase) fQty, sum(I.mStockValue) mValue from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId where I.iProduct = @p0 and H.iDate <= @p1 and H.bSuspended = 0 and H.bCancelled = 0 and H.bUpdateStocks = 1 group by D.iInvTag"
                : "select D.iFaTag iTag, 0 fQty, sum(case when D.iCode = @p0 then D.mAmount1 else -D.mAmount1 end) mValue from tCore_Data_" + y + " D join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId where (D.iCode = @p0 or D.iBookNo = @p0) and H.iDate <= @p1 and H.bSuspended = 0 and H.bCancelled = 0 and H.bUpdateFA = 1 group by D.iFaTag";
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, strSql, iMasterId, iAccountingDate);
            // Rate comes from StockRate on each row's quantity and value. Reserved quantity is
            // queried once per tag, and only in inventory mode; for accounts it is 0.
            return dt.Rows.Cast<DataRow>().Select(dr => new TagwiseBalance
            {
                Id = ToInt(dr["iTag"]),
                Quantity = ToDec(dr["fQty"]),
                Value = ToDec(dr["mValue"]),
                Rate = StockRate(ToDec(dr["fQty"]), ToDec(dr["mValue"]), true),
                ReservedQuantity = bInventoryData ? GetReservedQty(iMasterId, iAccountingDate, ToInt(dr["iTag"]), iCompId, iUserId, 0) : 0
            }).ToArray();
        }

        /// <summary>
        /// The product's stock per bin on the date (tCore_BinStock).
        /// </summary>
        public TagwiseBalance[] LoadBinwiseData(int iProductId, int iAccountingDate, int iCompId, int iUserId)
        {
            // Sums quantities per bin over stock dated on or before the date, with bin names from
            // the year's bins table. Value and Rate stay at their defaults.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select B.iBinId, B.sName, sum(S.fQuantity) fQty from tCore_BinStock S join tCore_Bins_" + Year(iCompId) + " B on B.iBinId = S.iBinId where S.iProductId = @p0 and S.iDate <= @p1 group by B.iBinId, B.sName", iProductId, iAccountingDate);
            return dt.Rows.Cast<DataRow>().Select(dr => new TagwiseBalance { Id = ToInt(dr[0]), Name = Convert.ToString(dr[1]), Quantity = ToDec(dr[2]) }).ToArray();
        }

        /// <summary>The product's last selling (ID 1) and buying (ID 2) rates in Tag.</summary>
        public IdNamePair[] GetSellingAndBuyingrates(int iProductId, int iLoginId, int iCompId)
        {
            // Both rates come from GetLastRate with zeros for the two middle arguments. The flag
            // chooses selling (true) or buying (false).
            return new[]
            {
                new IdNamePair(1, "Selling", GetLastRate(iProductId, 0, 0, true, iCompId)),
                new IdNamePair(2, "Buying", GetLastRate(iProductId, 0, 0, false, iCompId))
            };
        }

        /// <summary>The item's rate in the vendor's last voucher of the type.</summary>
        public decimal GetOrderRate(int iVoucherType, int iVendor, int iItem, int iCompId, int iLoginId)
        {
            string y = Year(iCompId);
            // The vendor matches either the row's account or its book. The newest voucher by date
            // wins, and a tie goes to the highest header id.
            return ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select top 1 I.mRate from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where H.iVoucherType = @p0 and (D.iCode = @p1 or D.iBookNo = @p1) and I.iProduct = @p2 order by H.iDate desc, H.iHeaderId desc", iVoucherType, iVendor, iItem));
        }

        /// <summary>
        /// The product's profit up to the date: what its sales fetched less their quantity at the
        /// average stock rate.
        /// </summary>
        public decimal GetProfit(int iProduct, int iInvTag, int iFATag, int iDate, int iCompId, int iLoginId)
        {
            string y = Year(iCompId);
            // A tag filter of 0 means any tag. Cancelled vouchers are excluded, but suspended ones
            // are not.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select H.iVoucherType, I.fQuantityInBase, I.mGross from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where I.iProduct = @p0 and (@p1 = 0 or D.iInvTag = @p1) and (@p2 = 0 or D.iFaTag = @p2) and H.iDate <= @p3 and H.bCancelled = 0", iProduct, iInvTag, iFATag, iDate);
            // Only rows whose voucher type passes IsItSales are kept; the other fetched rows are
            // dropped in memory.
            var lstSales = dt.Rows.Cast<DataRow>().Where(dr => FConvert.IsItSales(ToInt(dr[0]))).ToList();
            decimal dQty = 0, dVal = 0, dAlt = 0;
            // A rate-only GetStock call gives the rate on the date for the same tags. Its return
            // value is used, not dVal.
            decimal dRate = GetStock(iProduct, iDate, ref dQty, ref dVal, true, iInvTag, iFATag, ref dAlt, 0, 0, 0, iCompId, iLoginId, null, false, false);
            // Quantities are taken as absolute values, so sales stored with negative quantities
            // still cost a positive amount. For example, gross 1000 over quantity -8 at rate 100
            // gives 1000 - 800 = 200.
            return lstSales.Sum(dr => ToDec(dr[2])) - lstSales.Sum(dr => Math.Abs(ToDec(dr[1]))) * dRate;
        }

        #endregion

        #region Masters, cheques, e-mail, links

        public string GetMasterName(int iMasterTypeId, int iMasterId, int iLangId, int iCompId)
        {
            IdNamePair objName = GetMasterFieldName(iMasterId, iMasterTypeId, iLangId, iCompId);
            // Returns an empty string, not null, when no name comes back.
            return objName == null ? "" : objName.Name;
        }

        public IdNamePair[] GetCurrencyId(string[] arrCurrencyName, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Runs one lookup per name, matching either the name or the code. The result keeps
            // input order and pairs each id with the text that was passed in.
            return arrCurrencyName.Select(n => new IdNamePair(ToInt(Scalar(objDb, null, "select iMasterId from mCore_Currency where sName = @p0 or sCode = @p0", n)), n)).ToArray();
        }

        /// <summary>The book's next cheque number: ID the book, Name the number.</summary>
        public IdNamePair GetNextChequeNoSeries(int iBookNo, int iHeaderId, int iCompId)
        {
            // The book id is echoed as ID, and the number is whatever GetNextChequeNo returns for
            // that book.
            return new IdNamePair(iBookNo, GetNextChequeNo(iBookNo, iCompId));
        }

        private void LogEmail(int iVoucherType, string strVoucherNo, int iHeaderId, int iLoginId, string strEmailId, int iDate, int iTime, int iCompId, bool bPrint)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Without a header id, the header is found from the type and number through StatusOf.
            if (iHeaderId <= 0)
            {
                iHeaderId = StatusOf(objDb, iVoucherType, strVoucherNo, iCompId).HeaderId;
            }
            // The e-mail counter always goes up by one, and the print counter also goes up when
            // bPrint is true. The counter update and the log insert run as two separate
            // statements.
            Execute(objDb, null, "update tCore_Header_" + Year(iCompId) + " set iEmailCount = iEmailCount + 1" + (bPrint ? ", iPrintCount = iPrintCount + 1" : "") + " where iHeaderId = @p0", iHeaderId);
            // Each call adds one log row, with a null address stored as an empty string.
            Execute(objDb, null, "insert into tCore_EmailSent (iHeaderId, iUserId, sEmailId, iDate, iTime) values (@p0, @p1, @p2, @p3, @p4)", iHeaderId, iLoginId, strEmailId ?? "", iDate, iTime);
        }

        public void IncrementEmailCount(int iVoucherType, string strVoucherNo, int iHeaderId, int iLoginId, string strEmailId, int iDate, int iTime, int iCompId)
        {
            // With bPrint false, only the e-mail count rises.
            LogEmail(iVoucherType, strVoucherNo, iHeaderId, iLoginId, strEmailId, iDate, iTime, iCompId, false);
        }

        public void IncrementPrintEmailCount(int iVoucherType, string strVoucherNo, int iHeaderId, int iLoginId, string strEmailId, int iDate, int iTime, int iCompId)
        {
            // With bPrint true, both the e-mail and the print counts rise.
            LogEmail(iVoucherType, strVoucherNo, iHeaderId, iLoginId, strEmailId, iDate, iTime, iCompId, true);
        }

        /// <summary>How many vouchers of each type involve the account: ID the type, Tag the count.</summary>
        public IdNamePair[] GetVoucherCountsByAcc(int iAcc, int iCompId, int iLoginId)
        {
            string y = Year(iCompId);
            // A voucher is counted once per type even when several of its rows name the account,
            // as either iCode or iBookNo. Suspended and cancelled vouchers count too.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select H.iVoucherType, count(distinct H.iHeaderId) iCount from tCore_Header_" + y + " H join tCore_Data_" + y + " D on D.iHeaderId = H.iHeaderId where D.iCode = @p0 or D.iBookNo = @p0 group by H.iVoucherType", iAcc);
            // Name holds the count as text and Tag holds it as a number.
            return dt.Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), ToInt(dr[1]))).ToArray();
        }

        /// <summary>The voucher of the first listed row with only the listed rows.</summary>
        public Transaction LoadPartialTransaction(int[] arrBodyId, int iCompId)
        {
            // A null or empty input returns null without running a query.
            if (arrBodyId == null || arrBodyId.Length == 0)
            {
                return null;
            }
            // The voucher is loaded through the first body id. Listed ids that belong to another
            // voucher are dropped by the filter below.
            Transaction objTrans = LoadVoucherById(0, arrBodyId[0], LoadTransactionBy.BodyId, iCompId, 0);
            if (objTrans != null)
            {
                // The remaining rows keep the loaded voucher's order, not the order of arrBodyId.
                objTrans.BodyData = objTrans.BodyData.Where(b => arrBodyId.Contains(b.BodyId)).ToArray();
            }
            return objTrans;
        }

        public Transaction LoadPartialTransaction(IdNamePair[] arrBodyId, int iCompId)
        {
            // Each pair's ID is taken as a body id.
            return LoadPartialTransaction(arrBodyId.Select(p => p.ID).ToArray(), iCompId);
        }

        /// <summary>
        /// The rows of link vouchers of the type that link to the base row: ID the header, Name the
        /// voucher number, Tag the row's transaction id.
        /// </summary>
        public IdNamePair[] GetLinkTransactionId(int iBaseVT, int iLinkVT, long iBaseTrans, int iCompId)
        {
            string y = Year(iCompId);
            // Link rows whose iRefId is the base transaction are joined to their own data row and
            // header. Only headers of iLinkVT are kept.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select H.iHeaderId, H.sVoucherNo, L.iTransactionId from tCore_Links_" + y + " L join tCore_Data_" + y + " D on D.iTransactionId = L.iTransactionId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where L.iRefId = @p0 and H.iVoucherType = @p1", iBaseTrans, iLinkVT);
            return dt.Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), Convert.ToInt64(dr[2]))).ToArray();
        }

        /// <summary>The headers of vouchers of the first type that vouchers of the second type link to.</summary>
        public List<int> CheckLinkExists(int iFromVoucherType, int iToVoucherType, int iCompId)
        {
            string y = Year(iCompId);
            // Each link row is joined twice: through iRefId to the base row and header (BD, BH),
            // and through iTransactionId to the linking row and header (LD, LH). The distinct
            // base-side header ids are returned.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select distinct BD.iHeaderId from tCore_Links_" + y + " L join tCore_Data_" + y + " BD on BD.iTransactionId = L.iRefId join tCore_Header_" + y + " BH on BH.iHeaderId = BD.iHeaderId join tCore_Data_" + y +
                " LD on LD.iTransactionId = L.iTransactionId join tCore_Header_" + y + " LH on LH.iHeaderId = LD.iHeaderId where BH.iVoucherType = @p0 and LH.iVoucherType = @p1", iFromVoucherType, iToVoucherType);
            return dt.Rows.Cast<DataRow>().Select(dr => ToInt(dr[0])).ToList();
        }

        public int[] GetVoucherDates(int[] arrBodyIds, int iCompId)
        {
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Runs one query per body id and returns the dates in input order, each as the
            // header's stored iDate.
            return arrBodyIds.Select(b => ToInt(Scalar(objDb, null, "select H.iDate from tCore_Data_" + y + " D join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId where D.iBodyId = @p0", b))).ToArray();
        }

        #endregion
    }
}
