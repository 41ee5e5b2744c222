using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Stock in bins, skids and cartons (warehouse management): bins of tCore_Bins with the
    /// stock of tCore_BinStock (by product, skid and batch), skids of tCore_Skid (iId, sSkidNo,
    /// iBinId, iRefMasterId the product, iBatchId, bUsed), cartons of tCore_Cartons (sCartonId,
    /// iStatus as CartonStatus, the row that packed it and the row that shipped it); stock held
    /// back from use (tCore_HoldStock); reservations left of a row; batch numbers.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>The bins of the rows as "bin: quantity" joined by ", " (the text a row's bin cell shows).</summary>
        public string GetBinsDisplay(BinsQuantity[] arrBinsData, int iCompanyId)
        {
            return string.Join(", ", (arrBinsData ?? new BinsQuantity[0]).Where(b => b != null && b.BinId > 0)
                .Select(b => (string.IsNullOrEmpty(b.BinName) ? Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select sName from tCore_Bins_" + Year(iCompanyId) + " where iBinId = @p0", b.BinId)) : b.BinName) + ": " + b.Quantity));
        }

        /// <summary>
        /// The opening stock of the bins (stock dated before the year's start) as lines "bin,
        /// product, quantity", for the opening-balance import.
        /// </summary>
        public string GetOpeningBalanceofBin(int iCompanyId)
        {
            int iYearStart = ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(max(iStartDate), 0) from tCore_Company_Details"));
            return string.Join(Environment.NewLine, Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select B.sName, S.iProductId, sum(S.fQuantity) fQty from tCore_BinStock S join tCore_Bins_" + Year(iCompanyId) + " B on B.iBinId = S.iBinId where S.iDate < @p0 group by B.sName, S.iProductId having sum(S.fQuantity) <> 0", iYearStart)
                .Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0]) + "," + ToInt(dr[1]) + "," + ToDec(dr[2])));
        }

        /// <summary>
        /// The bin quantities of the voucher rows (by transaction id); lstNetQtyProduct gets the
        /// products whose bins net to nothing over the rows.
        /// </summary>
        public List<BinsQuantity> LoadBins2Data(long[] arrTransId, int[] arrBins, int iCompanyId, ref List<long> lstNetQtyProduct, ref string strErrorMessage)
        {
            try
            {
                string y = Year(iCompanyId);
                List<object> lstValues = new List<object>();
                string strIn = ParameterizedSql.InList((arrTransId ?? new long[0]).Cast<object>(), lstValues);
                if (strIn.Length == 0)
                {
                    return new List<BinsQuantity>();
                }
                List<BinsQuantity> lstBins = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select S.iBodyId, S.iProductId, S.iBinId, B.sName, S.fQuantity, isnull(S.iSkidId, 0) iSkidId, isnull(S.iBatchId, 0) iBatchId from tCore_BinStock S join tCore_Bins_" + y +
                    " B on B.iBinId = S.iBinId join tCore_Data_" + y + " D on D.iBodyId = S.iBodyId where D.iTransactionId in (" + strIn + ")", lstValues.ToArray()).Rows.Cast<DataRow>()
                    .Select(dr => new BinsQuantity { BodyId = ToInt(dr["iBodyId"]), Item = ToInt(dr["iProductId"]), BinId = ToInt(dr["iBinId"]), BinName = Convert.ToString(dr["sName"]), Quantity = ToDec(dr["fQuantity"]), SkidId = ToInt(dr["iSkidId"]), BatchId = Convert.ToInt64(dr["iBatchId"]) })
                    .Where(b => arrBins == null || arrBins.Contains(b.BinId)).ToList();
                lstNetQtyProduct = lstBins.GroupBy(b => b.Item).Where(g => g.Sum(b => b.Quantity) == 0).Select(g => (long)g.Key).ToList();
                return lstBins;
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return new List<BinsQuantity>();
            }
        }

        private DataTable BinStock(Database objDb, int iCompId, string strWhere, params object[] arrValues)
        {
            string y = Year(iCompId);
            return Table(objDb, null, "select S.iBinId, B.sName sBinName, isnull(W.sName, '') sWarehouse, S.iProductId, isnull(P.sName, '') sProduct, isnull(S.iSkidId, 0) iSkidId, isnull(K.sSkidNo, '') sSkidNo, isnull(S.iBatchId, 0) iBatchId, isnull(T.sBatchNo, '') sBatchNo, isnull(T.iMfDate, 0) iMfDate, isnull(T.iExpiryDate, 0) iExpiryDate, sum(S.fQuantity) fQty," +
                " isnull((select sum(case when R.bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end) from tCore_ReservedStock_" + y + " R where R.iProductId = S.iProductId and R.iInvTag = B.iWarehouseId), 0) fReserved from tCore_BinStock S join tCore_Bins_" + y +
                " B on B.iBinId = S.iBinId left join mCore_Warehouse W on W.iMasterId = B.iWarehouseId left join mCore_Product P on P.iMasterId = S.iProductId left join tCore_Skid_" + y + " K on K.iId = S.iSkidId left join tCore_Batch_" + y +
                " T on T.iBatchId = S.iBatchId and T.iBodyId = (select min(T2.iBodyId) from tCore_Batch_" + y + " T2 where T2.iBatchId = T.iBatchId) where " + strWhere +
                " group by S.iBinId, B.sName, W.sName, S.iProductId, P.sName, S.iSkidId, K.sSkidNo, S.iBatchId, T.sBatchNo, T.iMfDate, T.iExpiryDate, B.iWarehouseId", arrValues);
        }

        /// <summary>The product's stock and reserved stock in all bins, bin by bin (only bins holding it unless chkZeroBalance).</summary>
        public WMSItemDetail GetWMSItemDetail(int iProductId, int iCompanyId, bool chkZeroBalance)
        {
            DataTable dt = BinStock(DatabaseWrapper.GetDatabase(iCompanyId), iCompanyId, "S.iProductId = @p0", iProductId);
            WMSBinProductDetail[] arrBins = dt.Rows.Cast<DataRow>().Where(dr => chkZeroBalance || ToDec(dr["fQty"]) != 0).Select(dr => new WMSBinProductDetail
            {
                BinId = ToInt(dr["iBinId"]), BinName = Convert.ToString(dr["sBinName"]), WarehouseName = Convert.ToString(dr["sWarehouse"]), SkidId = ToInt(dr["iSkidId"]), SkidName = Convert.ToString(dr["sSkidNo"]),
                BatchId = Convert.ToInt64(dr["iBatchId"]), BatchNo = Convert.ToString(dr["sBatchNo"]), Stock = ToDec(dr["fQty"]), ReservedStock = ToDec(dr["fReserved"]), ExpiryDate = ToInt(dr["iExpiryDate"]), ManufacturingDate = ToInt(dr["iMfDate"])
            }).ToArray();
            return new WMSItemDetail { BinDetails = arrBins, Stock = arrBins.Sum(b => b.Stock), ReservedStock = arrBins.GroupBy(b => b.WarehouseName).Sum(g => g.First().ReservedStock), ProductFields = new IdNamePair[0] };
        }

        /// <summary>A bin's stock, skid by skid with the products on each.</summary>
        public WMSBinDetail GetWMSBinDetail(int iLocationId, int iCompanyId)
        {
            DataTable dt = BinStock(DatabaseWrapper.GetDatabase(iCompanyId), iCompanyId, "S.iBinId = @p0", iLocationId);
            WMSBinDetail objBin = new WMSBinDetail { BinId = iLocationId };
            if (dt.Rows.Count > 0)
            {
                objBin.BinName = Convert.ToString(dt.Rows[0]["sBinName"]);
                objBin.WarehouseName = Convert.ToString(dt.Rows[0]["sWarehouse"]);
            }
            objBin.SkidDetails = dt.Rows.Cast<DataRow>().GroupBy(dr => ToInt(dr["iSkidId"])).Select(g => new WMSBinSkidDetail
            {
                SkidId = g.Key, SkidNo = Convert.ToString(g.First()["sSkidNo"]), Stock = g.Sum(dr => ToDec(dr["fQty"])), ProductDetails = g.Select(SkidProduct).ToArray()
            }).ToArray();
            objBin.Stock = objBin.SkidDetails.Sum(s => s.Stock);
            objBin.ReservedStock = dt.Rows.Cast<DataRow>().GroupBy(dr => ToInt(dr["iProductId"])).Sum(g => ToDec(g.First()["fReserved"]));
            return objBin;
        }

        private static WMSSkidProductDetail SkidProduct(DataRow dr)
        {
            return new WMSSkidProductDetail
            {
                ProductId = ToInt(dr["iProductId"]), ProductName = Convert.ToString(dr["sProduct"]), BatchId = Convert.ToInt64(dr["iBatchId"]), BatchNo = Convert.ToString(dr["sBatchNo"]),
                ExpiryDate = ToInt(dr["iExpiryDate"]), ManufacturingDate = ToInt(dr["iMfDate"]), Stock = ToDec(dr["fQty"]), ProductFields = new IdNamePair[0]
            };
        }

        /// <summary>A skid's stock, product by product, and where it stands.</summary>
        public WMSSkidDetail GetWMSSkidDetail(int iSkidtId, int iCompanyId)
        {
            DataTable dt = BinStock(DatabaseWrapper.GetDatabase(iCompanyId), iCompanyId, "S.iSkidId = @p0", iSkidtId);
            WMSSkidDetail objSkid = new WMSSkidDetail { SkidId = iSkidtId, ProductDetails = dt.Rows.Cast<DataRow>().Select(SkidProduct).ToArray() };
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                objSkid.SkidNo = Convert.ToString(dr["sSkidNo"]);
                objSkid.BinId = ToInt(dr["iBinId"]);
                objSkid.BinName = Convert.ToString(dr["sBinName"]);
                objSkid.WarehouseName = Convert.ToString(dr["sWarehouse"]);
                objSkid.BatchId = ToInt(dr["iBatchId"]);
                objSkid.BatchNo = Convert.ToString(dr["sBatchNo"]);
            }
            objSkid.Stock = objSkid.ProductDetails.Sum(p => p.Stock);
            objSkid.ReservedStock = dt.Rows.Cast<DataRow>().GroupBy(dr => ToInt(dr["iProductId"])).Sum(g => ToDec(g.First()["fReserved"]));
            return objSkid;
        }

        /// <summary>
        /// Whether the product (and batch) may be put on the skid: a skid holds one product and
        /// one batch, so one holding another is refused.
        /// </summary>
        public SkidAllocationRestriction CheckSkidAllocationSetting(int iItem, string sSkidNo, string sBatch, int iCompanyId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(K.iRefMasterId, 0) iProduct, isnull(T.sBatchNo, '') sBatchNo, isnull(K.bUsed, 0) bUsed from tCore_Skid_" + Year(iCompanyId) + " K left join tCore_Batch_" + Year(iCompanyId) + " T on T.iBatchId = K.iBatchId where K.sSkidNo = @p0", sSkidNo ?? "");
            return SkidRestriction(dt.Rows.Count == 0 ? (int?)null : ToInt(dt.Rows[0]["iProduct"]), dt.Rows.Count == 0 ? "" : Convert.ToString(dt.Rows[0]["sBatchNo"]), dt.Rows.Count > 0 && Convert.ToBoolean(dt.Rows[0]["bUsed"]), iItem, sBatch);
        }

        /// <summary>The rule of CheckSkidAllocationSetting on a skid's product (null: no such skid), batch and use.</summary>
        public static SkidAllocationRestriction SkidRestriction(int? iSkidProduct, string sSkidBatch, bool bUsed, int iItem, string sBatch)
        {
            if (iSkidProduct == null)
            {
                return SkidAllocationRestriction.SkidNotFound;
            }
            if (!bUsed || iSkidProduct == 0)
            {
                return SkidAllocationRestriction.Allowed;
            }
            if (iSkidProduct != iItem)
            {
                return SkidAllocationRestriction.OtherProduct;
            }
            if (!string.IsNullOrEmpty(sSkidBatch) && !string.Equals(sSkidBatch, sBatch ?? "", StringComparison.OrdinalIgnoreCase))
            {
                return SkidAllocationRestriction.OtherBatch;
            }
            return SkidAllocationRestriction.Allowed;
        }

        /// <summary>Whether the stock on the skids in the bin may be moved: none of it is reserved.</summary>
        public bool CanReservedStockBeMoved(int iWH1, int iBin1, int[] arrSkid1, int iCompId, int iLoginId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            foreach (int iSkid in (arrSkid1 == null || arrSkid1.Length == 0) ? new[] { 0 } : arrSkid1)
            {
                if (ToDec(Scalar(objDb, null, "select isnull(sum(case when R.bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end), 0) from tCore_ReservedStock_" + Year(iCompId) + " R join tCore_BinStock S on S.iProductId = R.iProductId where R.iInvTag = @p0 and S.iBinId = @p1 and (@p2 = 0 or S.iSkidId = @p2)", iWH1, iBin1, iSkid)) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// After stock moved from one bin (warehouse, skids) to another, the bin stock of the
        /// product follows it: the first place's rows are given the second place (skid by skid
        /// in order, the last skid taking the rest).
        /// </summary>
        public void UpdateBinSkidAfterMove(int iWH1, int iBin1, int[] arrSkid1, int iWH2, int iBin2, int[] arrSkid2, int iProductId, int iCompId, int iLoginId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            int[] arrFrom = arrSkid1 == null || arrSkid1.Length == 0 ? new[] { 0 } : arrSkid1;
            for (int i = 0; i < arrFrom.Length; i++)
            {
                int iTo = arrSkid2 == null || arrSkid2.Length == 0 ? 0 : arrSkid2[Math.Min(i, arrSkid2.Length - 1)];
                Execute(objDb, null, "update tCore_BinStock set iBinId = @p3, iSkidId = @p4 where iBinId = @p0 and (@p1 = 0 or iSkidId = @p1) and (@p2 = 0 or iProductId = @p2)", iBin1, arrFrom[i], iProductId, iBin2, iTo);
                if (iTo > 0)
                {
                    Execute(objDb, null, "update tCore_Skid_" + Year(iCompId) + " set iBinId = @p1, bUsed = 1 where iId = @p0", iTo, iBin2);
                }
            }
        }

        /// <summary>The state of a carton (not found when no carton has that id).</summary>
        public CartonStatus CheckValidCarton(string strCartonId, int iCompanyId)
        {
            object objStatus = Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iStatus from tCore_Cartons where sCartonId = @p0", strCartonId ?? "");
            return objStatus == null || objStatus == DBNull.Value ? CartonStatus.NotFound : (CartonStatus)ToInt(objStatus);
        }

        private TransBody[] CartonRows(string strCartonId, int iCompanyId, CartonStatus eStatus, bool bNegate)
        {
            string y = Year(iCompanyId);
            long[] arrBodyIds = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select D.iBodyId from tCore_Cartons C join tCore_Data_" + y + " D on D.iBodyId = C.iPackedBodyId where C.sCartonId = @p0 and C.iStatus = @p1", strCartonId ?? "", (int)eStatus)
                .Rows.Cast<DataRow>().Select(dr => Convert.ToInt64(dr[0])).ToArray();
            TransBody[] arrRows = arrBodyIds.Length == 0 ? new TransBody[0] : GetBodyData(arrBodyIds, 0, iCompanyId);
            foreach (TransBody objRow in arrRows.Where(r => bNegate && r.Sales != null))
            {
                objRow.Sales.Quantity = -objRow.Sales.Quantity;
                objRow.Sales.BaseQuantity = -objRow.Sales.BaseQuantity;
            }
            return arrRows;
        }

        /// <summary>The rows packed in a carton still in stock, to ship it (out of stock).</summary>
        public TransBody[] GetDataForOutwardCarton(string strCartonId, int iCompanyId)
        {
            return CartonRows(strCartonId, iCompanyId, CartonStatus.Packed, true);
        }

        /// <summary>The rows of a carton that was shipped, to take it in again.</summary>
        public TransBody[] GetDataForInwardCarton(string strCartonId, int iCompanyId)
        {
            return CartonRows(strCartonId, iCompanyId, CartonStatus.Dispatched, false);
        }

        /// <summary>The stock row an RFID tag was given to (its product, batch and bin), null when the tag is unknown.</summary>
        public TransBody GetRFIDData(string strRFID, int iCompanyId)
        {
            long iBodyId = Convert.ToInt64(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(max(iBodyId), 0) from tCore_RFID where sRFID = @p0", strRFID ?? ""));
            TransBody objRow = iBodyId > 0 ? GetBodyData(new[] { iBodyId }, 0, iCompanyId).FirstOrDefault() : null;
            if (objRow != null && objRow.Sales != null)
            {
                objRow.Sales.RFID = strRFID;
            }
            return objRow;
        }

        /// <summary>Saves the stock held back (new rows, or changed ones by id); empty on success, else the error.</summary>
        public string SaveHoldStock(HoldStock[] arrHoldStock, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return InTransaction(objDb, objTran =>
            {
                foreach (HoldStock objHold in arrHoldStock ?? new HoldStock[0])
                {
                    if (objHold.Id > 0)
                    {
                        Execute(objDb, objTran, "update tCore_HoldStock set iUserId = @p1, iItemId = @p2, iWarehouseId = @p3, iBinId = @p4, iDate = @p5, iTime = @p6, fQuantity = @p7, bHold = @p8 where iId = @p0",
                            objHold.Id, objHold.UserId, objHold.ItemId, objHold.WarehouseId, objHold.BinId, objHold.Date, objHold.Time, objHold.Quantity, objHold.Hold);
                    }
                    else
                    {
                        Execute(objDb, objTran, "insert into tCore_HoldStock (iUserId, iItemId, iWarehouseId, iBinId, iDate, iTime, fQuantity, bHold) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                            objHold.UserId, objHold.ItemId, objHold.WarehouseId, objHold.BinId, objHold.Date, objHold.Time, objHold.Quantity, objHold.Hold);
                    }
                }
            });
        }

        /// <summary>The stock held back in the period, of the warehouse, bin and user when given, with each bin's capacity.</summary>
        public HoldStock[] LoadHoldStock(HoldStockInput objInput, int iCompanyId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select H.iId, H.iUserId, H.iItemId, H.iWarehouseId, H.iBinId, H.iDate, H.iTime, H.fQuantity, isnull(B.fCapacity, 0) fCapacity, H.bHold from tCore_HoldStock H left join tCore_Bins_" + Year(iCompanyId) +
                " B on B.iBinId = H.iBinId where H.iDate between @p0 and @p1 and (@p2 = 0 or H.iWarehouseId = @p2) and (@p3 = 0 or H.iBinId = @p3) and (@p4 = 0 or H.iUserId = @p4) order by H.iDate, H.iTime",
                objInput.StartDate, objInput.EndDate, objInput.WarehouseId, objInput.BinId, objInput.UserId).Rows.Cast<DataRow>().Select(dr => new HoldStock
                {
                    Id = ToInt(dr["iId"]), UserId = ToInt(dr["iUserId"]), ItemId = ToInt(dr["iItemId"]), WarehouseId = ToInt(dr["iWarehouseId"]), BinId = ToInt(dr["iBinId"]), Date = ToInt(dr["iDate"]),
                    Time = ToInt(dr["iTime"]), Quantity = ToDec(dr["fQuantity"]), BinCapacity = (int)ToDec(dr["fCapacity"]), Hold = Convert.ToBoolean(dr["bHold"])
                }).ToArray();
        }

        /// <summary>Holds or releases stock held back (ID the hold row, Tag true to hold); empty on success, else the error.</summary>
        public string UpdateHoldStatus(IdNamePair[] arrHoldStatus, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return InTransaction(objDb, objTran =>
            {
                foreach (IdNamePair objStatus in arrHoldStatus ?? new IdNamePair[0])
                {
                    Execute(objDb, objTran, "update tCore_HoldStock set bHold = @p1 where iId = @p0", objStatus.ID, Convert.ToBoolean(objStatus.Tag));
                }
            });
        }

        /// <summary>
        /// What is left reserved for a row on the link (its quantity reserved less released), as
        /// 028's link rows read it for their maximum release: Name the quantity, Tag the row's
        /// transaction id, ID the link's value.
        /// </summary>
        public IdNamePair GetReservedQtyRemaining(long iTransactionId, int iLinkId, int iLinkValue, int iCompanyId)
        {
            decimal dLeft = ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(sum(case when bReserveOrRelease = 0 then fQuantity else -fQuantity end), 0) from tCore_ReservedStock_" + Year(iCompanyId) + " where iReqTransactionId = @p0", iTransactionId));
            return new IdNamePair(iLinkValue, Convert.ToString(dLeft), iTransactionId);
        }

        /// <summary>The last batch number used on vouchers of the type in the warehouse ("" none).</summary>
        public string GetLastBatchUsed(int iVoucherType, int iInvTag, int iCompanyId)
        {
            string y = Year(iCompanyId);
            return Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select top 1 B.sBatchNo from tCore_Batch_" + y + " B join tCore_Data_" + y + " D on D.iBodyId = B.iBodyId join tCore_Header_" + y +
                " H on H.iHeaderId = D.iHeaderId where H.iVoucherType = @p0 and (@p1 = 0 or D.iInvTag = @p1) order by B.iBatchId desc", iVoucherType, iInvTag)) ?? "";
        }

        /// <summary>
        /// New batch numbers built by the batch-code definition, one for each series (ID the
        /// series id, Name its last number): the parts in sequence order, each the series'
        /// running number (type 0, counted on from the last), fixed text (1), or today's date
        /// (2, yyyyMMdd), cut to NumberOfChars characters from StartPosition (1-based) when set.
        /// </summary>
        public string[] GetNewBatchNo(BatchCodeGeneration[] arrBatchData, IdNamePair[] arrSeries, int iCompId, int iLoginId)
        {
            return (arrSeries ?? new[] { new IdNamePair(0, "") }).Select(s => BatchNo(arrBatchData, s.Name, DateTime.Today)).ToArray();
        }

        public static string BatchNo(BatchCodeGeneration[] arrBatchData, string strLast, DateTime dtToday)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (BatchCodeGeneration objPart in (arrBatchData ?? new BatchCodeGeneration[0]).OrderBy(p => p.Sequence))
            {
                string strPart = objPart.Type == 0 ? FConvert.GetNextNo(string.IsNullOrEmpty(strLast) ? "0" : strLast)
                    : objPart.Type == 2 ? dtToday.ToString("yyyyMMdd") : objPart.FieldValue ?? "";
                if (objPart.NumberOfChars > 0)
                {
                    int iStart = Math.Max(0, objPart.StartPosition - 1);
                    strPart = iStart >= strPart.Length ? "" : strPart.Substring(iStart, Math.Min(objPart.NumberOfChars, strPart.Length - iStart));
                }
                sb.Append(strPart);
            }
            return sb.ToString();
        }
    }
}
