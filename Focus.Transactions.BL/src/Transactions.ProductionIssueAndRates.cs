using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Focus.MRP.DataStructs;
using Focus.QC.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Production orders as vouchers see them: the raw materials an issue to production takes
    /// (from the order's BOM variant, scaled to the production size, less what was issued), the
    /// products a receipt from production gives (the order's output rows with their cost shares),
    /// voucher lines from exploded BOM rows, the requisition fields of a product, and the
    /// refresh of receipt rates from the cost of what was issued. The orders are in
    /// tMrp_ProdOrder/tMrp_ProdOrderBody (MRP suffix), the BOM in mMRP_BomVariantHeader and
    /// mMRP_BOMBody, what was issued in tMRP_IssueToProduction; a voucher of an order carries it
    /// in tCore_Header_2.
    /// </summary>
    public partial class Transactions
    {
        private static string Sfx(int iCompId)
        {
            return FConvert.GetSuffix(iCompId);
        }

        /// <summary>
        /// The order's BOM input rows (iProcessId: those of one routing process, 0 all) with the
        /// quantity each needs for dSize of the main product and what was issued of it.
        /// </summary>
        private DataTable ProductionInputs(Database objDb, long iProductionOrder, int iProcessId, decimal dSize, int iCompId)
        {
            string s = Sfx(iCompId);
            return Table(objDb, null, "select BB.iProductId, BB.iUnit, BB.bFixedQty, case when BB.bFixedQty = 1 then BB.fQty else BB.fQty / nullif(MB.fQty, 0) * @p1 end fRequired, isnull((select sum(ITP.fQuantity) from tMRP_IssueToProduction" + s +
                " ITP where ITP.iProdOrderId = PO.iProdOrderId and ITP.iProductId = BB.iProductId), 0) fIssued, PO.iWareHouseId from tMrp_ProdOrder" + s + " PO join mMRP_BOMBody BB on BB.iVariantId = PO.iVaraintId and BB.bInput = 1 and BB.iAlternateOf = 0" +
                " join mMRP_BOMBody MB on MB.iVariantId = PO.iVaraintId and MB.bMainOutPut = 1 and MB.bInput = 0 where PO.iProdOrderId = @p0 and (@p2 = 0 or BB.iRoutingId = @p2)",
                iProductionOrder, dSize, iProcessId);
        }

        private static TransBody ProductLine(int iProduct, int iUnit, decimal dQty, decimal dRate, int iInvTag, int iFATag)
        {
            TransBody objBody = new TransBody();
            objBody.Sales = new TransSales();
            objBody.Sales.Product = iProduct;
            objBody.Sales.Unit = iUnit;
            objBody.Sales.Quantity = dQty;
            objBody.Sales.BaseQuantity = dQty;
            objBody.Sales.Rate = dRate;
            objBody.Sales.Gross = dQty * dRate;
            objBody.Sales.OrigRate = dRate;
            objBody.Sales.OrigGross = dQty * dRate;
            objBody.InvTag = iInvTag;
            objBody.FATag = iFATag;
            return objBody;
        }

        /// <summary>
        /// The lines of an issue to production of dSize (bRetIssue: of a return of the issue,
        /// which takes back what was issued) and, per raw material, the quantity the size needs,
        /// what was issued and what is left to issue.
        /// </summary>
        public ProductionReturnData GetProductionOrderDataForIssue(long iProductionOrder, decimal dSize, List<IdNamePair> lstPreferenceOptions, bool bRetIssue, int iCompanyId, int iProcessId = 0)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            List<TransBody> lstBody = new List<TransBody>();
            List<IssuesData> lstIssues = new List<IssuesData>();
            int iToday = Date.DateToInt(DateTime.Today);
            foreach (DataRow dr in ProductionInputs(objDb, iProductionOrder, iProcessId, dSize, iCompanyId).Rows)
            {
                decimal dRequired = ToDec(dr["fRequired"]), dIssued = ToDec(dr["fIssued"]);
                decimal dBalance = Math.Max(0, dRequired - dIssued);
                decimal dLineQty = bRetIssue ? dIssued : dBalance;
                lstIssues.Add(new IssuesData { iItemId = ToInt(dr["iProductId"]), iUnitId = ToInt(dr["iUnit"]), ActualQuantity = dRequired, AlreadyIssuedQty = dIssued, BalanceQuantity = dBalance });
                if (dLineQty <= 0)
                {
                    continue;
                }
                decimal dQty = 0, dVal = 0, dAlt = 0;
                decimal dRate = GetStock(ToInt(dr["iProductId"]), iToday, ref dQty, ref dVal, true, ToInt(dr["iWareHouseId"]), 0, ref dAlt, 0, 0, 0, iCompanyId, 0, objDb, true, false);
                lstBody.Add(ProductLine(ToInt(dr["iProductId"]), ToInt(dr["iUnit"]), dLineQty, dRate, ToInt(dr["iWareHouseId"]), 0));
            }
            return new ProductionReturnData { arrTransBody = lstBody.ToArray(), arrIssuesData = lstIssues.ToArray() };
        }

        /// <summary>The issue of one routing process of the order (see GetProductionOrderDataForIssue).</summary>
        public ProductionReturnData GetProductionOrderDataForIssueProcessWise(long iProductionOrder, int iProcessId, decimal dSize, List<IdNamePair> lstPreferenceOptions, int iCompanyId, bool bRetIssue, int iVariantId = 0)
        {
            return GetProductionOrderDataForIssue(iProductionOrder, dSize, lstPreferenceOptions, bRetIssue, iCompanyId, iProcessId);
        }

        /// <summary>
        /// Voucher lines of exploded BOM rows (quantities already scaled): each at its rate, else
        /// at the stock's average rate in its warehouse (the order's when the row has none);
        /// dTotalCost gets their value.
        /// </summary>
        public TransBody[] GetBOMInput(BOMExplodedDataFirstLevel[] arrBOMData, ProductionOrderHeader objOrder, int iVoucherType, decimal dQuantity, int iCompId, ref decimal dTotalCost)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            List<TransBody> lstBody = new List<TransBody>();
            dTotalCost = 0;
            int iToday = Date.DateToInt(DateTime.Today);
            foreach (BOMExplodedDataFirstLevel objRow in arrBOMData ?? new BOMExplodedDataFirstLevel[0])
            {
                int iInvTag = objRow.iInvTagValue > 0 ? objRow.iInvTagValue : (objOrder == null ? 0 : objOrder.WareHouseId);
                decimal dRate = objRow.Rate;
                if (dRate == 0)
                {
                    decimal dQty = 0, dVal = 0, dAlt = 0;
                    dRate = GetStock(objRow.ProductId, iToday, ref dQty, ref dVal, true, iInvTag, 0, ref dAlt, 0, 0, 0, iCompId, 0, objDb, true, false);
                }
                TransBody objBody = ProductLine(objRow.ProductId, objRow.Unit, objRow.Quantity, dRate, iInvTag, objOrder == null ? 0 : objOrder.FATagId);
                objBody.Sales.BaseQuantity = objRow.dConversion > 0 ? objRow.Quantity * objRow.dConversion : objRow.Quantity;
                objBody.Code = objRow.iStocksAccount;
                dTotalCost += objBody.Sales.Gross;
                lstBody.Add(objBody);
            }
            return lstBody.ToArray();
        }

        /// <summary>
        /// The QC requisition fields of the product on a screen (023's settings: the product's
        /// fields, then the voucher type's) with their values in the voucher row iTransactionId:
        /// ID the field, Name its caption, Tag its value, ExtraInfo the requisition tag a
        /// customer due date/time field stands for (RequisitionTags, by the field's name), else -1.
        /// </summary>
        public List<IdNamePair> LoadRequisionSettingsBasedOnProduct(int iProductId, int iScreenId, int iVouchertype, string sVoucherNo, long iTransactionId, int iCompanyId, int iDocumentId)
        {
            RequisionSettings objSettings = new Focus.QC.BL.QualityControlBL().LoadRequisionSetting(iProductId, iScreenId, iVouchertype, iCompanyId);
            List<IdNamePair> lstFields = new List<IdNamePair>();
            Transaction objTrans = iTransactionId > 0 ? LoadVoucherById(iVouchertype, iTransactionId, LoadTransactionBy.TransactionId, iCompanyId, 0) : null;
            int iRow = 0;
            if (objTrans != null && objTrans.BodyData != null)
            {
                iRow = Math.Max(0, Array.FindIndex(objTrans.BodyData, b => b.TransactionId == iTransactionId));
            }
            foreach (RequisionSettingDetails objSetting in (objSettings.lstProductSettings ?? new List<RequisionSettingDetails>()).Concat(objSettings.lstVoucherSettings ?? new List<RequisionSettingDetails>()))
            {
                int iFlag = 0;
                object objValue = objTrans == null ? "" : GetTransactionFieldValue(objTrans, objSetting.iFieldId, iRow, ref iFlag, iCompanyId, true, false);
                string strTag = string.Equals(objSetting.sFieldName, "CustomerDueDate", StringComparison.OrdinalIgnoreCase) ? "0"
                    : string.Equals(objSetting.sFieldName, "CustomerDueTime", StringComparison.OrdinalIgnoreCase) ? "1" : "-1";
                lstFields.Add(new IdNamePair(objSetting.iFieldId, objSetting.sCaption, objValue, strTag));
            }
            return lstFields;
        }

        /// <summary>
        /// Sets the rates of the receipts from production in the period (of one order when
        /// iProdOrderId is given; bClosing: of an order being closed, whatever their dates) to the
        /// cost of what was issued to their orders, shared among an order's output products by
        /// the preferences' cost percentages (by quantity without them) and rounded as the
        /// preferences say. Each receipt voucher updated is listed.
        /// </summary>
        public RefreshStatus RefreshProductionRates(RefreshRatesData objRefreshRatesData, ProdPreferences objProdPreferences, int iCompId, bool bClosing = false, long iProdOrderId = 0)
        {
            RefreshStatus objStatus = new RefreshStatus { lstUpdateStaus = new List<VoucherRefreshDetails>() };
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            string y = Year(iCompId), s = Sfx(iCompId);
            try
            {
                DataTable dtOrders = Table(objDb, null, "select distinct H2.iProdOrderId from tCore_Header_2" + s + " H2 join tCore_Header_" + y + " H on H.iHeaderId = H2.iHeaderId where H2.iProdOrderId > 0 and (@p0 = 0 or H2.iProdOrderId = @p0) and (@p1 = 1 or H.iDate between @p2 and @p3)",
                    iProdOrderId, bClosing, objRefreshRatesData.iStartDate, objRefreshRatesData.iEndDate);
                foreach (DataRow drOrder in dtOrders.Rows)
                {
                    long iOrder = Convert.ToInt64(drOrder[0]);
                    decimal dCost = ToDec(Scalar(objDb, null, "select sum(fQuantity * fRate) from tMRP_IssueToProduction" + s + " where iProdOrderId = @p0", iOrder));
                    DataTable dtReceipts = Table(objDb, null, "select H.iHeaderId, H.iVoucherType, H.sVoucherNo, D.iBodyId, I.iProduct, I.fQuantityInBase from tCore_Header_2" + s + " H2 join tCore_Header_" + y + " H on H.iHeaderId = H2.iHeaderId join tCore_Data_" + y +
                        " D on D.iHeaderId = H.iHeaderId join tCore_Indta_" + y + " I on I.iBodyId = D.iBodyId where H2.iProdOrderId = @p0 and I.fQuantityInBase > 0", iOrder);
                    decimal dTotalQty = dtReceipts.Rows.Cast<DataRow>().Sum(r => ToDec(r["fQuantityInBase"]));
                    foreach (DataRow dr in dtReceipts.Rows)
                    {
                        decimal dQty = ToDec(dr["fQuantityInBase"]);
                        decimal dShare = CostShare(objProdPreferences, ToInt(dr["iProduct"]), dQty, dTotalQty, dtReceipts);
                        decimal dRate = RoundProduction(dQty == 0 ? 0 : dCost * dShare / dQty, objProdPreferences);
                        bool bDone = Execute(objDb, null, "update tCore_Indta_" + y + " set mRate = @p1, mStockValue = fQuantityInBase * @p1 where iBodyId = @p0", ToInt(dr["iBodyId"]), dRate) > 0;
                        objStatus.lstUpdateStaus.Add(new VoucherRefreshDetails { iType = ToInt(dr["iVoucherType"]), sVoucherNumber = Convert.ToString(dr["sVoucherNo"]), bUpdateStatus = bDone });
                    }
                }
                objStatus.bStatus = true;
            }
            catch (Exception ex)
            {
                objStatus.bStatus = false;
                objStatus.sError = ex.Message;
            }
            return objStatus;
        }

        /// <summary>
        /// The share of an order's cost that one receipt row takes: its product's cost
        /// percentage (the changed one, else the original) split among that product's rows by
        /// quantity; without percentages its quantity's share of all.
        /// </summary>
        public static decimal CostShare(ProdPreferences objPref, int iProduct, decimal dQty, decimal dTotalQty, DataTable dtReceipts)
        {
            ProdOutPutCostingPerData objPer = objPref == null || objPref.ProdOutPutCostingPercentages == null ? null : objPref.ProdOutPutCostingPercentages.FirstOrDefault(p => p.iProductId == iProduct);
            if (objPer == null)
            {
                return dTotalQty == 0 ? 0 : dQty / dTotalQty;
            }
            decimal dPercent = objPer.dCostPercentageMod != 0 ? objPer.dCostPercentageMod : objPer.dCostPercentageOrg;
            decimal dProductQty = dtReceipts.Rows.Cast<DataRow>().Where(r => ToInt(r["iProduct"]) == iProduct).Sum(r => ToDec(r["fQuantityInBase"]));
            return dProductQty == 0 ? 0 : dPercent / 100m * dQty / dProductQty;
        }

        private static decimal RoundProduction(decimal dValue, ProdPreferences objPref)
        {
            if (objPref == null || objPref.GeneralRoundOff <= 0)
            {
                return dValue;
            }
            return FConvert.RoundOff(dValue, objPref.GeneralRoundOff, objPref.RoundingType);
        }
    }
}
