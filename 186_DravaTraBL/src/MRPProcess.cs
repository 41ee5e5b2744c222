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
                MRPPurchaseOrder objPO = lstPurchaseOrder[i];
                Focus8PostingBody objBody = new Focus8PostingBody
                {
                    iBook = objPO.iVendorID,
                    iProductId = objPO.iProductID,
                    iUnitId = objPO.iUnitId,
                    dQuantity = Convert.ToDecimal(objPO.dQuantity),
                    dRate = Convert.ToDecimal(objPO.dBuyingRate),
                    iDueDate = objPO.iDueDate,
                    Tags = arrTags != null && i < arrTags.Length ? arrTags[i] : null,
                    ExtraTags = objPO.arrDocBodyFields
                };
                VoucherPostStatus objStatus = objPosting.PostingToFocus8New(new Focus8PostingBody[] { objBody }, objPO.iDate, objPO.VoucherType, new FocusTagStruct(),
                    iFaTag, iInvTag, iLogId, iLoginId, iCompanyId, arrDocFields, objPO.arrDocBodyFields);
                if (objStatus == null)
                {
                    strErrorMessage = "Purchase order is not posted";
                    return false;
                }
                objPO.sVoucherNo = objStatus.VoucherNo;
            }
            if (lstAdjustOrders != null && lstAdjustOrders.Count > 0 && !SaveStockReservatonFgDirect(lstAdjustOrders, iCompanyId))
            {
                strErrorMessage = "Stock is not reserved";
                return false;
            }
            return true;
        }
    }
}
