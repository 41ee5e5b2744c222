using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.QC.BL;
using Focus.Transactions.DataStructs;
using DravaTra.DataStructs;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace DravaTra.BL
{
    /// <summary>
    /// The members of MRPProcess its pieces call and no piece holds: the production-order number
    /// series, the links of dependent requirements to stock reservations, the issue-to-production
    /// rows of a raised order, and the purchase plan.
    /// </summary>
    public partial class MRPProcess
    {
        /// <summary>
        /// The production-order number series (mMRP_ProductionOrderSeries, screen 0) built for an
        /// order: its segments, of the kinds the QC series uses, in sequence; a series-number
        /// segment adds its width in zeros to sIncrementDefault. With bNextNumber the whole next
        /// number is returned: the series, then the highest running number stored after it plus
        /// one, in that width ("" when no series is set). Without it the series alone, the
        /// order's SQL numbering on from it. objOrder may be null (no product segment then).
        /// </summary>
        public string GetPOSeries(MRPOrdersToRaise objOrder, bool bNextNumber, int iWarehouseId, int iCompanyId, ref string sIncrementDefault, int iInvTag = 0)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string sSeries = string.Empty;
            try
            {
                DataTable dtSeries = db.ExecuteDataSet(CommandType.Text, "select iType,sField,iStartPos,iNumChars from mMRP_ProductionOrderSeries where isnull(iScreenId,0)=0 order by iSeq").Tables[0];
                if (dtSeries.Rows.Count == 0)
                    return string.Empty;
                DateTime dtNow = DateTime.Now;
                foreach (DataRow r in dtSeries.Rows)
                {
                    string sField = Convert.ToString(r["sField"]);
                    int iStart = Convert.ToInt32(r["iStartPos"]);
                    int iCount = Convert.ToInt32(r["iNumChars"]);
                    switch (Convert.ToInt32(r["iType"]))
                    {
                        case QCSeries.Variable:
                            if (sSeries != string.Empty)
                                sSeries += string.Concat(Enumerable.Repeat(sField == "Space" ? " " : sField, iCount));
                            break;
                        case QCSeries.DateTime:
                            string sDatePart = sField == "Day" ? dtNow.Day.ToString("00") : sField == "Month" ? dtNow.Month.ToString("00")
                                : sField == "Month Name" ? dtNow.ToString("MMMM") : sField == "Year" ? dtNow.Year.ToString() : string.Empty;
                            sSeries += Part(sDatePart, iStart, iCount);
                            break;
                        case QCSeries.Separator:
                            sSeries += sField;
                            break;
                        case QCSeries.SeriesNo:
                            sIncrementDefault += new string('0', iCount);
                            break;
                        case QCSeries.ProductFieldValues:
                            if (objOrder != null && objOrder.iProductID > 0)
                                sSeries += Part(FieldValue(db, "vmCore_Product", sField, objOrder.iProductID, " and iTreeId=0"), iStart, iCount);
                            break;
                        case QCSeries.WarehouseValues:
                            if (iWarehouseId > 0 && iInvTag > 0)
                            {
                                DbCommand cmdMaster = db.GetSqlStringCommand("select 'vm' + sModule + '_' + sMasterName from cCore_MasterDef where iMasterTypeId=@iMasterTypeId");
                                db.AddInParameter(cmdMaster, "@iMasterTypeId", DbType.Int32, iInvTag);
                                string sMaster = Convert.ToString(db.ExecuteScalar(cmdMaster));
                                if (sMaster != string.Empty)
                                    sSeries += Part(FieldValue(db, sMaster, sField, iWarehouseId, string.Empty), iStart, iCount);
                            }
                            break;
                    }
                }
                if (!bNextNumber || sSeries == string.Empty)
                    return sSeries;

                DbCommand cmd = db.GetSqlStringCommand(string.Format("select sProdOrderNo from tMrp_ProdOrder{0} with (readuncommitted) where left(sProdOrderNo,len(@sSeries))=@sSeries", FConvert.GetSuffix(iCompanyId)));
                db.AddInParameter(cmd, "@sSeries", DbType.String, sSeries);
                long lLast = 0;
                foreach (DataRow r in db.ExecuteDataSet(cmd).Tables[0].Rows)
                {
                    string sNumber = Convert.ToString(r[0]).Substring(sSeries.Length);
                    long lNumber;
                    if (sNumber.Length > 0 && sNumber.All(char.IsDigit) && long.TryParse(sNumber, out lNumber) && lNumber > lLast)
                        lLast = lNumber;
                }
                return sSeries + (lLast + 1).ToString().PadLeft(sIncrementDefault.Length, '0');
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return sSeries;
            }
        }

        /// <summary>
        /// iCount characters of sValue from iStart, or the whole value when it is shorter or no
        /// count is given.
        /// </summary>
        private static string Part(string sValue, int iStart, int iCount)
        {
            if (iCount <= 0 || sValue.Length < iStart + iCount)
                return sValue;
            return sValue.Substring(iStart, iCount);
        }

        private static string FieldValue(Database db, string sView, string sColumn, int iMasterId, string sFilter)
        {
            DbCommand cmd = db.GetSqlStringCommand(string.Format("select [{0}] from [{1}] where iMasterId=@iMasterId{2}",
                sColumn.Replace("]", "]]"), sView.Replace("]", "]]"), sFilter));
            db.AddInParameter(cmd, "@iMasterId", DbType.Int32, iMasterId);
            return Convert.ToString(db.ExecuteScalar(cmd));
        }

        /// <summary>
        /// Links each stock line of a reservation made for a dependent requirement (its DocumentId
        /// the requirement's iPDRId) in tMRP_PDRStockReservationLink with its quantity, in the
        /// caller's transaction; lstLinks gets the new link ids (LID) in the stock lines' order,
        /// which the caller reserves the stock against. False, with the line and message, when a
        /// link fails.
        /// </summary>
        private bool SavePDRStockReservationLink(Reservations objReservation, int iCompanyId, ref Database db, ref DbTransaction Trans, ref int iErrorRow, ref string strErrorMsg, ref List<IdNamepair> lstLinks)
        {
            List<StockReservationDetails> lstStock = ((StockReservationList)objReservation).StockList;
            for (int i = 0; i < lstStock.Count; i++)
            {
                try
                {
                    DbCommand cmd = db.GetSqlStringCommand(string.Format(@"insert into tMRP_PDRStockReservationLink{0} (iPDRId,fQuantity) values (@iPDRId,@fQuantity)
                        select cast(scope_identity() as bigint)", FConvert.GetSuffix(iCompanyId)));
                    db.AddInParameter(cmd, "@iPDRId", DbType.Int64, lstStock[i].DocumentId);
                    db.AddInParameter(cmd, "@fQuantity", DbType.Decimal, lstStock[i].ReserveQty);
                    lstLinks.Add(new IdNamepair { ID = (int)lstStock[i].DocumentId, LID = Convert.ToInt64(db.ExecuteScalar(cmd, Trans)) });
                }
                catch (Exception ex)
                {
                    iErrorRow = i;
                    strErrorMsg = ex.Message;
                    FConvert.LogFile(strLogFile, ex.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the raw materials to issue to a raised production order (tMRP_IssueToProduction,
        /// as the issue screens read them), in its own transaction.
        /// </summary>
        public bool MRPRaiseIssueToProduction(List<MRPIssueToProduction> lstIssueToProduction, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection con = db.CreateConnection())
            {
                con.Open();
                DbTransaction tran = con.BeginTransaction();
                if (MRPRaiseIssueToProduction(lstIssueToProduction, ref db, ref tran, iCompanyId))
                {
                    tran.Commit();
                    return true;
                }
                tran.Rollback();
                return false;
            }
        }

        /// <summary>
        /// The same in the caller's transaction; dated today. False when a row fails.
        /// </summary>
        private bool MRPRaiseIssueToProduction(List<MRPIssueToProduction> lstIssueToProduction, ref Database db, ref DbTransaction Trans, int iCompanyId)
        {
            try
            {
                foreach (MRPIssueToProduction objIssue in lstIssueToProduction ?? new List<MRPIssueToProduction>())
                {
                    DbCommand cmd = db.GetSqlStringCommand(string.Format(@"insert into tMRP_IssueToProduction{0} (iProdOrderId,iProductId,fQuantity,iUnitId,iDate,fScrapPercentage,
                        fIssuedQuantity,iProcureType,iWarehouseId,iSpecificVendorId,iPDRID,bNotExistsInBOM,bEditedQuantity)
                        values (@iProdOrderId,@iProductId,@fQuantity,@iUnitId,{1},@fScrapPercentage,0,@iProcureType,@iWarehouseId,@iSpecificVendorId,@iPDRID,0,@bEditedQuantity)",
                        FConvert.GetSuffix(iCompanyId), GetDateCal()));
                    db.AddInParameter(cmd, "@iProdOrderId", DbType.Int64, objIssue.iProductionOrderiD);
                    db.AddInParameter(cmd, "@iProductId", DbType.Int32, objIssue.iProductID);
                    db.AddInParameter(cmd, "@fQuantity", DbType.Decimal, Convert.ToDecimal(objIssue.dQuantity));
                    db.AddInParameter(cmd, "@iUnitId", DbType.Int32, objIssue.iUnitID);
                    db.AddInParameter(cmd, "@fScrapPercentage", DbType.Decimal, Convert.ToDecimal(objIssue.dScrapPercentage));
                    db.AddInParameter(cmd, "@iProcureType", DbType.Int32, objIssue.iProcureType);
                    db.AddInParameter(cmd, "@iWarehouseId", DbType.Int32, objIssue.iWarehouseID);
                    db.AddInParameter(cmd, "@iSpecificVendorId", DbType.Int32, objIssue.iSpecificVendorID);
                    db.AddInParameter(cmd, "@iPDRID", DbType.Int32, objIssue.iPDRID);
                    db.AddInParameter(cmd, "@bEditedQuantity", DbType.Boolean, objIssue.bEditedQuantity);
                    db.ExecuteNonQuery(cmd, Trans);
                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A production order raised for a dependent requirement (iPDRId) is put under the order
        /// that requires it (the requirement's iProdOrderId), as the requirement's later
        /// quantity changes look it up (iMainProdId). Nothing to do when there is no such
        /// requirement.
        /// </summary>
        private bool UpdatePDRProdOrderId(long iProdOrderId, long iPDRId, ref Database db, ref DbTransaction Trans, int iCompanyId)
        {
            try
            {
                DbCommand cmd = db.GetSqlStringCommand(string.Format(@"update tMrp_ProdOrder{0} set iMainProdId=PDR.iProdOrderId
                    from tMRP_PlannedDependentRequirement{0} PDR where PDR.iPDRId=@iPDRId and tMrp_ProdOrder{0}.iProdOrderId=@iProdOrderId", FConvert.GetSuffix(iCompanyId)));
                db.AddInParameter(cmd, "@iPDRId", DbType.Int64, iPDRId);
                db.AddInParameter(cmd, "@iProdOrderId", DbType.Int64, iProdOrderId);
                db.ExecuteNonQuery(cmd, Trans);
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Carries out an MRP purchase plan: the production orders to raise, one purchase voucher
        /// per purchase order (its voucher type, vendor, date, product, quantity, rate and due
        /// date; arrTags[i] the tags of order i), then the reservations of the stock that adjusts
        /// orders. Stops with strErrorMessage at the first step that fails.
        /// </summary>
        private bool PurchasePlanning(List<MRPOrdersToRaise> lstOrders, List<MRPPurchaseOrder> lstPurchaseOrder, int iLoginId, int iLogId, ref string strErrorMessage,
            int iFaTag, int iInvTag, int iCompanyId, List<MRPOrdersToRaise> lstAdjustOrders, List<FocusTags>[] arrTags, DocFields[] arrDocFields)
        {
            if (lstOrders != null && lstOrders.Count > 0 && MRPRaisePO(lstOrders, iCompanyId, iLoginId) == null)
            {
                strErrorMessage = "Production orders are not raised";
                return false;
            }
            DependentRawMaterialRequirement objPosting = new DependentRawMaterialRequirement();
            for (int i = 0; lstPurchaseOrder != null && i < lstPurchaseOrder.Count; i++)
            {
                if (PostPurchaseOrder(objPosting, lstPurchaseOrder[i], arrTags != null && i < arrTags.Length ? arrTags[i] : null, iFaTag, iInvTag, iLogId, iLoginId, iCompanyId, arrDocFields) == null)
                {
                    strErrorMessage = "Purchase order is not posted";
                    return false;
                }
            }
            if (lstAdjustOrders != null && lstAdjustOrders.Count > 0 && !SaveStockReservatonFgDirect(lstAdjustOrders, iCompanyId))
            {
                strErrorMessage = "Stock is not reserved";
                return false;
            }
            return true;
        }
    

        /// <summary>
        /// Raise production: the variant and start date chosen for an order, with its back-flush,
        /// trial, out-source and vendor settings; the order takes the tag filter of the variant's
        /// BOM as a raised order does. False when it fails (logged).
        /// </summary>
        public bool UpdateVariantId(int iProdorder, int iVariantID, int iProdStartDate, bool bBackFlush, bool bTrailPO, bool bOutSource, int iVendorID, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                Execute(db, null, string.Format(@"update tMrp_ProdOrder{0} set iVaraintId=@p0,iStartDate=@p1,bBackFlush=@p2,bTrial=@p3,bOutSource=@p4,iVendorId=@p5 where iProdOrderId=@p6
                    update prod set iTagFilterId=H.iTagId,iTagFilterValue=H.iTagValue from tMrp_ProdOrder{0} prod
                    inner join mMRP_BomVariantHeader V on prod.iVaraintId=V.iVariantId inner join mMRP_BomHeader H on H.iBomId=V.iBomId where prod.iProdOrderId=@p6", FConvert.GetSuffix(iCompanyId)),
                    iVariantID, new FDateTime(iProdStartDate, MRPGlobal.m_objCalType).Value, bBackFlush, bTrailPO, bOutSource, iVendorID, (long)iProdorder);
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A planned dependent requirement's quantity changed on the MRP screen: the requirement
        /// and its issue-to-production line take the quantity, the line the procurement type.
        /// </summary>
        public void UpdatePDRQuantity(int ID, decimal dQuantity, int iCompanyId, int iProcureType)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            Execute(db, null, string.Format(@"update tMRP_PlannedDependentRequirement{0} set fQuantity=@p0 where iPDRId=@p1
                update tMRP_IssueToProduction{0} set fQuantity=@p0,iProcureType=@p2 where iPDRID=@p1", FConvert.GetSuffix(iCompanyId)), dQuantity, ID, iProcureType);
        }

        /// <summary>
        /// Marks a production order as planned by MRP (bMRPDone).
        /// </summary>
        public void UpdateMRPDoneStatus(long ProductionOrderID, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            Execute(db, null, string.Format("update tMrp_ProdOrder{0} set bMRPDone=1 where iProdOrderId=@p0", FConvert.GetSuffix(iCompanyId)), ProductionOrderID);
        }

        /// <summary>
        /// Saves the exploded BOM and PRT rows of a production order as its planned dependent
        /// requirements, all or none. False when one fails (logged).
        /// </summary>
        public bool MRPSavePIOForBOMandPRT(List<MRPPRTBOMData> lstBOMData, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string strError = InTransaction(db, tran =>
            {
                foreach (MRPPRTBOMData objRow in lstBOMData ?? new List<MRPPRTBOMData>())
                    InsertPDR(db, tran, objRow, iCompanyId);
            });
            if (strError != string.Empty)
                FConvert.LogFile(strLogFile, strError);
            return strError == string.Empty;
        }

        /// <summary>
        /// Saves one planned dependent requirement (a material added to an order's plan); its new
        /// id, 0 when it fails (logged).
        /// </summary>
        public int MRPSavePDR(MRPPRTBOMData lstBOMData, int iCompanyId)
        {
            try
            {
                return InsertPDR(DatabaseWrapper.GetDatabase(iCompanyId), null, lstBOMData, iCompanyId);
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// One row of tMRP_PlannedDependentRequirement: the material of the (sub) production
        /// order, its quantity, dates, warehouse and whether it comes from the master schedule.
        /// </summary>
        private static int InsertPDR(Database db, DbTransaction tran, MRPPRTBOMData objRow, int iCompanyId)
        {
            return ToInt(Scalar(db, tran, string.Format(@"insert into tMRP_PlannedDependentRequirement{0} (iProdOrderId,iSubProdOrderId,iProductId,fQuantity,iDate,iDueDate,bMPS,iWareHouseId)
                values (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7) select cast(scope_identity() as int)", FConvert.GetSuffix(iCompanyId)),
                objRow.ProductionOrderID, objRow.SubProductionOrderID, objRow.MaterialID, objRow.RequiredQty, objRow.iDate, objRow.iDueDate, objRow.bMPS, objRow.WarehouseID));
        }

        /// <summary>
        /// The materials an order's plan requires (its planned dependent requirements), each with
        /// the product's replenishment (0 purchase, else production) and reorder policy at the
        /// requirement's warehouse, its default vendor, and what stock reservations already cover.
        /// Null when it fails (logged).
        /// </summary>
        public List<MRPProductionDetails> MRPGetProductionDetails(int iProductionOrderID, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                DataTable dt = Table(db, null, string.Format(@"select PDR.iPDRId,PDR.iProdOrderId,PDR.iProductId,PDR.fQuantity,PDR.iDate,PDR.iDueDate,isnull(PDR.iWareHouseId,0) iWareHouseId,
                    P.sName,P.sCode,isnull(P.iBOM,0) iBOM,isnull(P.iDefaultBaseUnit,0) iUnit,isnull(U.sName,'') sUnit,isnull(R.iDefaultReplenishment,0) iReplenishment,
                    isnull(RD.iDefaultVendor,0) iVendor,isnull(RD.iReorderPolicy,0) iReorderPolicy,isnull(RD.fReordercycle,0) fReorderCycle,isnull(RD.fSafetyStock,0) fSafetyStock,
                    isnull(RD.fMaxOrderQuantity,0) fMaxOrderQty,isnull(RD.fMinOrderQuantity,0) fMinOrderQty,isnull(RD.fReorderPoint,0) fReorderPoint,
                    isnull(RD.fMaxInventoryLevel,0) fMaxInventory,isnull(RD.fReorderQuantity,0) fReorderQty,isnull(PO.iMainProdId,0) iMainProdId,isnull(PO.bMRPDone,0) bMRPDone,
                    isnull(MB.iItem,0) iMainProduct,isnull((select sum(L.fQuantity) from tMRP_PDRStockReservationLink{0} L where L.iPDRId=PDR.iPDRId),0) fReserved
                    from tMRP_PlannedDependentRequirement{0} PDR
                    inner join vmCore_Product P on P.iMasterId=PDR.iProductId and P.iTreeId=0
                    left join vmCore_Units U on U.iMasterId=P.iDefaultBaseUnit
                    inner join tMrp_ProdOrder{0} PO on PO.iProdOrderId=PDR.iProdOrderId
                    left join tMrp_ProdOrderBody{0} MB on MB.iProdOrderId=PO.iProdOrderId and MB.bMainProduct=1
                    left join muCore_Product_Replenishment R on R.iMasterId=PDR.iProductId
                    left join muCore_Product_Replenishment_Details RD on RD.iMasterId=PDR.iProductId and RD.irWarehouse=isnull(PDR.iWareHouseId,0)
                    where PDR.iProdOrderId=@p0 order by PDR.iPDRId", FConvert.GetSuffix(iCompanyId)), (long)iProductionOrderID);
                List<MRPProductionDetails> lstDetails = new List<MRPProductionDetails>();
                foreach (DataRow r in dt.Rows)
                {
                    decimal dRequired = ToDec(r["fQuantity"]);
                    decimal dReserved = ToDec(r["fReserved"]);
                    int iReplenishment = ToInt(r["iReplenishment"]) == 0 ? 0 : 1;
                    lstDetails.Add(new MRPProductionDetails
                    {
                        iMaterialID = ToInt(r["iProductId"]),
                        sProductName = Convert.ToString(r["sName"]),
                        sProductCode = Convert.ToString(r["sCode"]),
                        IsBOM = ToInt(r["iBOM"]) > 0,
                        iVariantID = ToInt(r["iBOM"]),
                        sReplenishmentTypeName = iReplenishment == 0 ? "Purchase" : "Production",
                        iProcureType = iReplenishment,
                        sProcureType = iReplenishment == 0 ? "Purchase" : "Production",
                        iVendorID = ToInt(r["iVendor"]),
                        iDate = ToInt(r["iDate"]),
                        iDueDate = ToInt(r["iDueDate"]),
                        dRequiredPieces = dRequired,
                        dTotalOrderQty = dRequired,
                        dAdjustedQty = dReserved,
                        dPendingQty = dRequired > dReserved ? dRequired - dReserved : 0,
                        iReorderPolicy = ToInt(r["iReorderPolicy"]),
                        dReorderCycle = ToDec(r["fReorderCycle"]),
                        dSafetyStock = ToDec(r["fSafetyStock"]),
                        dMaxOrderQty = ToDec(r["fMaxOrderQty"]),
                        dMinOrderQty = ToDec(r["fMinOrderQty"]),
                        dReordePoint = ToDec(r["fReorderPoint"]),
                        dMaxInventory = ToDec(r["fMaxInventory"]),
                        dReorderQty = ToDec(r["fReorderQty"]),
                        iWarehouseID = ToInt(r["iWareHouseId"]),
                        iRecievingWareHouseID = ToInt(r["iWareHouseId"]),
                        iUnitID = ToInt(r["iUnit"]),
                        sUnit = Convert.ToString(r["sUnit"]),
                        iMainProductID = ToInt(r["iMainProduct"]),
                        iProductionOrderID = Convert.ToInt64(r["iProdOrderId"]),
                        iMainProdID = Convert.ToInt64(r["iMainProdId"]),
                        iPDRParentID = ToInt(r["iPDRId"]),
                        MRPDone = (short)ToInt(r["bMRPDone"])
                    });
                }
                return lstDetails;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The longest lead time (days) among an order's raw materials: each material's lead time
        /// from its vendor (the specific vendor when it has one) at its warehouse, else its safety
        /// time, as the pre-schedule plan reads them.
        /// </summary>
        public int MRPGetMaxLeadTimeForRM(List<MRPProductionDetails> lstMRPProductionDetails, int iCompanyId)
        {
            List<ProductLeadTime> lstLeadTimes = (lstMRPProductionDetails ?? new List<MRPProductionDetails>()).Select(d => new ProductLeadTime
            {
                iProductId = d.iMaterialID,
                iWarehouseId = d.iWarehouseID,
                iVendorId = d.IsSpecificVendor && d.iSpecificVendorID > 0 ? d.iSpecificVendorID : d.iVendorID
            }).ToList();
            lstLeadTimes = new PreSchedulePlan().MRPLeadTimeForRM(lstLeadTimes, iCompanyId);
            return lstLeadTimes.Count == 0 ? 0 : lstLeadTimes.Max(l => l.iLeadTime);
        }

        /// <summary>
        /// Writes the raw materials to issue to an order, given in the MRP screen's form, as
        /// MRPRaiseIssueToProduction does.
        /// </summary>
        public bool MRPSaveIssueToProductionNew(List<MRPIssToProd> lstIssues, int iCompanyId)
        {
            return MRPRaiseIssueToProduction((lstIssues ?? new List<MRPIssToProd>()).Select(i => new MRPIssueToProduction
            {
                iProductID = i.iProductId,
                iProductionOrderiD = i.iProductionOrderid,
                iUnitID = i.iUnitId,
                dQuantity = i.dQuantity,
                dScrapPercentage = i.ScrapPercentage,
                iProcureType = i.iProcureType,
                iWarehouseID = i.WarehouseId,
                iSpecificVendorID = i.SpecificVendorId,
                iPDRID = i.PDRID,
                bEditedQuantity = i.bEditedQuantity
            }).ToList(), iCompanyId);
        }

        /// <summary>
        /// Clears an order's planned dependent requirements that no issue-to-production line of
        /// the order refers to any more (left by a re-plan), with their stock-reservation links
        /// and dependent requirements.
        /// </summary>
        public void CorrectPDRTableData(long iProductionOrderId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string strError = InTransaction(db, tran => Execute(db, tran, string.Format(@"select iPDRId into #Orphans from tMRP_PlannedDependentRequirement{0}
                where iProdOrderId=@p0 and iPDRId not in (select isnull(iPDRID,0) from tMRP_IssueToProduction{0} where iProdOrderId=@p0)
                delete from tMRP_PDRStockReservationLink{0} where iPDRId in (select iPDRId from #Orphans)
                delete from tMRP_DependentRequirements{0} where iPDRID in (select iPDRId from #Orphans)
                delete from tMRP_PlannedDependentRequirement{0} where iPDRId in (select iPDRId from #Orphans)
                drop table #Orphans", FConvert.GetSuffix(iCompanyId)), iProductionOrderId));
            if (strError != string.Empty)
                FConvert.LogFile(strLogFile, strError);
        }

        /// <summary>
        /// Removes a material added to an order's plan (a planned dependent requirement) with its
        /// issue-to-production line and stock-reservation links; refused (false) once material
        /// was issued against the line.
        /// </summary>
        public bool DeleteExtraPDR(int iExtraPDRId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string sSuffix = FConvert.GetSuffix(iCompanyId);
            if (ToInt(Scalar(db, null, string.Format(@"select count(*) from tMRP_Issues{0} where iIssToProdId in (select iIssToProdId from tMRP_IssueToProduction{0} where iPDRID=@p0)", sSuffix), iExtraPDRId)) > 0)
                return false;
            string strError = InTransaction(db, tran => Execute(db, tran, string.Format(@"delete from mMRP_StkReserve{0} where iDocumentType=4 and iReserveBy=@p0
                delete from tMRP_PDRStockReservationLink{0} where iPDRId=@p0
                delete from tMRP_IssueToProduction{0} where iPDRID=@p0
                delete from tMRP_PlannedDependentRequirement{0} where iPDRId=@p0", sSuffix), iExtraPDRId));
            if (strError != string.Empty)
                FConvert.LogFile(strLogFile, strError);
            return strError == string.Empty;
        }

        /// <summary>
        /// Links production orders to what supplies them (tMRP_ProductionOrderLinks: link type and
        /// id, quantity, type), all or none. The number of links written, -1 when it fails.
        /// </summary>
        public int MRPInsertInProdOrderLinksTable(List<MRPProductionOrderLinks> lstPOLInks, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            int iCount = 0;
            string strError = InTransaction(db, tran =>
            {
                foreach (MRPProductionOrderLinks objLink in lstPOLInks ?? new List<MRPProductionOrderLinks>())
                    iCount += Execute(db, tran, string.Format("insert into tMRP_ProductionOrderLinks{0} (iProdOrderId,bLinkType,iLinkID,dQuantity,bType) values (@p0,@p1,@p2,@p3,@p4)",
                        FConvert.GetSuffix(iCompanyId)), objLink.ProductionOrderID, objLink.LinkType, objLink.LinkID, Convert.ToDecimal(objLink.Quantity), objLink.Type);
            });
            if (strError == string.Empty)
                return iCount;
            FConvert.LogFile(strLogFile, strError);
            return -1;
        }

        /// <summary>
        /// Writes MRP stock reservations (mMRP_StkReserve), all or none. False when one fails
        /// (logged).
        /// </summary>
        public bool MRPRaiseStockReservation(List<MRPStockReservation> lstStockReservation, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string strError = InTransaction(db, tran => SaveMRPStockReservations(db, tran, lstStockReservation, iCompanyId));
            if (strError != string.Empty)
                FConvert.LogFile(strLogFile, strError);
            return strError == string.Empty;
        }

        /// <summary>
        /// One mMRP_StkReserve row per reservation, the quantity stored negated as the raise of a
        /// production order stores it, reserved today.
        /// </summary>
        private void SaveMRPStockReservations(Database db, DbTransaction tran, List<MRPStockReservation> lstStockReservation, int iCompanyId)
        {
            foreach (MRPStockReservation r in lstStockReservation ?? new List<MRPStockReservation>())
                Execute(db, tran, string.Format(@"insert into mMRP_StkReserve{0}(iReservType,iDocumentType,iReserveBy,iReserveID,iProductID,fQuantity,iDate,iReserveType,bReservationType,iWareHouseID,iLocation,iReserveDate)
                    values (@p0,@p1,@p2,@p3,@p4,-(@p5),@p6,@p0,@p7,@p8,0,{1})", FConvert.GetSuffix(iCompanyId), GetDateCal()),
                    r.iReserveType, r.iDocumentType, r.iReserveBy, r.iReserveID, r.iProductID, Convert.ToDecimal(r.dQuantity), r.iDate, (int)r.iReservationType, r.iWarehouseID);
        }

        /// <summary>
        /// Raises the dependent requirements (tMRP_DependentRequirements, open) of the materials
        /// to procure for orders, with their stock reservations and issue-to-production lines, all
        /// or none. The number of requirements raised, -1 when it fails (logged).
        /// </summary>
        public int MRPRaiseDependentOrders(List<MRPPurchaseOrder> lstPurchaseOrder, List<MRPStockReservation> lstStockReservations, List<MRPIssueToProduction> lstIssueToProduction, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            int iCount = 0;
            string strError = InTransaction(db, tran =>
            {
                iCount = RaiseDependentRequirements(db, tran, lstPurchaseOrder, iCompanyId).Count;
                SaveMRPStockReservations(db, tran, lstStockReservations, iCompanyId);
                if (!MRPRaiseIssueToProduction(lstIssueToProduction, ref db, ref tran, iCompanyId))
                    throw new InvalidOperationException("Issue to production is not saved");
            });
            if (strError == string.Empty)
                return iCount;
            FConvert.LogFile(strLogFile, strError);
            return -1;
        }

        /// <summary>
        /// A dependent requirement per order (product, its parent and main product, the
        /// production order and planned requirement it serves, quantity, dates, warehouse, unit,
        /// vendor); their new ids in the orders' order.
        /// </summary>
        private static List<long> RaiseDependentRequirements(Database db, DbTransaction tran, List<MRPPurchaseOrder> lstPurchaseOrder, int iCompanyId)
        {
            List<long> lstIds = new List<long>();
            foreach (MRPPurchaseOrder o in lstPurchaseOrder ?? new List<MRPPurchaseOrder>())
                lstIds.Add(Convert.ToInt64(Scalar(db, tran, string.Format(@"insert into tMRP_DependentRequirements{0} (iPDRID,iProdOrderId,iProductId,iParentProductId,iMainProductId,fQuantity,iDate,iDueDate,iWareHouseId,iUnitId,iVendorId,bStatus)
                    values (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,0) select cast(scope_identity() as bigint)", FConvert.GetSuffix(iCompanyId)),
                    o.PDRID, o.ProductionOrderID, o.iProductID, o.iParentId, o.iMainProductId, Convert.ToDecimal(o.dQuantity), o.iDate, o.iDueDate, o.iWarehouseID, o.iUnitId, o.iVendorID)));
            return lstIds;
        }

        /// <summary>
        /// Posts a purchase order voucher (its voucher type, vendor, date, product, quantity, rate
        /// and due date) for each material to buy; then, all or none, raises their dependent
        /// requirements unless bIsDRRaised says they are (they are then marked ordered from the
        /// vendor, and bIsDRRaised is set), and writes the stock reservations and
        /// issue-to-production lines. strVoucherNO gets the posted numbers (comma separated), each
        /// order its own. The id of the last posted voucher; -1 when a voucher is not posted or
        /// the rest fails (logged).
        /// </summary>
        public long MRPRaisePurchaseOrder(List<MRPPurchaseOrder> lstPurchaseOrder, List<MRPStockReservation> lstStockReservations, List<MRPIssueToProduction> lstIssueToProduction,
            ref bool bIsDRRaised, ref string strVoucherNO, ref int iLogId, int iUserId, int iCompanyId)
        {
            lstPurchaseOrder = lstPurchaseOrder ?? new List<MRPPurchaseOrder>();
            DependentRawMaterialRequirement objPosting = new DependentRawMaterialRequirement();
            long lTransId = 0;
            List<string> lstVoucherNos = new List<string>();
            foreach (MRPPurchaseOrder objPO in lstPurchaseOrder)
            {
                VoucherPostStatus objStatus = PostPurchaseOrder(objPosting, objPO, null, 0, 0, iLogId, iUserId, iCompanyId, null);
                if (objStatus == null)
                {
                    strVoucherNO = string.Join(",", lstVoucherNos);
                    return -1;
                }
                lstVoucherNos.Add(objStatus.VoucherNo);
                if (objStatus.TransIds != null && objStatus.TransIds.Length > 0)
                    lTransId = objStatus.TransIds[0];
            }
            strVoucherNO = string.Join(",", lstVoucherNos);

            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            bool bRaised = bIsDRRaised;
            string strError = InTransaction(db, tran =>
            {
                if (!bRaised)
                {
                    List<long> lstIds = RaiseDependentRequirements(db, tran, lstPurchaseOrder, iCompanyId);
                    for (int i = 0; i < lstIds.Count; i++)
                        Execute(db, tran, string.Format("update tMRP_DependentRequirements{0} set bStatus=1,iVendorId=@p0 where iDRId=@p1", FConvert.GetSuffix(iCompanyId)),
                            lstPurchaseOrder[i].iVendorID, lstIds[i]);
                }
                SaveMRPStockReservations(db, tran, lstStockReservations, iCompanyId);
                if (!MRPRaiseIssueToProduction(lstIssueToProduction, ref db, ref tran, iCompanyId))
                    throw new InvalidOperationException("Issue to production is not saved");
            });
            if (strError != string.Empty)
            {
                FConvert.LogFile(strLogFile, strError);
                return -1;
            }
            bIsDRRaised = true;
            return lTransId;
        }

        /// <summary>
        /// Posts one MRP purchase order as a purchase voucher of its voucher type (vendor, date,
        /// product, quantity, rate, due date and body fields; lstTags its tags); the order takes
        /// the voucher number. Null when it is not posted.
        /// </summary>
        private static VoucherPostStatus PostPurchaseOrder(DependentRawMaterialRequirement objPosting, MRPPurchaseOrder objPO, List<FocusTags> lstTags,
            int iFaTag, int iInvTag, int iLogId, int iUserId, int iCompanyId, DocFields[] arrDocFields)
        {
            Focus8PostingBody objBody = new Focus8PostingBody
            {
                iBook = objPO.iVendorID,
                iProductId = objPO.iProductID,
                iUnitId = objPO.iUnitId,
                dQuantity = Convert.ToDecimal(objPO.dQuantity),
                dRate = Convert.ToDecimal(objPO.dBuyingRate),
                iDueDate = objPO.iDueDate,
                Tags = lstTags,
                ExtraTags = objPO.arrDocBodyFields
            };
            VoucherPostStatus objStatus = objPosting.PostingToFocus8New(new Focus8PostingBody[] { objBody }, objPO.iDate, objPO.VoucherType, new FocusTagStruct(),
                iFaTag, iInvTag, iLogId, iUserId, iCompanyId, arrDocFields, objPO.arrDocBodyFields);
            if (objStatus != null)
                objPO.sVoucherNo = objStatus.VoucherNo;
            return objStatus;
        }

        /// <summary>
        /// The planned dependent requirements of a production order's hierarchy (every order when
        /// iProductionID is 0), of one material (every one when iProductID is 0), of materials
        /// replenished by purchase (iFilter 0), production (1) or both (2), in the warehouses
        /// (inventory tag iTag) the user may see: each with its order, the order's main product,
        /// the quantity reserved from stock and raised in production orders for it, and what is
        /// still pending. Null when it fails (logged).
        /// </summary>
        public List<DependentProductionRequirement> GetDependentProductionRequirement(int iProductID, long iProductionID, int iTag, int iCompanyId, int iUserId, int iFilter = 2)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                string sSuffix = FConvert.GetSuffix(iCompanyId);
                string strTags = iUserId > 1 ? GetUserRistrictionOnTags(iUserId, iTag, db, iCompanyId) : string.Empty;
                string strTagFilter = strTags != string.Empty ? string.Format(" and isnull(PDR.iWareHouseId,0) in ({0})", ToNumericIdList(strTags)) : string.Empty;
                DataTable dt = Table(db, null, string.Format(@"select PDR.iPDRId,PDR.iProdOrderId,PDR.iProductId,PDR.fQuantity,PDR.iDate,PDR.iDueDate,isnull(PDR.iWareHouseId,0) iWareHouseId,
                    P.sName,P.sCode,isnull(P.iBOM,0) iBOM,isnull(P.iDefaultBaseUnit,0) iUnit,isnull(U.sName,'') sUnit,isnull(R.iDefaultReplenishment,0) iReplenishment,
                    isnull(RD.iDefaultVendor,0) iVendor,isnull(V.sName,'') sVendor,PO.sProdOrderNo,isnull(PO.sRefOrderNo,'') sRefOrderNo,isnull(PO.iMainProdId,0) iMainProdId,
                    isnull(PO.bTrial,0) bTrial,isnull(PO.iRoutingId,0) iRoutingId,isnull(MB.iItem,0) iMainProduct,isnull(MP.sName,'') sFGName,isnull(MP.sCode,'') sFGCode,
                    isnull((select sum(L.fQuantity) from tMRP_PDRStockReservationLink{0} L where L.iPDRId=PDR.iPDRId),0) fReserved,
                    isnull((select sum(B.fQuantity) from tMrp_ProdOrder{0} O inner join tMrp_ProdOrderBody{0} B on B.iProdOrderId=O.iProdOrderId and B.bMainProduct=1
                        where O.iPDRID=PDR.iPDRId and isnull(O.bCancelled,0)=0),0) fRaised
                    from tMRP_PlannedDependentRequirement{0} PDR
                    inner join vmCore_Product P on P.iMasterId=PDR.iProductId and P.iTreeId=0
                    left join vmCore_Units U on U.iMasterId=P.iDefaultBaseUnit
                    inner join tMrp_ProdOrder{0} PO on PO.iProdOrderId=PDR.iProdOrderId
                    left join tMrp_ProdOrderBody{0} MB on MB.iProdOrderId=PO.iProdOrderId and MB.bMainProduct=1
                    left join vmCore_Product MP on MP.iMasterId=MB.iItem and MP.iTreeId=0
                    left join muCore_Product_Replenishment R on R.iMasterId=PDR.iProductId
                    left join muCore_Product_Replenishment_Details RD on RD.iMasterId=PDR.iProductId and RD.irWarehouse=isnull(PDR.iWareHouseId,0)
                    left join vmCore_Account V on V.iMasterId=RD.iDefaultVendor
                    where (@p0=0 or PDR.iProductId=@p0)
                    and (@p1=0 or PDR.iProdOrderId in (select Master_Id from dbo.fMRP_GetCompleteProductionHierarchyIDs{0}(cast(@p1 as varchar(20)))))
                    and (@p2=2 or (case when isnull(R.iDefaultReplenishment,0)=0 then 0 else 1 end)=@p2){1}
                    order by PDR.iDueDate,PDR.iPDRId", sSuffix, strTagFilter), iProductID, iProductionID, iFilter);
                List<DependentProductionRequirement> lstRequirements = new List<DependentProductionRequirement>();
                foreach (DataRow r in dt.Rows)
                {
                    decimal dQuantity = ToDec(r["fQuantity"]);
                    decimal dReserved = ToDec(r["fReserved"]);
                    decimal dRaised = ToDec(r["fRaised"]);
                    int iReplenishment = ToInt(r["iReplenishment"]) == 0 ? 0 : 1;
                    long iProdOrderId = Convert.ToInt64(r["iProdOrderId"]);
                    long iMainProdId = Convert.ToInt64(r["iMainProdId"]);
                    lstRequirements.Add(new DependentProductionRequirement
                    {
                        iDate = ToInt(r["iDate"]),
                        iDueDate = ToInt(r["iDueDate"]),
                        sReplenishmentType = iReplenishment == 0 ? "Purchase" : "Production",
                        sProductionType = iReplenishment == 0 ? "Purchase" : "Production",
                        iProductionTypeID = iReplenishment,
                        sDocumentNo = Convert.ToString(r["sProdOrderNo"]),
                        sVoucherNo = Convert.ToString(r["sRefOrderNo"]),
                        sFGName = Convert.ToString(r["sFGName"]),
                        sFGCode = Convert.ToString(r["sFGCode"]),
                        sProductName = Convert.ToString(r["sName"]),
                        sProductCode = Convert.ToString(r["sCode"]),
                        iProductID = ToInt(r["iProductId"]),
                        iUnitID = ToInt(r["iUnit"]),
                        sUnit = Convert.ToString(r["sUnit"]),
                        ReservedQty = dReserved,
                        RaisedQty = dRaised,
                        AdjQty = dReserved,
                        PendingQty = Math.Max(0, dQuantity - dReserved - dRaised),
                        iDefaultVendorID = ToInt(r["iVendor"]),
                        sDefaultVendorName = Convert.ToString(r["sVendor"]),
                        iVendorID = ToInt(r["iVendor"]),
                        sVendorName = Convert.ToString(r["sVendor"]),
                        lTransactionID = Convert.ToInt64(r["iPDRId"]),
                        iMainProductID = ToInt(r["iMainProduct"]),
                        iProductionOrderID = iProdOrderId,
                        iMainProdID = iMainProdId > 0 ? iMainProdId : iProdOrderId,
                        iVariantID = ToInt(r["iBOM"]),
                        bTrail = ToInt(r["bTrial"]) != 0,
                        iRoutingID = ToInt(r["iRoutingId"]),
                        iReceivingWareHouseID = ToInt(r["iWareHouseId"])
                    });
                }
                return lstRequirements;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
        }
    }
}
