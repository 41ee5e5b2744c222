using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Pos.BusinessObjects;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    public partial class Transactions
    {
        #region Stock

        /// <summary>
        /// The product's stock up to the date in one warehouse (inventory tag; 0 = all) and FA tag
        /// (0 = all): dQty the quantity in the base unit, dVal its value, dAltQty the quantity in
        /// the units it was entered in. The row being edited (iTransactionId) is left out and the
        /// quantity already used by the voucher (dPrevUsedQty) is taken off; a batch id limits it
        /// to that batch. Returns the average rate (value / quantity) with bRateOnly, else the
        /// quantity.
        /// </summary>
        public decimal GetStock(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly, int iWarehouse, int iDep, ref decimal dAltQty, long iTransactionId, decimal dPrevUsedQty, long iBatchId, int iCompId, int iUserId, Database objDb, bool bRoundOff, bool bIncludeSuspended)
        {
            string y = Year(iCompId);
            DataTable dt = Table(objDb ?? DatabaseWrapper.GetDatabase(iCompId), null, "select isnull(sum(I.fQuantityInBase), 0) fQty, isnull(sum(I.mStockValue), 0) mValue, isnull(sum(I.fQuantity), 0) fAltQty from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where I.iProduct = @p0 and H.iDate <= @p1 and (@p2 = 0 or D.iInvTag = @p2) and (@p3 = 0 or D.iFaTag = @p3) and D.iTransactionId <> @p4 and (@p5 = 0 or I.iBatchId = @p5) and H.bCancelled = 0 and H.bUpdateStocks = 1 and (@p6 = 1 or (H.bSuspended = 0 and D.bSuspendUpdateStocks = 0))",
                iProduct, iDate, iWarehouse, iDep, iTransactionId, iBatchId, bIncludeSuspended);
            dQty = ToDec(dt.Rows[0]["fQty"]) - dPrevUsedQty;
            dVal = ToDec(dt.Rows[0]["mValue"]);
            dAltQty = ToDec(dt.Rows[0]["fAltQty"]) - dPrevUsedQty;
            decimal dRate = StockRate(dQty + dPrevUsedQty, dVal, bRoundOff);
            return bRateOnly ? dRate : dQty;
        }

        public decimal GetStock(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly, int iWarehouse, int iDep, ref decimal dAltQty, long iTransactionId, decimal dPrevUsedQty, long iBatchId, int iCompId, int iUserId, bool bCanSendInfo, Database objDb, bool bRoundOff, bool bIncludeSuspended)
        {
            return GetStock(iProduct, iDate, ref dQty, ref dVal, bRateOnly, iWarehouse, iDep, ref dAltQty, iTransactionId, dPrevUsedQty, iBatchId, iCompId, iUserId, objDb, bRoundOff, bIncludeSuspended);
        }

        /// <summary>
        /// The average rate of a stock: value / quantity (0 without stock), to 2 places when rounded.
        /// </summary>
        public static decimal StockRate(decimal dQty, decimal dValue, bool bRoundOff)
        {
            if (dQty == 0)
            {
                return 0;
            }
            decimal dRate = dValue / dQty;
            return bRoundOff ? Math.Round(dRate, 2, MidpointRounding.AwayFromZero) : dRate;
        }

        /// <summary>
        /// The product's quantity reserved in the warehouse (0 = all) up to the date: reservations
        /// less releases (tCore_ReservedStock_{year}), leaving out those of the given row.
        /// </summary>
        public decimal GetReservedQty(int iProduct, int iDate, int iWarehouse, int iCompId, int iLoginId, long iTransactionId)
        {
            string y = Year(iCompId);
            return ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select sum(case when R.bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end) from tCore_ReservedStock_" + y + " R join tCore_Data_" + y + " D on D.iTransactionId = R.iTransactionId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where R.iProductId = @p0 and H.iDate <= @p1 and (@p2 = 0 or R.iInvTag = @p2) and R.iTransactionId <> @p3 and H.bSuspended = 0", iProduct, iDate, iWarehouse, iTransactionId));
        }

        /// <summary>
        /// Records the reservations in the caller's database transaction (a negative quantity
        /// releases); on a failure iErrorRow is the row that failed and strError its message.
        /// </summary>
        public bool SaveStockReservation(Reservations[] arrReservations, int iCompId, ref Database objDb, ref DbTransaction objTran, ref int iErrorRow, ref string strError)
        {
            string y = Year(iCompId);
            objDb = objDb ?? DatabaseWrapper.GetDatabase(iCompId);
            for (int i = 0; i < arrReservations.Length; i++)
            {
                Reservations objRes = arrReservations[i];
                try
                {
                    Execute(objDb, objTran, "insert into tCore_ReservedStock_" + y + " (iTransactionId, iReqTransactionId, iProductId, iInvTag, fQuantity, bReserveOrRelease, iBatchId, iDueDate) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                        objRes.iTransactionId, objRes.ReqTransactionId, objRes.ProductId, objRes.InvTagId, Math.Abs(objRes.Quantity), objRes.Quantity < 0, objRes.BatchId, objRes.DueDate != null ? objRes.DueDate.Value : 0);
                }
                catch (Exception ex)
                {
                    iErrorRow = i;
                    strError = ex.Message;
                    return false;
                }
            }
            return true;
        }

        public StockData GetStockData(InputStockData objInputDate, int iCompId, int iUserId)
        {
            decimal dQty = 0, dVal = 0, dAlt = 0;
            StockData objStock = new StockData();
            objStock.Internal = GetStock(objInputDate.ProductId, objInputDate.Date, ref dQty, ref dVal, true, objInputDate.WarehouseId, 0, ref dAlt, 0, 0, 0, iCompId, iUserId, null, true, false);
            objStock.Quantity = dQty;
            objStock.Value = dVal;
            objStock.AltQuantity = dAlt;
            return objStock;
        }

        /// <summary>
        /// The production size issued to the production order so far (its issue vouchers, the
        /// 0x1A00 and 0x1B00 families, as 020 counts them): the production voucher takes what is
        /// left to issue as the order's quantity less this, a receipt this as its maximum.
        /// </summary>
        public decimal GetRemainingProdQty(int iVoucherType, long iProdOrderId, int iCompId)
        {
            return IssuedProdSize(DatabaseWrapper.GetDatabase(iCompId), iProdOrderId, 0, iCompId);
        }

        /// <summary>
        /// Cost of goods sold: for each product row of the voucher an entry debiting the COGS
        /// account and crediting the stock (COGS sales) account with quantity × the product's
        /// average rate on the voucher date (or the row's own rate with AverageRateType.Transaction),
        /// rounded to the default currency's places.
        /// </summary>
        public TransBody[] GetCOGSDetails(Transaction objTrans, AverageRateType AvgRateType, int iCogsAcc, int iCogsSalesAcc, int iCompId, int iUserId, DefaultCurrency objDefCurrency)
        {
            List<TransBody> lstCogs = new List<TransBody>();
            foreach (TransBody objBody in objTrans.BodyData.Where(b => b.Sales != null && b.Sales.Product > 0))
            {
                decimal dQty = 0, dVal = 0, dAlt = 0;
                decimal dRate = AvgRateType == AverageRateType.Transaction ? objBody.Sales.Rate
                    : GetStock(objBody.Sales.Product, objTrans.Header.Date, ref dQty, ref dVal, true, objBody.InvTag, objBody.FATag, ref dAlt, objBody.TransactionId, 0, 0, iCompId, iUserId, null, false, false);
                decimal dQuantity = objBody.Sales.BaseQuantity != 0 ? objBody.Sales.BaseQuantity : objBody.Sales.Quantity;
                decimal dAmount = Math.Round(Math.Abs(dQuantity) * dRate, objDefCurrency != null ? objDefCurrency.NoofDecimals : 2, MidpointRounding.AwayFromZero);
                lstCogs.Add(new TransBody
                {
                    Code = iCogsAcc,
                    Book = iCogsSalesAcc,
                    FATag = objBody.FATag,
                    InvTag = objBody.InvTag,
                    CurrencyId = objDefCurrency != null ? objDefCurrency.CurrencyId : objBody.CurrencyId,
                    Amounts = new[] { dAmount, -dAmount },
                    OriginalAmounts = new[] { dAmount, -dAmount },
                    OrigAmount = dAmount,
                    MainBodyId = objBody.BodyId
                });
            }
            return lstCogs.ToArray();
        }

        #endregion

        #region Body rows

        public TransBody[] GetBodyData(long[] arrBodyId, int iVoucherType, int iCompId)
        {
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            List<TransBody> lstBody = new List<TransBody>();
            foreach (long iBodyId in arrBodyId)
            {
                Transaction objTrans = LoadVoucherById(iVoucherType, iBodyId, LoadTransactionBy.BodyId, iCompId, 0);
                if (objTrans != null)
                {
                    lstBody.AddRange(objTrans.BodyData.Where(b => b.BodyId == iBodyId));
                }
            }
            return lstBody.ToArray();
        }

        /// <summary>
        /// The rows of the type's vouchers dated in the range, after the last body id given
        /// (paging), at most TotalRows of them (0 = all).
        /// </summary>
        public TransBody[] GetTransBodyData(TranFilterData obj, int iCompId)
        {
            string y = Year(iCompId);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select top (case when @p4 > 0 then @p4 else 2147483647 end) D.iBodyId from tCore_Data_" + y + " D join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where H.iVoucherType = @p0 and H.iDate between @p1 and @p2 and D.iBodyId > @p3 order by D.iBodyId", obj.VoucherType, obj.StartingDate, obj.EndingDate == 0 ? int.MaxValue : obj.EndingDate, obj.LastBodyId, obj.TotalRows);
            return GetBodyData(dt.Rows.Cast<DataRow>().Select(dr => Convert.ToInt64(dr[0])).ToArray(), obj.VoucherType, iCompId);
        }

        /// <summary>
        /// The footer (screen) values of a row.
        /// </summary>
        public FooterData[] LoadFooterData(int iBodyId, int iCompId, int iYearId = 0)
        {
            string y = iYearId > 0 ? iYearId.ToString() : Year(iCompId);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iFieldId, fInput, fValue from tCore_IndtaFooterScreenData_" + y + " where iBodyId = @p0 order by iFieldId", iBodyId);
            return dt.Rows.Cast<DataRow>().Select(dr => new FooterData { FieldId = ToInt(dr["iFieldId"]), Input = ToDec(dr["fInput"]), Value = ToDec(dr["fValue"]) }).ToArray();
        }

        /// <summary>
        /// Sets a status of a voucher (or, with IsBody, of one row): objValue.ID is the header (body)
        /// id and objValue.Value the new value.
        /// </summary>
        public string UpdateTransactionStatus(TransactionStatus objStatus, IdValuePair objValue, bool IsBody, int iCompId)
        {
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            switch (objStatus)
            {
                case TransactionStatus.Suspended:
                    if (IsBody)
                        Execute(objDb, null, "update tCore_Data_" + y + " set bSuspendUpdateStocks = @p1, bSuspendUpdateFA = @p1 where iBodyId = @p0", objValue.ID, Convert.ToBoolean(objValue.Value));
                    else
                        Execute(objDb, null, "update tCore_Header_" + y + " set bSuspended = @p1 where iHeaderId = @p0", objValue.ID, Convert.ToBoolean(objValue.Value));
                    break;
                case TransactionStatus.Cancelled:
                    Execute(objDb, null, "update tCore_Header_" + y + " set bCancelled = @p1 where iHeaderId = " + (IsBody ? "(select iHeaderId from tCore_Data_" + y + " where iBodyId = @p0)" : "@p0"), objValue.ID, Convert.ToBoolean(objValue.Value));
                    break;
                case TransactionStatus.AuthStatus:
                    Execute(objDb, null, "update tCore_" + (IsBody ? "Data_" + y + " set iAuthStatus = @p1 where iBodyId = @p0" : "Header_" + y + " set iAuthStatus = @p1 where iHeaderId = @p0"), objValue.ID, Convert.ToInt32(objValue.Value));
                    break;
                case TransactionStatus.LinkStatus:
                    Execute(objDb, null, "update tCore_Links_" + y + " set bClosed = @p1 where iRefId in (select iTransactionId from tCore_Data_" + y + " where " + (IsBody ? "iBodyId" : "iHeaderId") + " = @p0)", objValue.ID, Convert.ToBoolean(objValue.Value));
                    break;
            }
            return "";
        }

        public int IncrementPrintCount(int iVoucherType, string strVoucherNo, int iHeaderId, int iLoginId, int iCompId)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "update tCore_Header_" + Year(iCompId) + " set iPrintCount = iPrintCount + 1 output inserted.iPrintCount where (iHeaderId = @p0) or (@p0 = 0 and iVoucherType = @p1 and sVoucherNo = @p2)", iHeaderId, iVoucherType, strVoucherNo));
        }

        #endregion

        #region Masters and accounts

        private static string MasterTable(Database objDb, int iMasterTypeId)
        {
            return Convert.ToString(Scalar(objDb, null, "select sTableName from cCore_MasterDef where iMasterTypeId = @p0", iMasterTypeId));
        }

        public IdNamePair GetMasterFieldName(long iMasterId, int iMasterTypeId, int iLanguageId, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            string strTable = MasterTable(objDb, iMasterTypeId);
            DataTable dt = Table(objDb, null, "select iMasterId, sName, sCode from " + strTable + " where iMasterId = @p0", iMasterId);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            return new IdNamePair(ToInt(dt.Rows[0]["iMasterId"]), Convert.ToString(dt.Rows[0]["sName"]), Convert.ToString(dt.Rows[0]["sCode"]));
        }

        /// <summary>
        /// One field of a master: its value as text in Name (the field is a column named in
        /// cCore_MasterFields).
        /// </summary>
        public IdNamePair GetMasterValues(int iMasterTypeId, int iMasterId, int iFieldId, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            string strColumn = Convert.ToString(Scalar(objDb, null, "select sFieldName from cCore_MasterFields where iMasterTypeId = @p0 and iFieldId = @p1", iMasterTypeId, iFieldId));
            object objValue = Scalar(objDb, null, "select [" + strColumn.Replace("]", "") + "] from " + MasterTable(objDb, iMasterTypeId) + " where iMasterId = @p0", iMasterId);
            return new IdNamePair(iMasterId, Convert.ToString(objValue), objValue);
        }

        public int GetAccountType(int iCode, int iCompId)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select iAccountType from mCore_Account where iMasterId = @p0", iCode));
        }

        public TransData GetAccountDetails(int iMasterId, int iRowSelected, int iAccountingDate, int iCompId, int iUserId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iMasterId, sName, sCode, isnull(fCreditLimit, 0) fCreditLimit, isnull(iCreditDays, 0) iCreditDays from mCore_Account where iMasterId = @p0", iMasterId);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = dt.Rows[0];
            return new TransData
            {
                AccountId = iMasterId,
                Name = Convert.ToString(dr["sName"]),
                Code = Convert.ToString(dr["sCode"]),
                CreditLimit = ToDec(dr["fCreditLimit"]),
                CreditDays = ToInt(dr["iCreditDays"]),
                Balance = GetAccountBalance(iMasterId, iAccountingDate, 0, BalanceType._Closing, iCompId, iUserId)
            };
        }

        /// <summary>
        /// What is left of the account's credit limit on the date: the limit less the closing
        /// balance in the FA tag (0 = all).
        /// </summary>
        public decimal GetCreditLimitRemaining(int iAccount, int iDate, int iFATag, int iCompId)
        {
            decimal dLimit = ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select isnull(fCreditLimit, 0) from mCore_Account where iMasterId = @p0", iAccount));
            return dLimit - GetAccountBalance(iAccount, iDate, iFATag, BalanceType._Closing, iCompId, 0);
        }

        /// <summary>
        /// An account (or the batch validity days) of the product's master.
        /// </summary>
        public int GetProductAccount(int iProduct, ProdAccountTypes objType, int iCompId)
        {
            string strColumn;
            switch (objType)
            {
                case ProdAccountTypes.SalesAccount: strColumn = "iSalesAccount"; break;
                case ProdAccountTypes.ProductAccount: strColumn = "iProductAccount"; break;
                case ProdAccountTypes.BatchValidityDays: strColumn = "iBatchValidityDays"; break;
                default: strColumn = "iStocksAccount"; break;
            }
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select " + strColumn + " from muCore_Product where iMasterId = @p0", iProduct));
        }

        public IdNamePair[] GetVoucherName(string[] arrVoucherType, int iCompId)
        {
            int[] arrTypes = arrVoucherType.Select(v => Convert.ToInt32(v)).ToArray();
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iVoucherType, sName from cCore_Vouchers_0 where iVoucherType in (" + string.Join(",", arrTypes) + ")");
            return Pairs(dt);
        }

        /// <summary>
        /// Of the listed voucher types, those that have vouchers in the date range (and, with a
        /// location, in that warehouse).
        /// </summary>
        public IdNamePair[] GetFilterVoucherTypeId(int[] arrVoucherTypeIds, int iStartDate, int iEndDate, int iLocationId, int iCompId)
        {
            string y = Year(iCompId);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select distinct V.iVoucherType, V.sName from cCore_Vouchers_0 V join tCore_Header_" + y + " H on H.iVoucherType = V.iVoucherType where H.iDate between @p0 and @p1 and V.iVoucherType in (" + string.Join(",", arrVoucherTypeIds.Select(v => v.ToString())) +
                ") and (@p2 = 0 or exists (select 1 from tCore_Data_" + y + " D where D.iHeaderId = H.iHeaderId and D.iInvTag = @p2))", iStartDate, iEndDate, iLocationId);
            return Pairs(dt);
        }

        /// <summary>
        /// The voucher types set to be synchronised: ID their count, Tag their ids and names
        /// (the resync window reads the Tag as IdNamePair[]).
        /// </summary>
        public IdNamePair GetSyncVoucherTypes(int iCompId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iVoucherType, sName from cCore_Vouchers_0 where bSync = 1");
            IdNamePair[] arrTypes = Pairs(dt);
            return new IdNamePair(arrTypes.Length, string.Join(",", arrTypes.Select(p => p.ID)), arrTypes);
        }

        /// <summary>
        /// The master fields a link from the base voucher type to the link voucher type carries.
        /// </summary>
        public int[] LoadLinkMasterFields(int iBaseVoucher, int iLinkVoucher, int iCompId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iFieldId from cCore_VoucherLinkFields where iBaseVoucherType = @p0 and iLinkVoucherType = @p1", iBaseVoucher, iLinkVoucher);
            return dt.Rows.Cast<DataRow>().Select(dr => ToInt(dr[0])).ToArray();
        }

        /// <summary>
        /// Product labels: the products of the type's vouchers numbered from sStartVoucherNo to
        /// sEndVoucherNo (only the listed products when given), the quantity as Tag.
        /// </summary>
        public IdNamePair[] GetProductLabelData(int iVoucherType, string sStartVoucherNo, string sEndVoucherNo, int[] arrProductId, int iCompanyId)
        {
            string y = Year(iCompanyId);
            string strProducts = arrProductId == null || arrProductId.Length == 0 ? "" : " and I.iProduct in (" + string.Join(",", arrProductId.Select(p => p.ToString())) + ")";
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select I.iProduct, P.sName, sum(I.fQuantity) fQty from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId join mCore_Product P on P.iMasterId = I.iProduct where H.iVoucherType = @p0 and H.sVoucherNo between @p1 and @p2" + strProducts + " group by I.iProduct, P.sName", iVoucherType, sStartVoucherNo, sEndVoucherNo);
            return dt.Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), ToDec(dr[2]))).ToArray();
        }

        #endregion

        #region Preferences and fields

        /// <summary>
        /// A preference value (cCore_PreferenceVal_{year}); 0 when it is not set.
        /// </summary>
        public int GetPreferenceValue(int iCategory, int iFieldId, Database objDb, int iCompId)
        {
            return ToInt(Scalar(objDb ?? DatabaseWrapper.GetDatabase(iCompId), null, "select iValue from cCore_PreferenceVal_" + Year(iCompId) + " where iCategory = @p0 and iFieldId = @p1", iCategory, iFieldId));
        }

        /// <summary>
        /// The value of a voucher field: a header extra field, else the field of row iRow's extra
        /// fields. iFlag is set to 1 when it was found in the header, 2 in the row, 0 not found.
        /// A master id is given as the master's name (bName) or code (bCode) when asked.
        /// </summary>
        public object GetTransactionFieldValue(Transaction objTrans, int iFieldId, int iRow, ref int iFlag, int iCompId, bool bName, bool bCode)
        {
            IdNamePair objField = objTrans.HeaderExtra == null ? null : objTrans.HeaderExtra.FirstOrDefault(f => f.ID == iFieldId);
            iFlag = objField != null ? 1 : 0;
            if (objField == null && objTrans.BodyData != null && iRow < objTrans.BodyData.Length && objTrans.BodyData[iRow].BodyExtra != null)
            {
                objField = objTrans.BodyData[iRow].BodyExtra.FirstOrDefault(f => f.ID == iFieldId);
                iFlag = objField != null ? 2 : 0;
            }
            if (objField == null)
            {
                return "";
            }
            object objValue = objField.Tag ?? objField.Name;
            if ((bName || bCode) && objField.Tag is int && objField.Name != null && objField.Name.Contains("|"))
            {
                string[] arrNameCode = objField.Name.Split('|');
                return bCode ? arrNameCode[1] : arrNameCode[0];
            }
            return objValue ?? "";
        }

        #endregion

        #region Bins, indents, schemes, authorisation, alerts

        /// <summary>
        /// The bins of the warehouse with the product's stock in each (inward: all bins; outward:
        /// only bins holding stock).
        /// </summary>
        public BinsData GetBins(BinsParam objBinsParam, int iCompId, ref string sError)
        {
            try
            {
                DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select B.iBinId, B.sName, B.fCapacity, isnull(S.fQty, 0) fQty from tCore_Bins_" + Year(iCompId) + " B left join (select iBinId, sum(fQuantity) fQty from tCore_BinStock where iProductId = @p1 group by iBinId) S on S.iBinId = B.iBinId where B.iWarehouseId = @p0 and (@p2 = 1 or isnull(S.fQty, 0) > 0)",
                    objBinsParam.WarehouseId, objBinsParam.ProductId, objBinsParam.Inward);
                return new BinsData
                {
                    BinDetails = dt.Rows.Cast<DataRow>().Select(dr => new BinsDetails
                    {
                        Id = ToInt(dr["iBinId"]),
                        Name = Convert.ToString(dr["sName"]),
                        Capacity = ToDec(dr["fCapacity"]),
                        Quantity = ToDec(dr["fQty"]),
                        Stock = ToDec(dr["fQty"]),
                        FreeSpace = ToDec(dr["fCapacity"]) - ToDec(dr["fQty"])
                    }).ToArray()
                };
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The products whose stock fell below their reorder level, with the quantity to order up
        /// to it.
        /// </summary>
        public ItemReOrderData LoadProductData(ReOrderDataInput objInput, int iCompId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iMasterId, fReorderLevel from muCore_Product_Replenishment where fReorderLevel > 0");
            ItemReOrderData objData = new ItemReOrderData { RaiseReOrderData = new List<RaiseReOrderData>() };
            int iToday = Date.DateToInt(DateTime.Today);
            foreach (DataRow dr in dt.Rows)
            {
                decimal dQty = 0, dVal = 0, dAlt = 0;
                GetStock(ToInt(dr[0]), iToday, ref dQty, ref dVal, false, objInput.Warehouse, 0, ref dAlt, 0, 0, 0, iCompId, objInput.UserId, null, false, false);
                if (dQty < ToDec(dr[1]))
                {
                    objData.RaiseReOrderData.Add(new RaiseReOrderData { ProductId = ToInt(dr[0]), MasterId = ToInt(dr[0]), InvTag = objInput.Warehouse, Reorder = Convert.ToDouble(ToDec(dr[1])), Stock = Convert.ToDouble(dQty) });
                }
            }
            return objData;
        }

        public string RaiseAutoIndent(int iLoginId, int iCompId)
        {
            ItemReOrderData objData = LoadProductData(new ReOrderDataInput { UserId = iLoginId }, iCompId);
            return objData.RaiseReOrderData.Count.ToString();
        }

        public bool UpdateAutoIndent(int iLoginId, int iCompId)
        {
            return Execute(DatabaseWrapper.GetDatabase(iCompId), null, "update cCore_PreferenceVal_" + Year(iCompId) + " set iValue = @p0 where iCategory = 9 and iFieldId = 0", Date.DateToInt(DateTime.Today)) > 0;
        }

        public SchemeSetsMain[] GetSetDetails(int iSetId, int iInvTag, int iDate, int iCurrencyId, int iCompId, int iLoginId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iSetId, sName from tCore_SchemeSets where iSetId = @p0 and @p1 between iStartDate and iEndDate", iSetId, iDate);
            return dt.Rows.Cast<DataRow>().Select(dr => new SchemeSetsMain { SetHeader = new SetsIdNamePair { ID = ToInt(dr[0]), Name = Convert.ToString(dr[1]) } }).ToArray();
        }

        /// <summary>
        /// The users of the next authorisation level of the voucher.
        /// </summary>
        public IdNamePair[] GetNextAuthUsers(int iHeaderId, int iCompId)
        {
            return Pairs(Table(DatabaseWrapper.GetDatabase(iCompId), null, "select U.iUserId, U.sLoginName from tCore_TransAuthUsers A join mSec_Users U on U.iUserId = A.iUserId where A.iHeaderId = @p0 and A.iLevel = (select min(iLevel) from tCore_TransAuthUsers where iHeaderId = @p0 and iStatus = 0)", iHeaderId));
        }

        public IdNamePair[] GetAlertDetail(int iHeaderId, int iCompId)
        {
            return Pairs(Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iAlertId, sMessage from tCore_TransAlerts where iHeaderId = @p0", iHeaderId));
        }

        #endregion
    }
}
