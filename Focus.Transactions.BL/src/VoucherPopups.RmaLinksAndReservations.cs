using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;
using GridHeaderDetails = Focus.Transactions.DataStructs.GridHeaderDetails;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// The popups of a voucher that the service (029) dispatches through IVoucherPopups: serial
    /// numbers (tCore_Rma_{year}: a row's serials, sRmaNo), batches (tCore_Batch_{year}: a batch's
    /// number and dates on the row that brought it in; tCore_Indta_{year}.iBatchId ties each stock
    /// row to its batch), department appropriation, grid layouts, cheques, links to base documents
    /// (tCore_Links_{year}: what a row took of a base row, iRefId its transaction id), invoices of
    /// returns, bounced cheques and reservations. Stock rows are signed: inward positive, outward
    /// negative.
    /// </summary>
    public partial class VoucherPopups : IVoucherPopups
    {
        /// <summary>Body ids of other rows of the voucher, given as "1,2,3"; none gives an empty list.</summary>
        private static List<object> BodyIds(string sBodyIds)
        {
            return (sBodyIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (object)Convert.ToInt32(s.Trim())).ToList();
        }

        /// <summary>" and {column} not in (@pN, …)" for the values, which are appended to arrValues.</summary>
        private static string NotIn(string strColumn, List<object> lstIds, List<object> arrValues)
        {
            if (lstIds.Count == 0)
                return "";
            int iFirst = arrValues.Count;
            arrValues.AddRange(lstIds);
            return " and " + strColumn + " not in (" + string.Join(", ", Enumerable.Range(iFirst, lstIds.Count).Select(i => "@p" + i)) + ")";
        }

        #region Serial numbers (RMA)

        /// <summary>
        /// The serials of the product that are in stock in the warehouse on the date: brought in by
        /// a row (not this one nor the voucher's other rows) and not taken out since; of one batch
        /// when iBatchId is set, of one base row when iBaseTransactionId is set.
        /// </summary>
        private DataTable SerialsInStock(Database objDb, int iProductId, int iInvTagId, int iDate, int iBodyId, string sOtherRowsBodyId, long iBatchId, long iBaseTransactionId, int iCompanyId)
        {
            string y = FConvert.GetSuffix(iCompanyId);
            List<object> lstValues = new List<object> { iProductId, iInvTagId, iDate, iBodyId, iBatchId, iBaseTransactionId };
            string strOthers = NotIn("R.iBodyId", BodyIds(sOtherRowsBodyId), lstValues);
            string strRows = " from tCore_Rma" + y + " R join tCore_Indta" + y + " I on I.iBodyId = R.iBodyId join tCore_Data" + y + " D on D.iBodyId = R.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                " where I.iProduct = @p0 and (@p1 = 0 or D.iInvTag = @p1) and H.iDate <= @p2 and H.bCancelled = 0 and R.iBodyId <> @p3" + strOthers;
            return Table(objDb, null, "select R.sRmaNo, H.sVoucherNo, H.iDate, isnull(I.iBatchId, 0) iBatchId" + strRows + " and I.fQuantity > 0 and (@p4 = 0 or I.iBatchId = @p4) and (@p5 = 0 or D.iTransactionId = @p5)" +
                " and R.sRmaNo not in (select R.sRmaNo" + strRows + " and I.fQuantity < 0)", lstValues.ToArray());
        }

        /// <summary>
        /// The positions in arrRma of the serials that cannot be given to the row: used by another
        /// row of the product (of any product when serials are unique across all items) that is
        /// still in stock, or, when a serial can never be used again, used by any other row at all.
        /// </summary>
        public int[] CheckRMAExist(bool bRMANumberCantBeUsed, bool bRMANumberUniqueAcrossAllItems, string[] arrRma, int iProductid, int iBodyId, int InvTagId, string sOtherRowsBodyId, int iCompanyId)
        {
            List<int> lstUsed = new List<int>();
            if (arrRma == null)
                return lstUsed.ToArray();
            string y = FConvert.GetSuffix(iCompanyId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            for (int i = 0; i < arrRma.Length; i++)
            {
                List<object> lstValues = new List<object> { arrRma[i], iProductid, iBodyId, bRMANumberUniqueAcrossAllItems ? 1 : 0, bRMANumberCantBeUsed ? 1 : 0 };
                string strOthers = NotIn("R.iBodyId", BodyIds(sOtherRowsBodyId), lstValues);
                decimal dInStock = ToDec(Scalar(objDb, null, "select case when @p4 = 1 then count(*) else isnull(sum(sign(I.fQuantity)), 0) end from tCore_Rma" + y + " R join tCore_Indta" + y + " I on I.iBodyId = R.iBodyId" +
                    " join tCore_Data" + y + " D on D.iBodyId = R.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId where R.sRmaNo = @p0 and (@p3 = 1 or I.iProduct = @p1) and R.iBodyId <> @p2 and H.bCancelled = 0" + strOthers, lstValues.ToArray()));
                if (dInStock > 0)
                    lstUsed.Add(i);
            }
            return lstUsed.ToArray();
        }

        /// <summary>The serials an outward row may pick (see SerialsInStock), with the document that brought each in.</summary>
        public RMASearchData[] GetRMASearchData(int iProductId, int iInvTagId, int iBodyId, long iReserveTransId, string sOtherRowsBodyId, long iBatchTransactionId, int iVoucherDate, int iCompanyId, long iBaseTransactionId = 0)
        {
            DataTable dt = SerialsInStock(DatabaseWrapper.GetDatabase(iCompanyId), iProductId, iInvTagId, iVoucherDate, iBodyId, sOtherRowsBodyId, iBatchTransactionId, iBaseTransactionId, iCompanyId);
            return dt.Rows.Cast<DataRow>().Select(dr => new RMASearchData
            {
                SerialNo = Convert.ToString(dr["sRmaNo"]),
                DocumentNo = Convert.ToString(dr["sVoucherNo"]),
                dDate = new Date(ToInt(dr["iDate"]), m_objCalType).ToString(),
                iBatchId = Convert.ToInt64(dr["iBatchId"])
            }).ToArray();
        }

        /// <summary>True when every serial is in stock for the product in the warehouse on the date (of the batch when given).</summary>
        public bool CheckForValidRMA(int iProductId, int iInvTagId, string[] arrRma, int iDate, int iBodyId, long iBatchId, Database db, int iCompanyId)
        {
            if (arrRma == null || arrRma.Length == 0)
                return true;
            DataTable dt = SerialsInStock(db ?? DatabaseWrapper.GetDatabase(iCompanyId), iProductId, iInvTagId, iDate, iBodyId, null, iBatchId, 0, iCompanyId);
            HashSet<string> setInStock = new HashSet<string>(dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr["sRmaNo"])));
            return arrRma.All(setInStock.Contains);
        }

        /// <summary>The columns of the serial-number search (RMASearchData's fields).</summary>
        public GridHeaderDetails[] GetRMAColumns(int iCompanyId)
        {
            string[,] arrColumns = { { "Select", "Select" }, { "SerialNo", "Serial No" }, { "DocumentNo", "Document No" }, { "dDate", "Date" } };
            GridHeaderDetails[] arrHeaders = new GridHeaderDetails[arrColumns.GetLength(0)];
            for (int i = 0; i < arrHeaders.Length; i++)
                arrHeaders[i] = new GridHeaderDetails { Sequence = i, FieldName = arrColumns[i, 0], FieldCaption = arrColumns[i, 1], IsDefault = true, IsInternalStdField = true };
            return arrHeaders;
        }

        #endregion

        #region Batches

        /// <summary>
        /// The batches of the product with stock in the warehouse on the voucher's date (the row
        /// being edited and the voucher's other rows left out): per batch its id, number, dates and
        /// the quantity left. Expired batches only when allowed; batches that expire within the
        /// given number of days (iExpUnit 0) or months are left out; in the order they are to be
        /// picked (iBatchPick 0: first in, by date made; else first to expire).
        /// </summary>
        public Batches LoadBatchWiseData(BatchParameters objBatchParms, int iCompanyId)
        {
            string y = FConvert.GetSuffix(iCompanyId);
            int iLastDay = objBatchParms.iVoucherDate;
            if (objBatchParms.iNumExpiry > 0)
            {
                DateTime dtDate = (DateTime)new Date(objBatchParms.iVoucherDate, m_objCalType);
                iLastDay = Date.DateToInt(objBatchParms.iExpUnit == 0 ? dtDate.AddDays(objBatchParms.iNumExpiry) : dtDate.AddMonths(objBatchParms.iNumExpiry));
            }
            List<object> lstValues = new List<object> { objBatchParms.iProductId, objBatchParms.iTagId, objBatchParms.iVoucherDate, objBatchParms.iBodyId, objBatchParms.bAllowExpiredBatchs ? 1 : 0, iLastDay, objBatchParms.IncludeSuspendedVouchers ? 1 : 0 };
            string strOthers = NotIn("D.iBodyId", BodyIds(objBatchParms.sOtherRowBodyId), lstValues);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select B.iBatchId, B.sBatchNo, B.iMfDate, B.iExpiryDate, sum(I.fQuantityInBase) fBalance" +
                " from tCore_Batch" + y + " B join tCore_Indta" + y + " I on I.iBatchId = B.iBatchId join tCore_Data" + y + " D on D.iBodyId = I.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                " where B.iBodyId = (select min(B2.iBodyId) from tCore_Batch" + y + " B2 where B2.iBatchId = B.iBatchId) and I.iProduct = @p0 and (@p1 = 0 or D.iInvTag = @p1) and H.iDate <= @p2 and D.iBodyId <> @p3" +
                " and H.bCancelled = 0 and (@p6 = 1 or H.bSuspended = 0)" + strOthers + " and (B.iExpiryDate = 0 or (@p4 = 1 and B.iExpiryDate < @p2) or B.iExpiryDate > @p5)" +
                " group by B.iBatchId, B.sBatchNo, B.iMfDate, B.iExpiryDate having sum(I.fQuantityInBase) > 0 order by " + (objBatchParms.iBatchPick == 0 ? "B.iMfDate" : "case when B.iExpiryDate = 0 then 1 else 0 end, B.iExpiryDate") + ", B.iBatchId",
                lstValues.ToArray());
            string[,] arrColumns = { { "iBatchId", "Batch Id" }, { "sBatchNo", "Batch" }, { "iMfDate", "Mfg Date" }, { "iExpiryDate", "Expiry Date" }, { "fBalance", "Quantity" } };
            GridHeaderDetails[] arrHeaders = new GridHeaderDetails[arrColumns.GetLength(0)];
            for (int i = 0; i < arrHeaders.Length; i++)
                arrHeaders[i] = new GridHeaderDetails { Sequence = i, FieldName = arrColumns[i, 0], FieldCaption = arrColumns[i, 1], IsHidden = i == 0, IsDefault = true, IsInternalStdField = true };
            return new Batches
            {
                ColumnsHeaders = arrHeaders,
                BatchData = dt.Rows.Cast<DataRow>().Select(dr => dr.ItemArray).ToArray()
            };
        }

        #endregion

        #region Department appropriation and grid layouts

        /// <summary>Replaces the account's split over departments (mCore_DeptAppropriation: percentage per department).</summary>
        public bool SaveDeptAppropriation(DeptAppropriation[] arrDeptApp, int iAccountId, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return InTransaction(objDb, objTran =>
            {
                Execute(objDb, objTran, "delete from mCore_DeptAppropriation where iAccountId = @p0", iAccountId);
                foreach (DeptAppropriation objApp in arrDeptApp ?? new DeptAppropriation[0])
                    Execute(objDb, objTran, "insert into mCore_DeptAppropriation (iAccountId, iDeptId, fValue) values (@p0, @p1, @p2)", iAccountId, objApp.DeptId, objApp.Value);
            }) == "";
        }

        /// <summary>The account's split over departments; on a failure one row with department -1 (the window shows the error).</summary>
        public DeptAppropriation[] LoadDeptAppropriation(int iAccountId, int iCompId)
        {
            try
            {
                return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iDeptId, fValue from mCore_DeptAppropriation where iAccountId = @p0 order by iDeptId", iAccountId)
                    .Rows.Cast<DataRow>().Select(dr => new DeptAppropriation(ToInt(dr["iDeptId"]), Convert.ToDouble(dr["fValue"]))).ToArray();
            }
            catch
            {
                return new[] { new DeptAppropriation(-1, -1) };
            }
        }

        /// <summary>
        /// Saves a voucher grid's layout (the screen is the voucher type) in the tables the voucher
        /// wizard reads it from, replacing the one saved before; empty on success, else the error.
        /// </summary>
        public string SaveGridCustomization(GridCustomizationHeader GCHdata, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return InTransaction(objDb, objTran =>
            {
                Execute(objDb, objTran, "delete from tCore_GridCustomizationDetails" + y + " where iCustomizationId in (select iCustomizationId from tCore_GridCustomizationHeader" + y + " where iScreenId = @p0 and iGridId = @p1)", GCHdata.ScreenId, GCHdata.GridId);
                Execute(objDb, objTran, "delete from tCore_GridCustomizationHeader" + y + " where iScreenId = @p0 and iGridId = @p1", GCHdata.ScreenId, GCHdata.GridId);
                int iId = ToInt(Scalar(objDb, objTran, "insert into tCore_GridCustomizationHeader" + y + " (iScreenId, sScreenName, iGridId) output inserted.iCustomizationId values (@p0, @p1, @p2)", GCHdata.ScreenId, GCHdata.ScreenName ?? "", GCHdata.GridId));
                foreach (GridCustomizationDetails objField in GCHdata.CustomizationDetails ?? new GridCustomizationDetails[0])
                    Execute(objDb, objTran, "insert into tCore_GridCustomizationDetails" + y + " (iCustomizationId, iFieldId, sFieldName, sFieldCaption, iAlignment, iPosition, iWidth, bHidden) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                        iId, objField.FieldId, objField.FieldName ?? "", objField.FieldCaption ?? "", objField.Alignment, objField.Position, objField.Width, objField.IsHidden);
            });
        }

        /// <summary>The voucher type's saved grid layout, its columns in their order; null when none was saved.</summary>
        public GridCustomizationHeader LoadGridCustomization(int iVoucherType, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            DataTable dt = Table(objDb, null, "select top 1 iCustomizationId, iScreenId, sScreenName, iGridId from tCore_GridCustomizationHeader" + y + " where iScreenId = @p0 order by iGridId", iVoucherType);
            if (dt.Rows.Count == 0)
                return null;
            GridCustomizationHeader objHeader = new GridCustomizationHeader
            {
                CustomizationId = ToInt(dt.Rows[0]["iCustomizationId"]),
                ScreenId = iVoucherType,
                ScreenName = Convert.ToString(dt.Rows[0]["sScreenName"]),
                GridId = ToInt(dt.Rows[0]["iGridId"])
            };
            objHeader.CustomizationDetails = Table(objDb, null, "select iFieldId, sFieldName, sFieldCaption, iAlignment, iPosition, iWidth, bHidden from tCore_GridCustomizationDetails" + y + " where iCustomizationId = @p0 order by iPosition", objHeader.CustomizationId)
                .Rows.Cast<DataRow>().Select(dr => new GridCustomizationDetails
                {
                    FieldId = ToInt(dr["iFieldId"]),
                    FieldName = Convert.ToString(dr["sFieldName"]),
                    FieldCaption = Convert.ToString(dr["sFieldCaption"]),
                    Alignment = Convert.ToByte(dr["iAlignment"]),
                    Position = Convert.ToByte(dr["iPosition"]),
                    Width = ToInt(dr["iWidth"]),
                    IsHidden = Convert.ToBoolean(dr["bHidden"])
                }).ToArray();
            return objHeader;
        }

        #endregion

        #region Cheques and accounts

        /// <summary>
        /// The cheques of the account entered in vouchers of the type (tCore_HeaderData_{year}) that
        /// no reference has adjusted yet, of one cheque number when given; errors come back in sError.
        /// </summary>
        public UnadjustCheque[] LoadUnadjustChequeData(int iVoucherType, int iAccountId, string strChequeNo, int iCompId, ref string sError)
        {
            string y = FConvert.GetSuffix(iCompId);
            try
            {
                return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select H.iDate, H.sVoucherNo, HD.sChequeNo, D.iBodyId from tCore_Header" + y + " H join tCore_HeaderData" + y + " HD on HD.iHeaderId = H.iHeaderId" +
                    " join tCore_Data" + y + " D on D.iHeaderId = H.iHeaderId where H.iVoucherType = @p0 and D.iCode = @p1 and H.bCancelled = 0 and isnull(HD.sChequeNo, '') <> '' and (@p2 = '' or HD.sChequeNo = @p2)" +
                    " and not exists (select 1 from tCore_Refrn" + y + " R where R.iBodyId = D.iBodyId and R.iRefType = 2) order by H.iDate, H.sVoucherNo", iVoucherType, iAccountId, strChequeNo ?? "")
                    .Rows.Cast<DataRow>().Select(dr => new UnadjustCheque
                    {
                        Date = new Date(ToInt(dr["iDate"]), m_objCalType),
                        VoucherNo = Convert.ToString(dr["sVoucherNo"]),
                        ChequeNo = Convert.ToString(dr["sChequeNo"]),
                        BodyId = ToInt(dr["iBodyId"])
                    }).ToArray();
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                return new UnadjustCheque[0];
            }
        }

        /// <summary>The accounts' names (mCore_Account), in the order asked.</summary>
        public IdNamePair[] GetAccountNames(int[] arrAccountIds, int iCompId)
        {
            if (arrAccountIds == null || arrAccountIds.Length == 0)
                return new IdNamePair[0];
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iMasterId, sName from mCore_Account where iMasterId in (" + string.Join(", ", Enumerable.Range(0, arrAccountIds.Length).Select(i => "@p" + i)) + ")", arrAccountIds.Cast<object>().ToArray());
            Dictionary<int, string> dicNames = dt.Rows.Cast<DataRow>().ToDictionary(dr => ToInt(dr["iMasterId"]), dr => Convert.ToString(dr["sName"]));
            return arrAccountIds.Select(i => new IdNamePair(i, dicNames.ContainsKey(i) ? dicNames[i] : "")).ToArray();
        }

        /// <summary>
        /// When a cheque bounces, the references its rows adjusted (their rows against a bill,
        /// tCore_Refrn_{year} type 2) move to the row that reverses it (iNewBodyId of the same
        /// place), so the bills are open again; bBounce false moves them back. Empty on success,
        /// else the error; all pairs or none.
        /// </summary>
        public string CallBouncedChequeAdjustments(int[] iBouncedChequeBodyId, int[] iNewBodyId, int iCompId, bool bBounce)
        {
            string y = FConvert.GetSuffix(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return InTransaction(objDb, objTran =>
            {
                for (int i = 0; i < iBouncedChequeBodyId.Length; i++)
                {
                    int iFrom = bBounce ? iBouncedChequeBodyId[i] : iNewBodyId[i];
                    int iTo = bBounce ? iNewBodyId[i] : iBouncedChequeBodyId[i];
                    Execute(objDb, objTran, "update tCore_Refrn" + y + " set iBodyId = @p1 where iBodyId = @p0 and iRefType = 2", iFrom, iTo);
                }
            });
        }

        #endregion

        #region Links

        /// <summary>
        /// The rows of base vouchers (of iBaseVoucherType, up to the date, not cancelled, of the
        /// given headers when named, of the accounts arrIdNamepair names when given) that are
        /// still pending for the link: the row's quantity (iLinkField 0) or amount (else) less what
        /// rows of other vouchers took of it through the link (the row iTransactionId left out),
        /// and what suspended vouchers took; rows whose link was closed are left out unless the
        /// voucher being fetched took from them.
        /// </summary>
        public Links[] LoadLinkData(int iLinkId, int iBaseVoucherType, int iLinkVoucherType, int iLinkField, int iDate, IdNamePair[] arrIdNamepair, int[] iHeaderIds, bool bCalledFromGetVou, int iCompId, long iTransactionId)
        {
            string y = FConvert.GetSuffix(iCompId);
            List<object> lstValues = new List<object> { iBaseVoucherType, iDate, iLinkId, iTransactionId, bCalledFromGetVou ? 1 : 0 };
            string strFilter = "";
            if (iHeaderIds != null && iHeaderIds.Length > 0)
                strFilter += " and H.iHeaderId in (" + InList(iHeaderIds.Cast<object>(), lstValues) + ")";
            if (arrIdNamepair != null && arrIdNamepair.Length > 0)
                strFilter += " and D.iCode in (" + InList(arrIdNamepair.Select(p => (object)p.ID), lstValues) + ")";
            string strValue = iLinkField == 0 ? "isnull(I.fQuantity, 0)" : "D.mAmount1";
            string strTaken = "from tCore_Links" + y + " L join tCore_Data" + y + " LD on LD.iTransactionId = L.iTransactionId join tCore_Header" + y + " LH on LH.iHeaderId = LD.iHeaderId where L.iRefId = D.iTransactionId and L.iLinkId = @p2 and L.iTransactionId <> @p3 and LH.bCancelled = 0";
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select D.iTransactionId, H.iDate, H.sVoucherNo, " + strValue + " fValue," +
                " isnull((select sum(abs(L.fValue)) " + strTaken + " and LH.bSuspended = 0), 0) fTaken, isnull((select sum(abs(L.fValue)) " + strTaken + " and LH.bSuspended = 1), 0) fSuspended," +
                " case when exists (select 1 from tCore_Links" + y + " C where C.iRefId = D.iTransactionId and C.bClosed = 1) then 1 else 0 end bClosed" +
                " from tCore_Data" + y + " D join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId left join tCore_Indta" + y + " I on I.iBodyId = D.iBodyId" +
                " where H.iVoucherType = @p0 and H.iDate <= @p1 and H.bCancelled = 0" + strFilter + " order by H.iDate, H.sVoucherNo, D.iSequence", lstValues.ToArray());
            List<Links> lstLinks = new List<Links>();
            foreach (DataRow dr in dt.Rows)
            {
                decimal dPending = Math.Abs(ToDec(dr["fValue"])) - ToDec(dr["fTaken"]);
                bool bClosed = ToInt(dr["bClosed"]) == 1;
                if (dPending <= 0 || (bClosed && !bCalledFromGetVou))
                    continue;
                lstLinks.Add(new Links
                {
                    TransactionId = Convert.ToInt64(dr["iTransactionId"]),
                    RefId = Convert.ToInt64(dr["iTransactionId"]),
                    TransactionDate = ToInt(dr["iDate"]),
                    YearId = FConvert.GetYearId(iCompId),
                    VoucherType = Convert.ToString(dr["sVoucherNo"]),
                    Value = dPending,
                    Suspended = ToDec(dr["fSuspended"]),
                    IsClosed = bClosed
                });
            }
            return lstLinks.ToArray();
        }

        /// <summary>
        /// The pending rows of the given base vouchers (see LoadLinkData, through the base and link
        /// voucher types' link), each with its whole row as the voucher holds it.
        /// </summary>
        public DetailedPendingLink[] LoadDetailedLinkData(int iBaseVoucherType, int iVoucherType, int iDate, byte iLinkField, int[] arrHeaderIds, int iCompId)
        {
            int iLinkId = ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select top 1 iLinkId from tCore_Links" + FConvert.GetSuffix(iCompId) + " where iVoucherType = @p0", iVoucherType));
            Links[] arrPending = LoadLinkData(iLinkId, iBaseVoucherType, iVoucherType, iLinkField, iDate, null, arrHeaderIds, false, iCompId, 0);
            Transactions objTransactions = new Transactions();
            List<DetailedPendingLink> lstDetails = new List<DetailedPendingLink>();
            foreach (int iHeaderId in (arrHeaderIds ?? new int[0]))
            {
                Transaction objVoucher = objTransactions.LoadVoucherById(iBaseVoucherType, iHeaderId, LoadTransactionBy.HeaderId, iCompId, 0);
                foreach (TransBody objBody in (objVoucher == null ? new TransBody[0] : objVoucher.BodyData))
                {
                    Links objLink = arrPending.FirstOrDefault(l => l.TransactionId == objBody.TransactionId);
                    if (objLink != null)
                        lstDetails.Add(new DetailedPendingLink { BodyData = objBody, PendingValue = objLink.Value, VoucherNo = objLink.VoucherType, RefId = objLink.RefId, Extra = objLink.Extra });
                }
            }
            return lstDetails.ToArray();
        }

        /// <summary>
        /// Closes (bClosing) or opens again the links of the given base rows, so they are no longer
        /// (or again) pending; ID the rows changed, Name the error when it failed.
        /// </summary>
        public IdNamePair OpenCloseLink(long[] arrTransIds, bool bClosing, int iDate, int iTime, int iCompId, int iUserId, int iLogId)
        {
            if (arrTransIds == null || arrTransIds.Length == 0)
                return new IdNamePair(0, "");
            List<object> lstValues = new List<object> { bClosing };
            lstValues.AddRange(arrTransIds.Cast<object>());
            try
            {
                int iRows = Execute(DatabaseWrapper.GetDatabase(iCompId), null, "update tCore_Links" + FConvert.GetSuffix(iCompId) + " set bClosed = @p0 where iRefId in (" +
                    string.Join(", ", Enumerable.Range(1, arrTransIds.Length).Select(i => "@p" + i)) + ")", lstValues.ToArray());
                return new IdNamePair(iRows, "");
            }
            catch (Exception ex)
            {
                return new IdNamePair(-1, ex.Message);
            }
        }

        #endregion

        #region Returns

        /// <summary>
        /// The sales (or, with bPurchase, purchase) invoices numbered strInvoiceNo, loaded whole,
        /// for a return to be made against them.
        /// </summary>
        public Transaction[] LoadInvoicesFromReturns(string strInvoiceNo, bool bPurchase, int iCompId, int iLoginId)
        {
            string y = FConvert.GetSuffix(iCompId);
            int iClass = bPurchase ? (int)VTTYPE.Purchase : (int)VTTYPE.Sales;
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iHeaderId, iVoucherType from tCore_Header" + y + " where sVoucherNo = @p0 and (iVoucherType & 65280) = @p1 and bCancelled = 0", strInvoiceNo, iClass);
            Transactions objTransactions = new Transactions();
            return dt.Rows.Cast<DataRow>().Select(dr => objTransactions.LoadVoucherById(ToInt(dr["iVoucherType"]), ToInt(dr["iHeaderId"]), LoadTransactionBy.HeaderId, iCompId, iLoginId)).Where(t => t != null).ToArray();
        }

        #endregion

        #region Reservations

        /// <summary>
        /// What can be reserved for each requested line, in the order asked (the popup pairs its
        /// lines with the reply by position): the product's stock on the date in the line's
        /// warehouse (or iInvTag when bFilterOnInvTag is true; every warehouse when it is false;
        /// the line's own when null) less what other rows hold reserved, up to the quantity asked
        /// (rounded to the quantity decimals), as the list the popup reads for the line's reserve
        /// type (ReservationReply). With bFilterOnDueDate lines due after the date get nothing.
        /// </summary>
        public List<Reservations> GetReservationDetails(Reservations[] objReservations, ResPrefVWSettings objResPrefVWSettings, int iInvTag, bool? bFilterOnInvTag, bool bFilterOnDueDate, int iCompId, int iHeaderId, int iDate, ResCallType objResCallType, ref int iErrorNo, ref string strErrorMsg)
        {
            List<Reservations> lstResult = new List<Reservations>();
            try
            {
                Transactions objTransactions = new Transactions();
                Database objDb = DatabaseWrapper.GetDatabase(iCompId);
                int iDecimals = objResPrefVWSettings == null ? 4 : objResPrefVWSettings.DecimalQuantity;
                foreach (Reservations objLine in objReservations ?? new Reservations[0])
                {
                    int iWarehouse = bFilterOnInvTag == true ? iInvTag : bFilterOnInvTag == false ? 0 : objLine.InvTagId;
                    decimal dQty = 0, dVal = 0, dAlt = 0, dReserved = 0;
                    if (!(bFilterOnDueDate && objLine.DueDate != null && objLine.DueDate.Value > iDate))
                    {
                        objTransactions.GetStock(objLine.ProductId, iDate, ref dQty, ref dVal, false, iWarehouse, 0, ref dAlt, 0, 0, objLine.BatchId, iCompId, 0, objDb, false, false);
                        dReserved = objTransactions.GetReservedQty(objLine.ProductId, iDate, iWarehouse, iCompId, 0, objLine.iTransactionId);
                    }
                    lstResult.Add(ReservationReply(objLine, iWarehouse == 0 ? objLine.InvTagId : iWarehouse, dQty, dReserved, iDecimals));
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
            }
            return lstResult;
        }

        /// <summary>
        /// A requested line (all of it, its selection too) as the list the reservation popup casts
        /// it to: reserve type 2 a stock list; type 3 by bin a bin list (with batch, the bin-batch
        /// rows of a batch list), by batch alone a batch list, else an RMA list. The warehouse's
        /// row holds its stock, what others reserved and what is left (the balance the popup
        /// allocates from); the line's quantity becomes what can be reserved. Nothing left gives an
        /// empty list; the RMA serials are not worked out here (an empty list).
        /// </summary>
        private static Reservations ReservationReply(Reservations objLine, int iInvTag, decimal dStock, decimal dReserved, int iDecimals)
        {
            decimal dFree = dStock - dReserved;
            Reservations objReply;
            if (objLine.ReserveType == 2)
                objReply = new StockReservationList { StockList = new List<StockReservationDetails>() };
            else if (objLine.ReserveType == 3 && objLine.ReserveByBin && !objLine.ReserveByBatch)
                objReply = new BinReservationList { BinList = new List<BinReservationDetails>() };
            else if (objLine.ReserveType == 3 && objLine.ReserveByBatch && (objLine.ReserveByBin || !objLine.ReserveByRMA))
                objReply = new BatchReservationList { BatchList = new List<BatchWiseReservationDetails>() };
            else if (objLine.ReserveType == 3)
                objReply = new RMAReservationList { RMAList = new List<RMAWiseReservationDetails>() };
            else
                objReply = new Reservations();
            foreach (System.Reflection.PropertyInfo objProperty in typeof(Reservations).GetProperties())
                objProperty.SetValue(objReply, objProperty.GetValue(objLine, null), null);
            objReply.InvTagId = iInvTag;
            objReply.Quantity = Math.Max(0, Math.Round(Math.Min(objLine.Quantity, dFree), iDecimals, MidpointRounding.AwayFromZero));
            if (objReply.Quantity <= 0)
                return objReply;
            if (objReply is StockReservationList)
                ((StockReservationList)objReply).StockList.Add(new StockReservationDetails { ProductId = objLine.ProductId, InvTagId = iInvTag, InvTagName = objLine.InvTagName, PhysicalQty = dStock, ReservedQty = dReserved, AvailablePhysicalQty = dFree, AvailableForReserveQty = dFree, ActualAvailableQty = dFree, BalanceQty = dFree });
            else if (objReply is BinReservationList)
                ((BinReservationList)objReply).BinList.Add(new BinReservationDetails { InvTagId = iInvTag, InvTagName = objLine.InvTagName, BinQty = dStock, ReservedQty = dReserved, AvailableBinQty = dFree, AvailableForReserveQty = dFree, ActualAvailableQty = dFree, BalanceQty = dFree });
            else if (objReply is BatchReservationList)
                ((BatchReservationList)objReply).BatchList.Add(new BatchWiseReservationDetails { InvTagId = iInvTag, InvTagName = objLine.InvTagName, BatchId = objLine.BatchId, BatchNo = objLine.BatchNo, BatchQty = dStock, ReservedQty = dReserved, AvailableForReserveQty = dFree, ActualAvailableQty = dFree, BalanceQty = dFree });
            return objReply;
        }

        #endregion
    }
}
