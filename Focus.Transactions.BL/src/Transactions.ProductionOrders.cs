using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.MRP.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Production orders kept by the voucher side: saved, loaded, deleted, searched and raised
    /// (tMrp_ProdOrder: iProdOrderId (the next after the largest), sProdOrderNo, iDate, iDueDate,
    /// iOrderStatus, iWareHouseId, iVaraintId the BOM variant, bCancelled; tMrp_ProdOrderBody:
    /// the products, bMainProduct the one made; tMrp_ProdOrderAlternative: alternate raw
    /// materials), what receipts from production give and what is left to make or issue.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>The order status a finished order has (ProductionStatus.Completed).</summary>
        public const int PROD_ORDER_COMPLETED = 1;

        /// <summary>The result a save gives when the order's number is taken (the service then numbers it anew).</summary>
        public const int PROD_ORDER_NUMBER_TAKEN = -110;

        /// <summary>
        /// Saves a production order (new without an id, else in place of its rows) with its
        /// alternate raw materials; ID the order id, Name its number. With bPrefValue (numbers
        /// must not repeat) a number another order has gives ID -110 and saves nothing; ID 0
        /// with the error in Name when the save failed. In the caller's database transaction
        /// when one is given.
        /// </summary>
        public IdNamePair SaveProductionOrder(ProductionOrderHeader objHeader, int iLogId, int iLoginId, bool bPrefValue, int iCompanyId, ref long iFormulaID, Database objDb = null, DbTransaction objTran = null, bool bFromMRP = false, List<IdNamePair> lstExtraFields = null, List<ProductionOrderAlternative> lstProdAlternative = null, ProdPreferences objProdPreferences = null)
        {
            objDb = objDb ?? DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            if (bPrefValue && ToInt(Scalar(objDb, objTran, "select count(*) from tMrp_ProdOrder" + s + " where sProdOrderNo = @p0 and iProdOrderId <> @p1", objHeader.ProductionOrderNo ?? "", objHeader.ProdOrderId)) > 0)
            {
                return new IdNamePair(PROD_ORDER_NUMBER_TAKEN, objHeader.ProductionOrderNo);
            }
            long iId = objHeader.ProdOrderId;
            Action<DbTransaction> work = t =>
            {
                int iToday = Date.DateToInt(DateTime.Today), iNow = NowTime();
                if (iId <= 0)
                {
                    iId = Convert.ToInt64(Scalar(objDb, t, "select isnull(max(iProdOrderId), 0) + 1 from tMrp_ProdOrder" + s));
                    Execute(objDb, t, "insert into tMrp_ProdOrder" + s + " (iProdOrderId, sProdOrderNo, sRefOrderNo, iType, iDate, iDueDate, iStartDate, iEndDate, iOrderStatus, iWareHouseId, iVaraintId, iMainProdId, iRoutingId, sRemarks, bCancelled, bSuspended, iRecievingWarehouseId, iCreatedDate, iCreatedTime, iCreatedBy, bMRPOrder)" +
                        " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, 0, 0, @p14, @p15, @p16, @p17, @p18)",
                        iId, objHeader.ProductionOrderNo ?? "", objHeader.RefOrderNo ?? "", objHeader.Type, objHeader.Date, objHeader.DueDate, objHeader.StartDate, objHeader.EndDate, objHeader.OrderStatus, objHeader.WareHouseId, objHeader.BOM, objHeader.MainProdId, objHeader.RoutingId, objHeader.Remarks ?? "", objHeader.RecievingWarehouseId, iToday, iNow, iLoginId, bFromMRP);
                }
                else
                {
                    Execute(objDb, t, "update tMrp_ProdOrder" + s + " set sProdOrderNo = @p1, sRefOrderNo = @p2, iType = @p3, iDate = @p4, iDueDate = @p5, iStartDate = @p6, iEndDate = @p7, iOrderStatus = @p8, iWareHouseId = @p9, iVaraintId = @p10, iMainProdId = @p11, iRoutingId = @p12, sRemarks = @p13, iRecievingWarehouseId = @p14, iModifiedDate = @p15, iModifiedTime = @p16 where iProdOrderId = @p0",
                        iId, objHeader.ProductionOrderNo ?? "", objHeader.RefOrderNo ?? "", objHeader.Type, objHeader.Date, objHeader.DueDate, objHeader.StartDate, objHeader.EndDate, objHeader.OrderStatus, objHeader.WareHouseId, objHeader.BOM, objHeader.MainProdId, objHeader.RoutingId, objHeader.Remarks ?? "", objHeader.RecievingWarehouseId, iToday, iNow);
                    Execute(objDb, t, "delete from tMrp_ProdOrderBody" + s + " where iProdOrderId = @p0", iId);
                    Execute(objDb, t, "delete from tMrp_ProdOrderAlternative" + s + " where iProdOrderId = @p0", iId);
                }
                foreach (ProductionOrderBody objBody in objHeader.ProductionBody ?? new List<ProductionOrderBody>())
                {
                    Execute(objDb, t, "insert into tMrp_ProdOrderBody" + s + " (iProdOrderId, iItem, iUnit, fQuantity, fQtyProduced, fSafetyStockQty, bMainProduct, sRemarks, iConvertedFlag, iPurchaseTypeId, fQCRejectedQty, fTolerancePerc, fActualRaisedQty) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
                        iId, objBody.ProductId, objBody.UnitId, objBody.Quantity, objBody.QtyProduced, objBody.SafetyStockQty, objBody.MainProduct, objBody.Remarks ?? "", objBody.ConvertedFlag, objBody.PurchaseTypeId, objBody.QCRejectedQty, objBody.TolerancePerc, objBody.ActualRaisedQty == 0 ? objBody.Quantity : objBody.ActualRaisedQty);
                }
                foreach (ProductionOrderAlternative objAlt in lstProdAlternative ?? new List<ProductionOrderAlternative>())
                {
                    Execute(objDb, t, "insert into tMrp_ProdOrderAlternative" + s + " (iProdOrderId, iProductId, fQuantity, iUnitId) values (@p0, @p1, @p2, @p3)", iId, objAlt.iProductId, objAlt.dQuantity, objAlt.iUnitId);
                }
            };
            if (objTran != null)
            {
                work(objTran);
            }
            else
            {
                string strError = InTransaction(objDb, work);
                if (strError != "")
                {
                    return new IdNamePair(0, strError);
                }
            }
            objHeader.ProdOrderId = iId;
            return new IdNamePair((int)iId, objHeader.ProductionOrderNo);
        }

        private ProductionOrderHeader ReadProductionOrder(Database objDb, DataRow dr, string s, bool bBody)
        {
            ProductionOrderHeader objHeader = new ProductionOrderHeader
            {
                ProdOrderId = Convert.ToInt64(dr["iProdOrderId"]), ProductionOrderNo = Convert.ToString(dr["sProdOrderNo"]), RefOrderNo = Convert.ToString(dr["sRefOrderNo"]), Type = ToInt(dr["iType"]),
                Date = ToInt(dr["iDate"]), DueDate = ToInt(dr["iDueDate"]), StartDate = ToInt(dr["iStartDate"]), EndDate = ToInt(dr["iEndDate"]), OrderStatus = ToInt(dr["iOrderStatus"]), WareHouseId = ToInt(dr["iWareHouseId"]),
                BOM = ToInt(dr["iVaraintId"]), MainProdId = ToInt(dr["iMainProdId"]), RoutingId = ToInt(dr["iRoutingId"]), Remarks = Convert.ToString(dr["sRemarks"]), Cancelled = Convert.ToBoolean(dr["bCancelled"]),
                RecievingWarehouseId = ToInt(dr["iRecievingWarehouseId"]), ProductionBody = new List<ProductionOrderBody>()
            };
            if (bBody)
            {
                objHeader.ProductionBody = Table(objDb, null, "select iItem, iUnit, fQuantity, fQtyProduced, fSafetyStockQty, bMainProduct, sRemarks, fActualRaisedQty from tMrp_ProdOrderBody" + s + " where iProdOrderId = @p0", objHeader.ProdOrderId).Rows.Cast<DataRow>().Select(b => new ProductionOrderBody
                {
                    ProductId = ToInt(b["iItem"]), UnitId = ToInt(b["iUnit"]), Quantity = ToDec(b["fQuantity"]), QtyProduced = ToDec(b["fQtyProduced"]), SafetyStockQty = ToDec(b["fSafetyStockQty"]),
                    MainProduct = Convert.ToBoolean(b["bMainProduct"]), Remarks = Convert.ToString(b["sRemarks"]), ActualRaisedQty = ToDec(b["fActualRaisedQty"]), ProductionOrderNo = objHeader.ProductionOrderNo
                }).ToList();
            }
            return objHeader;
        }

        private const string PROD_ORDER_COLUMNS = "iProdOrderId, sProdOrderNo, isnull(sRefOrderNo, '') sRefOrderNo, iType, iDate, iDueDate, iStartDate, iEndDate, iOrderStatus, iWareHouseId, iVaraintId, iMainProdId, iRoutingId, isnull(sRemarks, '') sRemarks, bCancelled, isnull(iRecievingWarehouseId, 0) iRecievingWarehouseId";

        /// <summary>
        /// A production order with its products: by number (bProdNo) or id; with bProdNo and no
        /// number, the order numbered last (an empty order when there is none).
        /// </summary>
        public ProductionOrderHeader LoadProductionOrder(string strProdOrder, bool bProdNo, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            DataTable dt = bProdNo && string.IsNullOrEmpty(strProdOrder)
                ? Table(objDb, null, "select top 1 " + PROD_ORDER_COLUMNS + " from tMrp_ProdOrder" + s + " order by iProdOrderId desc")
                : Table(objDb, null, "select " + PROD_ORDER_COLUMNS + " from tMrp_ProdOrder" + s + " where " + (bProdNo ? "sProdOrderNo = @p0" : "iProdOrderId = @p0"), bProdNo ? (object)strProdOrder : Convert.ToInt64(strProdOrder));
            return dt.Rows.Count == 0 ? new ProductionOrderHeader { ProductionOrderNo = "", ProductionBody = new List<ProductionOrderBody>() } : ReadProductionOrder(objDb, dt.Rows[0], s, true);
        }

        /// <summary>
        /// Deletes the production orders (ids) that no voucher was made for; returns those
        /// deleted, sError names the others.
        /// </summary>
        public string[] DeleteProductionOrder(string[] strProdId, ref string sError, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            List<string> lstDeleted = new List<string>(), lstRefused = new List<string>();
            foreach (string strId in strProdId ?? new string[0])
            {
                long iId = Convert.ToInt64(strId);
                if (ToInt(Scalar(objDb, null, "select count(*) from tCore_Header_2" + s + " where iProdOrderId = @p0", iId)) > 0)
                {
                    lstRefused.Add(strId);
                    continue;
                }
                string strError = InTransaction(objDb, t =>
                {
                    Execute(objDb, t, "delete from tMrp_ProdOrderAlternative" + s + " where iProdOrderId = @p0", iId);
                    Execute(objDb, t, "delete from tMrp_ProdOrderBody" + s + " where iProdOrderId = @p0", iId);
                    Execute(objDb, t, "delete from tMrp_ProdOrder" + s + " where iProdOrderId = @p0", iId);
                });
                if (strError == "")
                {
                    lstDeleted.Add(strId);
                }
                else
                {
                    lstRefused.Add(strId);
                }
            }
            if (lstRefused.Count > 0)
            {
                sError = "Production orders in use: " + string.Join(", ", lstRefused);
            }
            return lstDeleted.ToArray();
        }

        /// <summary>The production orders still to make: not cancelled nor completed, their main product made less than ordered.</summary>
        public ProductionOrderHeader[] PendingProductionOrder(int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            return Table(objDb, null, "select " + PROD_ORDER_COLUMNS + " from tMrp_ProdOrder" + s + " P where bCancelled = 0 and iOrderStatus <> @p0 and exists (select 1 from tMrp_ProdOrderBody" + s + " B where B.iProdOrderId = P.iProdOrderId and B.bMainProduct = 1 and B.fQtyProduced < B.fQuantity) order by iDueDate, iProdOrderId", PROD_ORDER_COMPLETED)
                .Rows.Cast<DataRow>().Select(dr => ReadProductionOrder(objDb, dr, s, true)).ToArray();
        }

        /// <summary>
        /// Raises one production order for each product row (made to order), numbered on from
        /// the last order, dated today; ID the order id, Name its number (ID 0 and the error when
        /// one failed).
        /// </summary>
        public IdNamePair[] MakeToOrder(ProductionOrderBody[] objProdOrder, int iLogId, int iLoginId, int iCompanyId)
        {
            List<IdNamePair> lstRaised = new List<IdNamePair>();
            int iToday = Date.DateToInt(DateTime.Today);
            foreach (ProductionOrderBody objBody in objProdOrder ?? new ProductionOrderBody[0])
            {
                string strLast = LoadProductionOrder(null, true, iCompanyId).ProductionOrderNo;
                objBody.MainProduct = true;
                ProductionOrderHeader objHeader = new ProductionOrderHeader
                {
                    ProductionOrderNo = FConvert.GetNextNo(string.IsNullOrEmpty(strLast) ? "0" : strLast), Date = objBody.Date > 0 ? objBody.Date : iToday, DueDate = objBody.DueDate > 0 ? objBody.DueDate : iToday,
                    WareHouseId = objBody.WareHouseId, MainProdId = objBody.ProductId, ProductionBody = new List<ProductionOrderBody> { objBody }
                };
                long iFormula = 0;
                lstRaised.Add(SaveProductionOrder(objHeader, iLogId, iLoginId, false, iCompanyId, ref iFormula));
            }
            return lstRaised.ToArray();
        }

        /// <summary>
        /// Raises production orders for the pending requirements (ID the product, Tag the quantity,
        /// Name the warehouse id when given); the numbers raised joined by ", ", or the errors.
        /// </summary>
        public string RaisePendingPO(IdNamePair[] obj, int iLogId, int iLoginId, int iCompanyId)
        {
            ProductionOrderBody[] arrRows = (obj ?? new IdNamePair[0]).Select(p => new ProductionOrderBody
            {
                ProductId = p.ID, Quantity = Convert.ToDecimal(p.Tag ?? 0), WareHouseId = string.IsNullOrEmpty(p.Name) ? 0 : Convert.ToInt32(p.Name)
            }).ToArray();
            IdNamePair[] arrRaised = MakeToOrder(arrRows, iLogId, iLoginId, iCompanyId);
            return string.Join(", ", arrRaised.Select(p => p.Name));
        }

        /// <summary>The production orders whose number contains the text.</summary>
        public POIdName[] SearchProductionOrder(string strProductionOrderNo, int iCompanyId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iProdOrderId, sProdOrderNo from tMrp_ProdOrder" + Sfx(iCompanyId) + " where sProdOrderNo like '%' + @p0 + '%' order by sProdOrderNo", strProductionOrderNo ?? "")
                .Rows.Cast<DataRow>().Select(dr => new POIdName { ProdOrderId = Convert.ToInt64(dr[0]), Name = Convert.ToString(dr[1]) }).ToArray();
        }

        /// <summary>The planned independent requirements whose document number contains the text.</summary>
        public POIdName[] SearchPIRDocno(string strPIRDocno, int iCompanyId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iPIOId, sDocNo from tMrp_PIO" + Sfx(iCompanyId) + " where sDocNo like '%' + @p0 + '%' order by sDocNo", strPIRDocno ?? "")
                .Rows.Cast<DataRow>().Select(dr => new POIdName { ProdOrderId = Convert.ToInt64(dr[0]), Name = Convert.ToString(dr[1]) }).ToArray();
        }

        /// <summary>The alternate raw materials saved with the order.</summary>
        public List<ProductionOrderAlternative> LoadProductionOrderAlternative(long iProductionOrderId, int iCompanyId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iProductId, fQuantity, iUnitId from tMrp_ProdOrderAlternative" + Sfx(iCompanyId) + " where iProdOrderId = @p0", iProductionOrderId)
                .Rows.Cast<DataRow>().Select(dr => new ProductionOrderAlternative { iProductionOrderId = iProductionOrderId, iProductId = ToInt(dr[0]), dQuantity = ToDec(dr[1]), iUnitId = ToInt(dr[2]) }).ToList();
        }

        /// <summary>
        /// The outputs of the order for a receipt of dSize of its main product (iProcessId: those
        /// of one routing process, 0 all), each with its cost share: the BOM's output rows
        /// scaled to the size; the costs issued less what earlier receipts took are shared
        /// among them by the preferences' percentages (by quantity without them).
        /// [0] the receipt lines (ProductionReturnData), [1] the order (ProductionOrderHeader), as 028's
        /// voucher entry reads them, [2] the cost shares (List of ProdOutPutCostingPerData), [3] the cost still to take.
        /// </summary>
        public object[] GetProductionOrderDataForRecieptProcessWise(long iProductionOrder, int iProcessId, decimal dSize, ProdPreferences objProdPreferences, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId), y = Year(iCompanyId);
            DataTable dtOut = Table(objDb, null, "select BB.iProductId, BB.iUnit, BB.bMainOutPut, BB.fQty / nullif(MB.fQty, 0) * @p1 fQty, PO.iRecievingWarehouseId, PO.iWareHouseId from tMrp_ProdOrder" + s + " PO join mMRP_BOMBody BB on BB.iVariantId = PO.iVaraintId and BB.bInput = 0" +
                " join mMRP_BOMBody MB on MB.iVariantId = PO.iVaraintId and MB.bMainOutPut = 1 and MB.bInput = 0 where PO.iProdOrderId = @p0 and (@p2 = 0 or BB.iRoutingId = @p2)", iProductionOrder, dSize, iProcessId);
            decimal dIssued = ToDec(Scalar(objDb, null, "select isnull(sum(fQuantity * fRate), 0) from tMRP_IssueToProduction" + s + " where iProdOrderId = @p0 and (@p1 = 0 or iSubProcess = @p1)", iProductionOrder, iProcessId));
            decimal dReceived = ToDec(Scalar(objDb, null, "select isnull(sum(I.mStockValue), 0) from tCore_Header_2" + s + " H2 join tCore_Data_" + y + " D on D.iHeaderId = H2.iHeaderId join tCore_Indta_" + y + " I on I.iBodyId = D.iBodyId where H2.iProdOrderId = @p0 and I.fQuantityInBase > 0", iProductionOrder));
            decimal dCost = Math.Max(0, dIssued - dReceived);
            decimal dTotalQty = dtOut.Rows.Cast<DataRow>().Sum(r => ToDec(r["fQty"]));
            List<TransBody> lstBody = new List<TransBody>();
            List<ProdOutPutCostingPerData> lstShares = new List<ProdOutPutCostingPerData>();
            DataTable dtShare = new DataTable();
            dtShare.Columns.Add("iProduct", typeof(int));
            dtShare.Columns.Add("fQuantityInBase", typeof(decimal));
            foreach (DataRow dr in dtOut.Rows)
            {
                dtShare.Rows.Add(ToInt(dr["iProductId"]), ToDec(dr["fQty"]));
            }
            foreach (DataRow dr in dtOut.Rows)
            {
                decimal dQty = ToDec(dr["fQty"]);
                decimal dShare = CostShare(objProdPreferences, ToInt(dr["iProductId"]), dQty, dTotalQty, dtShare);
                decimal dRate = RoundProduction(dQty == 0 ? 0 : dCost * dShare / dQty, objProdPreferences);
                int iWarehouse = ToInt(dr["iRecievingWarehouseId"]) > 0 ? ToInt(dr["iRecievingWarehouseId"]) : ToInt(dr["iWareHouseId"]);
                lstBody.Add(ProductLine(ToInt(dr["iProductId"]), ToInt(dr["iUnit"]), dQty, dRate, iWarehouse, 0));
                lstShares.Add(new ProdOutPutCostingPerData { iProductId = ToInt(dr["iProductId"]), bMainOutPut = Convert.ToBoolean(dr["bMainOutPut"]), dCostPercentageOrg = dShare * 100m, dCostPercentageMod = dShare * 100m });
            }
            return new object[] { new ProductionReturnData { arrTransBody = lstBody.ToArray() }, LoadProductionOrder(Convert.ToString(iProductionOrder), false, iCompanyId), lstShares, dCost };
        }

        /// <summary>The receipt of the whole order (see the process-wise one), its lines at [0] as a TransBody[], as 028's voucher entry reads them.</summary>
        public object[] GetProductionOrderDataForReciept(long iProductionOrder, decimal dSize, ProdPreferences objProdPreferences, int iCompanyId)
        {
            object[] arrReceipt = GetProductionOrderDataForRecieptProcessWise(iProductionOrder, 0, dSize, objProdPreferences, iCompanyId);
            arrReceipt[0] = ((ProductionReturnData)arrReceipt[0]).arrTransBody;
            return arrReceipt;
        }

        /// <summary>The quantity of the order's main product.</summary>
        private static decimal OrderedQuantity(Database objDb, long iProdOrderId, int iCompanyId)
        {
            return ToDec(Scalar(objDb, null, "select isnull(sum(fQuantity), 0) from tMrp_ProdOrderBody" + Sfx(iCompanyId) + " where iProdOrderId = @p0 and bMainProduct = 1", iProdOrderId));
        }

        /// <summary>The cost shares of the order's outputs (of one process, 0 all): the receipt's shares for the order's full quantity.</summary>
        public List<ProdOutPutCostingPerData> GetCostPercentageForOutPutProducts(long iProductionOrder, int iProcessId, int iCompanyId)
        {
            decimal dQty = OrderedQuantity(DatabaseWrapper.GetDatabase(iCompanyId), iProductionOrder, iCompanyId);
            return (List<ProdOutPutCostingPerData>)GetProductionOrderDataForRecieptProcessWise(iProductionOrder, iProcessId, dQty, null, iCompanyId)[2];
        }

        /// <summary>
        /// The order's quantities in a process (0 the order), as 020's GetPendingProductionQuantity
        /// gives them: [0] the production size issued in it (the issue vouchers, the 0x1A00 and
        /// 0x1B00 families), [1] the ordered quantity of the main product.
        /// </summary>
        public object[] GetRemainingProdQtyProcessWise(int iVT, long iProdOrderId, int iProcessId, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return new object[] { IssuedProdSize(objDb, iProdOrderId, iProcessId, iCompanyId), OrderedQuantity(objDb, iProdOrderId, iCompanyId) };
        }

        /// <summary>
        /// The production size issued to the order (in a process, 0 all) by its issue vouchers
        /// (the 0x1A00 and 0x1B00 families) not cancelled.
        /// </summary>
        private static decimal IssuedProdSize(Database objDb, long iProdOrderId, int iProcessId, int iCompanyId)
        {
            return ToDec(Scalar(objDb, null, "select isnull(sum(H2.fProdSize), 0) from tCore_Header_2" + Sfx(iCompanyId) + " H2 join tCore_Header_" + Year(iCompanyId) +
                " H on H.iHeaderId = H2.iHeaderId where H2.iProdOrderId = @p0 and (H.iVoucherType & 0xff00) in (6656, 6912) and (@p1 = 0 or H2.iProcessId = @p1) and H.bCancelled = 0", iProdOrderId, iProcessId));
        }

        /// <summary>The raw materials still to issue to the order on the date: the issue lines for what is left of its size.</summary>
        public TransBody[] GetRemainingToIssue(int iProdOrderId, int iDate, int iLoginId, int iCompanyId)
        {
            decimal dSize = OrderedQuantity(DatabaseWrapper.GetDatabase(iCompanyId), iProdOrderId, iCompanyId);
            return GetProductionOrderDataForIssue(iProdOrderId, dSize, null, false, iCompanyId).arrTransBody;
        }

        /// <summary>
        /// Whether a receipt can be made for the order on the date: [0] the order exists and is
        /// neither cancelled nor completed, [1] the date is not before the order's date, [2]
        /// something was issued to it.
        /// </summary>
        public bool[] ValidateProdOrdOnReceipt(long iProdOrder, int iDate, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            DataTable dt = Table(objDb, null, "select iDate, bCancelled, iOrderStatus from tMrp_ProdOrder" + s + " where iProdOrderId = @p0", iProdOrder);
            bool bOpen = dt.Rows.Count > 0 && !Convert.ToBoolean(dt.Rows[0]["bCancelled"]) && ToInt(dt.Rows[0]["iOrderStatus"]) != PROD_ORDER_COMPLETED;
            bool bDate = dt.Rows.Count > 0 && iDate >= ToInt(dt.Rows[0]["iDate"]);
            bool bIssued = ToInt(Scalar(objDb, null, "select count(*) from tMRP_IssueToProduction" + s + " where iProdOrderId = @p0", iProdOrder)) > 0;
            return new[] { bOpen, bDate, bIssued };
        }

        /// <summary>Whether the order's raw materials were procured: each requirement raised for it was fulfilled (reserved).</summary>
        public bool CheckIfProcurementIsDoneForPO(long iProdOrderId, int iCompanyId)
        {
            string s = Sfx(iCompanyId);
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select count(*) from tMRP_PlannedDependentRequirement" + s + " P where P.iProdOrderId = @p0 and not exists (select 1 from tMRP_PDRStockReservationLink" + s + " L where L.iPDRId = P.iPDRId)", iProdOrderId)) == 0;
        }

        /// <summary>
        /// The BOM variant's rows for a quantity of its main product: process, product, unit,
        /// quantity scaled (fixed quantities kept), rate and value; with bIssRctProcessWise the
        /// process of each row is named.
        /// </summary>
        public ProductionBOMBody[] GetProductionBOMBody(bool bIssRctProcessWise, int iVariantId, decimal fQuantity, int iCompanyId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(R.sName, '') sProcess, P.sName, P.sCode, isnull(U.sName, '') sUnit, BB.iUnit, case when BB.bFixedQty = 1 then BB.fQty else BB.fQty / nullif(MB.fQty, 0) * @p1 end fQty, isnull(BB.fRate, 0) fRate from mMRP_BOMBody BB" +
                " join mMRP_BOMBody MB on MB.iVariantId = BB.iVariantId and MB.bMainOutPut = 1 and MB.bInput = 0 join mCore_Product P on P.iMasterId = BB.iProductId left join mCore_Units U on U.iMasterId = BB.iUnit left join mMRP_RoutingHeader R on R.iRoutingId = BB.iRoutingId where BB.iVariantId = @p0 and BB.bInput = 1", iVariantId, fQuantity)
                .Rows.Cast<DataRow>().Select(dr => new ProductionBOMBody
                {
                    Process = bIssRctProcessWise ? Convert.ToString(dr["sProcess"]) : "", ProductName = Convert.ToString(dr["sName"]), ProductCode = Convert.ToString(dr["sCode"]), UnitName = Convert.ToString(dr["sUnit"]), iUnit = ToInt(dr["iUnit"]),
                    Quantity = ToDec(dr["fQty"]), Rate = ToDec(dr["fRate"]), Gross = ToDec(dr["fQty"]) * ToDec(dr["fRate"])
                }).ToArray();
        }

        /// <summary>
        /// The alternates of a raw material of the order (BOM rows of its variant marked as
        /// alternates of it, in the process) with the quantity needed for dSize and the stock of
        /// each in the warehouse on the date: IdNamePair ID the product, Name its name, Tag
        /// { quantity, stock }.
        /// </summary>
        public object GetIssuesAlternatesforProduct(long ProdOrderId, int iProcessId, int iMainProductId, int iProductId, decimal dSize, int iDate, int iWarehouseId, int iVarientId, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return Table(objDb, null, "select BB.iProductId, P.sName, BB.fQty / nullif(MB.fQty, 0) * @p2 fQty from mMRP_BOMBody BB join mMRP_BOMBody MB on MB.iVariantId = BB.iVariantId and MB.bMainOutPut = 1 and MB.bInput = 0 join mCore_Product P on P.iMasterId = BB.iProductId" +
                " where BB.iVariantId = @p0 and BB.iAlternateOf = @p1 and (@p3 = 0 or BB.iRoutingId = @p3)", iVarientId, iProductId, dSize, iProcessId).Rows.Cast<DataRow>().Select(dr =>
                {
                    decimal dQty = 0, dVal = 0, dAlt = 0;
                    GetStock(ToInt(dr[0]), iDate, ref dQty, ref dVal, false, iWarehouseId, 0, ref dAlt, 0, 0, 0, iCompanyId, 0, objDb, true, false);
                    return new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), new[] { ToDec(dr[2]), dQty });
                }).ToArray();
        }

        /// <summary>The name of the BOM ("" none).</summary>
        public string GetBomName(int iBomId, int iCompanyId)
        {
            return Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select sName from mMRP_BomHeader where iBomId = @p0", iBomId)) ?? "";
        }
    }
}
