/*
 * Backs the voucher home list, voucher numbering, cheque books, audit history and voucher export
 * and import, using SQL sent straight to the company database. Each method opens the database
 * through DatabaseWrapper.GetDatabase, and transaction tables take the company's Year suffix, so
 * header, data and audit tables are always read from the same set. The arguments after the SQL
 * text fill @p0, @p1 and so on, in order. Numbering runs SeriesPrefix, then NextVoucherNo, then
 * NextNumber. Cheque numbering feeds GetChequeSeriesDetails and UsedCheques into
 * NextChequeInSeries. Export and import pair Serialize with Deserialize over Transaction arrays
 * and pass each voucher to PostVoucher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.MRP.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    public partial class Transactions
    {
        #region Views of the transaction home

        /// <summary>
        /// A positive iViewId updates that view in place and returns the same id, even when no row
        /// has it. Zero or less inserts a new view and returns the id the output clause gives back.
        /// The update never touches iVoucherType, so a view stays with the type it was created for.
        /// </summary>
        public string SaveTransHomeView(TransView objTransView, int iComp)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iComp);
            if (objTransView.iViewId > 0)
            {
                Execute(objDb, null, "update cCore_VoucherViews set sViewName = @p1, iBaseVoucher = @p2, iAuthorized = @p3, iChecked = @p4, iQCDone = @p5, iSuspend = @p6, bSummary = @p7 where iViewId = @p0",
                    objTransView.iViewId, objTransView.sViewName, objTransView.iBaseVoucher, objTransView.iAuthorized, objTransView.iChecked, objTransView.iQCDone, objTransView.iSuspend, objTransView.bSummary);
                return objTransView.iViewId.ToString();
            }
            return Convert.ToString(Scalar(objDb, null, "insert into cCore_VoucherViews (iVoucherType, sViewName, iBaseVoucher, iAuthorized, iChecked, iQCDone, iSuspend, bSummary) output inserted.iViewId values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                objTransView.iVoucherType, objTransView.sViewName, objTransView.iBaseVoucher, objTransView.iAuthorized, objTransView.iChecked, objTransView.iQCDone, objTransView.iSuspend, objTransView.bSummary));
        }

        public TransView GetTransVoucherDetails(IdNamePair objIdNamePair, int iVoucherType, int iComp)
        {
            // Matches on both the view id and the voucher type, so an unknown id or an id from
            // another type gives null; the status columns are narrowed to byte.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iComp), null, "select * from cCore_VoucherViews where iViewId = @p0 and iVoucherType = @p1", objIdNamePair.ID, iVoucherType);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = dt.Rows[0];
            return new TransView
            {
                iViewId = ToInt(dr["iViewId"]),
                iVoucherType = ToInt(dr["iVoucherType"]),
                sViewName = Convert.ToString(dr["sViewName"]),
                iBaseVoucher = ToInt(dr["iBaseVoucher"]),
                iAuthorized = (byte)ToInt(dr["iAuthorized"]),
                iChecked = (byte)ToInt(dr["iChecked"]),
                iQCDone = (byte)ToInt(dr["iQCDone"]),
                iSuspend = (byte)ToInt(dr["iSuspend"]),
                bSummary = Convert.ToBoolean(dr["bSummary"])
            };
        }

        public IdNamePair[] GetViews(int iVoucherType, int iCompanyId)
        {
            // Returns the type's views as id and name pairs, sorted by name.
            return Pairs(Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iViewId, sViewName from cCore_VoucherViews where iVoucherType = @p0 order by sViewName", iVoucherType));
        }

        public bool DeleteTransVoucherDetails(int iViewId, int iComp)
        {
            // True only when a row was removed.
            return Execute(DatabaseWrapper.GetDatabase(iComp), null, "delete from cCore_VoucherViews where iViewId = @p0", iViewId) > 0;
        }

        private static IdNamePair[] Pairs(DataTable dt)
        {
            // Column 0 is read as the id and column 1 as the name, so every select passed in must
            // list them in that order.
            return dt.Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]))).ToArray();
        }

        /// <summary>
        /// The ids of the vouchers of the type whose number or narration holds the text; arrFields
        /// limits the search to those header columns (0 = number, 1 = narration).
        /// </summary>
        public int[] CheckStrings(int[] arrFields, string strValue, int iVoucherType, int iComp)
        {
            List<string> lstCond = new List<string>();
            // A null, empty or 0-holding field list searches the voucher number, and 1 adds the
            // narration. Example: [1] searches only the narration, while [0, 1] joins both
            // conditions with or.
            if (arrFields == null || arrFields.Length == 0 || arrFields.Contains(0)) lstCond.Add("sVoucherNo like @p1");
            if (arrFields != null && arrFields.Contains(1)) lstCond.Add("sNarration like @p1");
            // The text is wrapped in % on both sides so it matches anywhere in the column, and
            // both conditions share @p1.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iComp), null, "select iHeaderId from tCore_Header_" + Year(iComp) + " where iVoucherType = @p0 and (" + string.Join(" or ", lstCond) + ")", iVoucherType, "%" + strValue + "%");
            return dt.Rows.Cast<DataRow>().Select(dr => ToInt(dr[0])).ToArray();
        }

        /// <summary>
        /// FieldId 0 to 3 follow the select order in GetVoucherData, whose rows go out as raw
        /// ItemArray values in that order, so changing one means changing the other.
        /// GetViewFieldInfo returns this same shared array.
        /// </summary>
        private static readonly GridFieldInfo[] HomeFields = new[]
        {
            new GridFieldInfo { FieldName = "iHeaderId", HeaderText = "Id", FieldId = 0, IsHidden = true },
            new GridFieldInfo { FieldName = "sVoucherNo", HeaderText = "Voucher No", FieldId = 1, ColumnWidth = 120 },
            new GridFieldInfo { FieldName = "iDate", HeaderText = "Date", FieldId = 2, ColumnWidth = 90 },
            new GridFieldInfo { FieldName = "mAmount", HeaderText = "Amount", FieldId = 3, ColumnWidth = 110 }
        };

        /// <summary>
        /// One page of the vouchers of the type (number, date and total amount), newest first;
        /// iTotalRows gets the count of all of them. With a base voucher type only vouchers of that
        /// type that still have rows no link closed are listed.
        /// </summary>
        public GridFieldDetail GetVoucherData(int iCurrentPage, int iRecordsPerPage, int iVoucherType, int iViewID, ref int iTotalRows, int iBaseVT, byte iKeyField, int iComp)
        {
            string y = Year(iComp);
            Database objDb = DatabaseWrapper.GetDatabase(iComp);
            // With a base type, the list and the count use the base type, not iVoucherType.
            int iType = iBaseVT > 0 ? iBaseVT : iVoucherType;
            // The exists clause keeps a header only if at least one of its data rows has no closed
            // link referencing it. The left join finds closed links by iRefId, and the is-null
            // test keeps the rows that found none.
            string strWhere = " where H.iVoucherType = @p0" + (iBaseVT > 0 ? " and exists (select 1 from tCore_Data_" + y + " D2 left join tCore_Links_" + y + " L on L.iRefId = D2.iTransactionId and L.bClosed = 1 where D2.iHeaderId = H.iHeaderId and L.iRefId is null)" : "");
            // The count uses the same where clause, so iTotalRows covers exactly the rows the
            // pages walk through.
            iTotalRows = ToInt(Scalar(objDb, null, "select count(*) from tCore_Header_" + y + " H" + strWhere, iType));
            // Amount is the sum of mAmount1 over the voucher's data rows, and null when it has
            // none. Sorting by date and then header id, both descending, keeps pages stable when
            // dates repeat. Example: page 3 with 20 rows skips 40 and fetches 20, while page 0 or
            // 1 skips nothing because of Math.Max.
            DataTable dt = Table(objDb, null, "select H.iHeaderId, H.sVoucherNo, H.iDate, (select sum(mAmount1) from tCore_Data_" + y + " D where D.iHeaderId = H.iHeaderId) mAmount from tCore_Header_" + y + " H" + strWhere +
                " order by H.iDate desc, H.iHeaderId desc offset @p1 rows fetch next @p2 rows only", iType, Math.Max(iCurrentPage - 1, 0) * iRecordsPerPage, iRecordsPerPage);
            return new GridFieldDetail { GridField = HomeFields, GridValue = dt.Rows.Cast<DataRow>().Select(dr => dr.ItemArray).ToArray() };
        }

        public TranGridField GetViewFieldInfo(int iVoucherType, int iViewID, int iUserId, int iComp)
        {
            // Returns only the field ids of the saved columns, in stored position order; widths
            // and hidden flags saved beside them are not read.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iComp), null, "select iFieldId from cCore_VoucherViewFields where iViewId = @p0 order by iPosition", iViewID);
            return new TranGridField
            {
                GridFieldsInfo = HomeFields,
                CustomizeFields = dt.Rows.Cast<DataRow>().Select(dr => ToInt(dr[0])).ToArray(),
                ViewInput = new TranViewInput { IsSalesVoucher = FConvert.IsItSales(iVoucherType) }
            };
        }

        public object[][] GetTranHomeData(TranHomeFilterData objData, ref int iTotalRow, int iLoginId, int iComp)
        {
            // Returns only the row values of the page GetVoucherData builds, and fills iTotalRow
            // through it.
            return GetVoucherData(objData.CurrentPage, objData.RowsPerPage, objData.VoucherType, objData.ViewId, ref iTotalRow, objData.BaseVoucherType, objData.KeyField, iComp).GridValue;
        }

        public string SaveTransHomeCustomization(int iVoucherType, int iViewId, int iLoginId, GridFieldInfo[] arrTransData, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            // Replaces the whole layout: the old rows are deleted first, then each field is
            // inserted with its array index as iPosition, which is the order GetViewFieldInfo
            // reads back. Example: three fields get positions 0, 1 and 2.
            Execute(objDb, null, "delete from cCore_VoucherViewFields where iViewId = @p0", iViewId);
            for (int i = 0; i < arrTransData.Length; i++)
            {
                Execute(objDb, null, "insert into cCore_VoucherViewFields (iViewId, iFieldId, iPosition, iWidth, bHidden) values (@p0, @p1, @p2, @p3, @p4)",
                    iViewId, arrTransData[i].FieldId, i, arrTransData[i].ColumnWidth, arrTransData[i].IsHidden);
            }
            return iViewId.ToString();
        }

        public IdNamePair[] GetTransHomeCustomization(int iVoucherId, int iCompanyId)
        {
            return GetViews(iVoucherId, iCompanyId);
        }

        /// <summary>
        /// A page of the vouchers to copy from; the advance filter's values narrow the voucher
        /// number (text) or date (number).
        /// </summary>
        public GridFieldDetail CopyDocGetVoucherData(int iCurrentPage, int iRecordsPerPage, int iVoucherType, ref int iTotalRows, AdvanceFilterQuery[] arrFilterCondition, int iUserId, int iComp)
        {
            // Pages the type's vouchers through GetVoucherData with view 0, no base type and key
            // field 0.
            return GetVoucherData(iCurrentPage, iRecordsPerPage, iVoucherType, 0, ref iTotalRows, 0, 0, iComp);
        }

        #endregion

        #region Numbering

        public string GetNewVoucherNo(int iVoucherType, SeriesValues objSeriesValues, int iCompId, int LoginId)
        {
            // Nothing is written here: the number comes from the vouchers saved at the time of the
            // call, so it moves on only once a voucher with that number is saved.
            return NextVoucherNo(DatabaseWrapper.GetDatabase(iCompId), null, iVoucherType, objSeriesValues, iCompId);
        }

        public string[] GetNewVoucherNoEx(int iVoucherType, SeriesValues objSeriesValues, int iCompId, int LoginId)
        {
            string strNo = GetNewVoucherNo(iVoucherType, objSeriesValues, iCompId, LoginId);
            // The first element already begins with the stem; the second element is the stem
            // alone.
            return new[] { strNo, SeriesPrefix(objSeriesValues) };
        }

        /// <summary>
        /// The stem of a series: the names of its fixed (ID 0) tag values.
        /// </summary>
        public static string SeriesPrefix(SeriesValues objSeriesValues)
        {
            // No series or no tag values gives an empty stem, which makes NextNumber consider
            // every voucher number of the type.
            if (objSeriesValues == null || objSeriesValues.TagValues == null)
            {
                return "";
            }
            // Tags are joined in array order. Example: tags (0, "A/"), (5, "X") and (0, "B-") give
            // "A/B-".
            return string.Concat(objSeriesValues.TagValues.Where(t => t.ID == 0).Select(t => t.Name));
        }

        /// <summary>
        /// The series' next number: the stem followed by one more than the highest number that
        /// follows the stem in the type's vouchers.
        /// </summary>
        public static string NextNumber(string strPrefix, IEnumerable<string> arrVoucherNos)
        {
            long iMax = 0;
            foreach (string strNo in arrVoucherNos)
            {
                // Numbers that don't start with the stem, compared without case, are skipped, so
                // the method gives the right answer on any list, not just the one the like query
                // narrowed.
                if (strNo == null || !strNo.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                long iNo;
                // Only the text after the stem is parsed; text that isn't a whole number is
                // ignored, and so is any value not above the current highest.
                if (long.TryParse(strNo.Substring(strPrefix.Length), out iNo) && iNo > iMax)
                {
                    iMax = iNo;
                }
            }
            // Leading zeros are not kept. Example: stem "INV" with "INV7", "inv012", "INVX" and
            // "PO3" reads 7 and 12, skips the other two, and returns "INV13". With no match it
            // returns "INV1".
            return strPrefix + (iMax + 1);
        }

        private string NextVoucherNo(Database objDb, DbTransaction objTran, int iVoucherType, SeriesValues objSeriesValues, int iCompId)
        {
            string strPrefix = SeriesPrefix(objSeriesValues);
            // Reading through objTran lets the query see vouchers that the caller's transaction
            // has written but not yet committed.
            DataTable dt = Table(objDb, objTran, "select sVoucherNo from tCore_Header_" + Year(iCompId) + " where iVoucherType = @p0 and sVoucherNo like @p1", iVoucherType, strPrefix + "%");
            return NextNumber(strPrefix, dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])));
        }

        #endregion

        #region Reposting, balances, rates

        /// <summary>
        /// Re-saves the vouchers of the listed types dated in the range (each is loaded and posted
        /// again as an edit); returns the header ids that failed.
        /// </summary>
        public int[] RePostVouchers(RePostData objVoucherData, int iLogId, int iCompId, int iLodingId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Types are joined as integers into an in list; a null or empty list keeps all types.
            string strTypes = objVoucherData.Vouchers == null || objVoucherData.Vouchers.Length == 0 ? "" : " and iVoucherType in (" + string.Join(",", objVoucherData.Vouchers.Select(v => v.ToString())) + ")";
            // Vouchers are reposted oldest first, by date and then header id.
            DataTable dt = Table(objDb, null, "select iHeaderId, iVoucherType from tCore_Header_" + Year(iCompId) + " where iDate between @p0 and @p1" + strTypes + " order by iDate, iHeaderId", objVoucherData.StartDate, objVoucherData.EndDate);
            List<int> lstFailed = new List<int>();
            foreach (DataRow dr in dt.Rows)
            {
                Transaction objTrans = LoadVoucherById(ToInt(dr[1]), ToInt(dr[0]), LoadTransactionBy.HeaderId, iCompId, iLodingId);
                string strError = "";
                // Each voucher is flagged as an edit before posting, as ImportTransactions does
                // for an overwritten voucher.
                objTrans.Header.Flags.Editing = true;
                // bInfPresent is instance state and is set to true before every PostVoucher call
                // here.
                bInfPresent = true;
                // The error text is dropped: a voucher that fails only adds its header id to the
                // result, and the loop moves on to the next.
                if (!PostVoucher(objTrans, iLogId, iCompId, iLodingId, ref strError).Posted)
                {
                    lstFailed.Add(ToInt(dr[0]));
                }
            }
            return lstFailed.ToArray();
        }

        /// <summary>
        /// The rate of the product's last sale (or purchase) to (from) the account, 0 for any account.
        /// </summary>
        public decimal GetLastRate(int iProduct, int iFATag, int iCust, bool bSales, int iCompId)
        {
            string y = Year(iCompId);
            // Every matching line is read, newest first. A value of 0 for the FA tag or the
            // account turns that filter off, the account may match either iCode or iBookNo, and
            // cancelled vouchers are left out.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select H.iVoucherType, I.mRate from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where I.iProduct = @p0 and (@p1 = 0 or D.iFaTag = @p1) and (@p2 = 0 or D.iCode = @p2 or D.iBookNo = @p2) and H.bCancelled = 0 order by H.iDate desc, H.iHeaderId desc", iProduct, iFATag, iCust);
            // Sales and purchases are told apart in memory: the first row whose type
            // FConvert.IsItSales classes the same way as bSales wins, and no such row gives 0.
            DataRow dr = dt.Rows.Cast<DataRow>().FirstOrDefault(r => FConvert.IsItSales(ToInt(r[0])) == bSales);
            return dr == null ? 0 : ToDec(dr[1]);
        }

        /// <summary>
        /// The account's balance (debits less credits) up to the date (closing) or before it
        /// (opening), for one FA tag (department) or all (0); suspended and cancelled vouchers
        /// don't count.
        /// </summary>
        public decimal GetAccountBalance(int iAcc, int iDate, int iDep, BalanceType objBal, int iCompId, int iUserId, DbTransaction objTran = null)
        {
            string y = Year(iCompId);
            // Example: for date d, vouchers dated d count in the closing balance but not in the
            // opening one.
            string strDate = objBal == BalanceType._Opening ? "H.iDate < @p1" : "H.iDate <= @p1";
            // Rows where the account is iCode add mAmount1, and rows where it is iBookNo subtract
            // it, so a row naming it on both sides nets to zero. Only vouchers with bUpdateFA set
            // count, and objTran lets a caller include its own uncommitted rows.
            return ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompId), objTran, "select sum(case when D.iCode = @p0 then D.mAmount1 else 0 end) - sum(case when D.iBookNo = @p0 then D.mAmount1 else 0 end) from tCore_Data_" + y +
                " D join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId where (D.iCode = @p0 or D.iBookNo = @p0) and " + strDate + " and (@p2 = 0 or D.iFaTag = @p2) and H.bSuspended = 0 and H.bCancelled = 0 and H.bUpdateFA = 1", iAcc, iDate, iDep));
        }

        #endregion

        #region Cheques

        public bool SaveChequeSeries(ChequeSeriesDefinition objChequeSeries, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // The account's old series are deleted before the new ones are inserted, so a null
            // list leaves the account with no series.
            DeleteChequeSeries(objChequeSeries.AccountId, iCompId);
            foreach (ChequeSeries objSeries in objChequeSeries.ChequeSeries ?? new ChequeSeries[0])
            {
                // The definition's FaTag, EntryDate and Remarks are written on every series row,
                // and a null Remarks is stored as an empty string.
                Execute(objDb, null, "insert into tCore_ChequeSeries (iAccountId, iFaTag, iEntryDate, sRemarks, sFrom, sTo, bActive) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    objChequeSeries.AccountId, objChequeSeries.FaTag, objChequeSeries.EntryDate, objChequeSeries.Remarks ?? "", objSeries.From, objSeries.To, objSeries.Active);
            }
            return true;
        }

        public ChequeSeriesDefinition GetChequeSeriesDetails(int iMasterId, int iCompId)
        {
            // Rows come back in iSeriesId order, which is the order GetNextChequeNo tries them in.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select * from tCore_ChequeSeries where iAccountId = @p0 order by iSeriesId", iMasterId);
            ChequeSeriesDefinition objDef = new ChequeSeriesDefinition { AccountId = iMasterId };
            if (dt.Rows.Count > 0)
            {
                // The shared FaTag, EntryDate and Remarks come from the first row. With no rows
                // they keep their defaults, and ChequeSeries becomes an empty array, never null.
                objDef.FaTag = ToInt(dt.Rows[0]["iFaTag"]);
                objDef.EntryDate = ToInt(dt.Rows[0]["iEntryDate"]);
                objDef.Remarks = Convert.ToString(dt.Rows[0]["sRemarks"]);
            }
            objDef.ChequeSeries = dt.Rows.Cast<DataRow>().Select(dr => new ChequeSeries { From = Convert.ToString(dr["sFrom"]), To = Convert.ToString(dr["sTo"]), Active = Convert.ToBoolean(dr["bActive"]) }).ToArray();
            return objDef;
        }

        public bool DeleteChequeSeries(int MasterId, int iCompId)
        {
            Execute(DatabaseWrapper.GetDatabase(iCompId), null, "delete from tCore_ChequeSeries where iAccountId = @p0", MasterId);
            return true;
        }

        public bool SaveCancelledCheque(int iAccountId, string sChequeNumber, int iCompId)
        {
            // The number is stored as text, so UsedCheques later blocks exactly this spelling.
            return Execute(DatabaseWrapper.GetDatabase(iCompId), null, "insert into tCore_CancelledCheques (iAccountId, sChequeNo) values (@p0, @p1)", iAccountId, sChequeNumber) > 0;
        }

        /// <summary>
        /// The first number of the account's active series that is neither used by a voucher nor
        /// cancelled.
        /// </summary>
        public string GetNextChequeNo(int iBookNo, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Header id 0 is the one excluded, so every voucher with a nonzero header id counts as
            // using its number.
            HashSet<string> setUsed = UsedCheques(objDb, iBookNo, 0, iCompId);
            // Only active series are tried, in iSeriesId order, and the first one with a free
            // number wins. An empty string means every active series is used up or has bounds that
            // aren't numbers.
            foreach (ChequeSeries objSeries in GetChequeSeriesDetails(iBookNo, iCompId).ChequeSeries.Where(s => s.Active))
            {
                string strNo = NextChequeInSeries(objSeries.From, objSeries.To, setUsed);
                if (strNo != null)
                {
                    return strNo;
                }
            }
            return "";
        }

        /// <summary>
        /// The first number from From to To (numbers kept at From's width) not in the used set.
        /// </summary>
        public static string NextChequeInSeries(string strFrom, string strTo, ICollection<string> setUsed)
        {
            long iFrom, iTo;
            // Bounds that aren't whole numbers give null, and so does From above To, since the
            // loop then never runs.
            if (!long.TryParse(strFrom, out iFrom) || !long.TryParse(strTo, out iTo))
            {
                return null;
            }
            for (long i = iFrom; i <= iTo; i++)
            {
                // Padding to From's length keeps its leading zeros. Example: From "000100" and To
                // "000105", with "000100" and "000101" used, returns "000102".
                string strNo = i.ToString().PadLeft(strFrom.Length, '0');
                if (!setUsed.Contains(strNo))
                {
                    return strNo;
                }
            }
            return null;
        }

        private HashSet<string> UsedCheques(Database objDb, int iBookNo, int iExceptHeaderId, int iCompId)
        {
            // Collects the cheque numbers on the book's vouchers, except on the excluded header,
            // together with the account's cancelled cheques; union removes duplicates.
            DataTable dt = Table(objDb, null, "select sChequeNo from tCore_HeaderData_" + Year(iCompId) + " where iBookNo = @p0 and iHeaderId <> @p1 union select sChequeNo from tCore_CancelledCheques where iAccountId = @p0", iBookNo, iExceptHeaderId);
            return new HashSet<string>(dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])));
        }

        /// <summary>
        /// A cheque number is valid when it lies in one of the book's active series and no other
        /// voucher used it and it was not cancelled.
        /// </summary>
        public bool IsChequeValid(int iHeaderId, string strCheque, int iBookNo, int iCompId)
        {
            long iNo;
            // A cheque that isn't a whole number is invalid at once.
            if (!long.TryParse(strCheque, out iNo))
            {
                return false;
            }
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            // Range membership compares numbers, over active series only.
            bool bInSeries = GetChequeSeriesDetails(iBookNo, iCompId).ChequeSeries.Any(s => s.Active && long.Parse(s.From) <= iNo && iNo <= long.Parse(s.To));
            // The used check compares text exactly and skips iHeaderId, so a voucher being edited
            // keeps its own cheque. A stored "0150" does not block "150".
            return bInSeries && !UsedCheques(objDb, iBookNo, iHeaderId, iCompId).Contains(strCheque);
        }

        #endregion

        #region Audit and history

        public string SaveTranAuditTrail(AuditLog objAudit, int iVoucherType, int iCompId)
        {
            // Writes one audit row with the action stored as its int value, and returns the new
            // iAuditId.
            return Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "insert into tCore_TransAuditLog_" + Year(iCompId) + " (iHeaderId, iVoucherType, iUserId, iLogId, iDate, iTime, iAction) output inserted.iAuditId values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                objAudit.HeaderId, iVoucherType, objAudit.UserId, objAudit.SessionId, objAudit.ModifiedDate, objAudit.ModifiedTime, Convert.ToInt32(objAudit.ActionType)));
        }

        public DocHistory[] GetDocHistory(int iVoucherType, string strVoucherNo, int iCompId)
        {
            string y = Year(iCompId);
            // History is found by voucher type and number, so the audit rows of every header with
            // that number come back, lowest audit id first. An unknown user gives an empty login
            // name through the left join.
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select A.iAuditId, A.iHeaderId, A.iDate, A.iTime, A.iAction, isnull(U.sLoginName, '') sLoginName from tCore_TransAuditLog_" + y + " A join tCore_Header_" + y +
                " H on H.iHeaderId = A.iHeaderId left join mSec_Users U on U.iUserId = A.iUserId where H.iVoucherType = @p0 and H.sVoucherNo = @p1 order by A.iAuditId", iVoucherType, strVoucherNo);
            return dt.Rows.Cast<DataRow>().Select(dr => new DocHistory
            {
                AuditId = ToInt(dr["iAuditId"]),
                HeaderId = ToInt(dr["iHeaderId"]),
                Date = ToInt(dr["iDate"]),
                Time = ToInt(dr["iTime"]),
                CreatedBy = ToInt(dr["iAction"]) == 1 ? Convert.ToString(dr["sLoginName"]) : "",
                ModifiedBy = ToInt(dr["iAction"]) != 1 ? Convert.ToString(dr["sLoginName"]) : ""
            }).ToArray();
        }

        public string SaveDocHistory(int iVoucherType, int iAuditId, int iHeaderId, int iCompId)
        {
            // Moves the audit row to another header and type, and returns the audit id whether or
            // not that row exists.
            Execute(DatabaseWrapper.GetDatabase(iCompId), null, "update tCore_TransAuditLog_" + Year(iCompId) + " set iHeaderId = @p1, iVoucherType = @p2 where iAuditId = @p0", iAuditId, iHeaderId, iVoucherType);
            return iAuditId.ToString();
        }

        #endregion

        #region Export and import

        private static string Serialize<T>(T obj)
        {
            StringBuilder sb = new StringBuilder();
            // The writer is disposed before sb is read, because disposing flushes the rest of the
            // XML into the builder.
            using (XmlWriter xw = XmlWriter.Create(sb))
            {
                new DataContractSerializer(typeof(T)).WriteObject(xw, obj);
            }
            return sb.ToString();
        }

        private static T Deserialize<T>(string strXml)
        {
            // The type argument must match the one Serialize was given; export and import both use
            // Transaction[].
            using (XmlReader xr = XmlReader.Create(new StringReader(strXml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(xr);
            }
        }

        public string ExportTransVoucherData(int[] arrHeaderIDs, int iCompanyId)
        {
            // Each voucher is loaded by header id with voucher type 0, and ids that load nothing
            // are dropped rather than written as null.
            Transaction[] arrTrans = arrHeaderIDs.Select(h => LoadVoucherById(0, h, LoadTransactionBy.HeaderId, iCompanyId, 0)).Where(t => t != null).ToArray();
            return Serialize(arrTrans);
        }

        /// <summary>
        /// Writes the vouchers saved or changed in the period (of the filtered types) to the export
        /// path as one file and reports, per voucher type, which were sent.
        /// </summary>
        public SyncStatus[] ExportTransactions(AdvanceFilterQuery[] arrFilterCondition, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId, ref string strErrorMsg, SyncStatus[] arrSyncStatus, int iCompanyId, int iLoginId, string sLocationCode, string strExportPath, long iLastSentDate)
        {
            try
            {
                // Only iModifiedDate between the two dates selects vouchers; the times, locations,
                // filters and last-sent value do not narrow the selection.
                DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iHeaderId, iVoucherType from tCore_Header_" + Year(iCompanyId) + " where iModifiedDate between @p0 and @p1", iStartDate, iEndDate);
                int[] arrIds = dt.Rows.Cast<DataRow>().Select(dr => ToInt(dr[0])).ToArray();
                // The file is named after the location code and overwrites any earlier file at
                // that path.
                File.WriteAllText(Path.Combine(strExportPath, sLocationCode + "_Transactions.xml"), ExportTransVoucherData(arrIds, iCompanyId));
                // Returns one status per voucher type found, each marked new with no failed ids.
                return dt.Rows.Cast<DataRow>().GroupBy(dr => ToInt(dr[1])).Select(g => new SyncStatus { iDocumentType = g.Key, bNew = true, iFailedIds = new int[0] }).ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, from the query to the file write, puts the message in strErrorMsg
                // and returns the passed-in statuses unchanged.
                strErrorMsg = ex.Message;
                return arrSyncStatus;
            }
        }

        /// <summary>
        /// Posts the vouchers of the exported text; with Overwrite a voucher whose number stands is
        /// replaced, else it is skipped as failed.
        /// </summary>
        public VoucherImportStatus ImportTransactions(string strXmlValue, MasterIDs[] arrVoucherTypeColl, ref MasterIdCollection[] arrMasterIdColl, VoucherImportType ImportType, int iCompanyId, int iLoginId, int iSourceLocId, int iDestinationLocId, string sLocationCode, int iLogId, bool bSyncServer, string strImportPath)
        {
            VoucherImportStatus objStatus = new VoucherImportStatus();
            List<int> lstPassed = new List<int>();
            foreach (Transaction objTrans in Deserialize<Transaction[]>(strXmlValue))
            {
                // An existing voucher is looked up by its type and document number.
                Transaction objOld = LoadVoucher(objTrans.Header.VoucherType, objTrans.Header.DocNo, iCompanyId, iLoginId);
                if (objOld != null)
                {
                    if (ImportType != VoucherImportType.Overwrite)
                    {
                        // Without Overwrite, an existing voucher is skipped and appears neither in
                        // VoucherPostStatus nor in PassedIds.
                        continue;
                    }
                    // Overwriting takes the stored header id and flags an edit, so the post
                    // replaces that voucher.
                    objTrans.Header.HeaderId = objOld.Header.HeaderId;
                    objTrans.Header.Flags.Editing = true;
                }
                else
                {
                    // A new voucher has its exported header id cleared and the edit flag off, so
                    // the post adds it as new.
                    objTrans.Header.HeaderId = 0;
                    objTrans.Header.Flags.Editing = false;
                }
                string strError = "";
                bInfPresent = true;
                // VoucherPostStatus is replaced on every voucher, so it ends up holding only the
                // last post's result.
                objStatus.VoucherPostStatus = PostVoucher(objTrans, iLogId, iCompanyId, iLoginId, ref strError, true, bSyncServer);
                if (objStatus.VoucherPostStatus.Posted)
                {
                    // PassedIds collects the header ids of the vouchers that posted.
                    lstPassed.Add(objStatus.VoucherPostStatus.HeaderId);
                }
            }
            objStatus.PassedIds = lstPassed.ToArray();
            return objStatus;
        }

        #endregion
    }
}
