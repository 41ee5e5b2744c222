/*
 * Reads and writes MRP pre-schedule plans. Each plan is a row in tMRP_PreSchedulePlan, with
 * process rows in tMRP_PreScheduleProcessHeader keyed by iPreSchedulePlanId, and schedule header
 * and detail rows tied to those through iScheduleId. GetPreSchedulePlan explodes a BOM and adds
 * default routings, average rates and stock to it. SavePreSchedule returns the plan id that
 * SaveProcessInfo takes as iPrePlanId, and CalculatePreScheduleCostForBOM, through
 * GetCapacityCostForPreSchedule, prices material, in-house and job-work cost that
 * UpdateCostPreSchedulePlan stores. Every method opens the database for the given company and
 * appends the suffix FConvert.GetSuffix returns to table names; the only instance state is the log
 * file name.
 */
namespace DravaTra.BL
{
    using Focus.Common.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.MRP.DataStructs;
    using DravaTra.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;

    public class PreSchedulePlan
    {
        /// <summary>
        /// Built once when the instance is created, with day and month padded to two digits
        /// followed by the year, so a long-lived instance keeps logging to the file named for its
        /// creation day.
        /// </summary>
        string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        #region Methos

        /// <summary>
        /// Returns a saved plan: its header plus one detail row per process line. When iPlanId is
        /// zero or negative the plan is found by sDoucmentNo instead. If no plan row matches,
        /// PreSchedulePlanHeaderData is left unset and the detail list comes back empty.
        /// </summary>
        public PreSchedulePlanViewData LoadPrePlanSchdule(int iPlanId, string sDoucmentNo, int iCompanyId)
        {
            PreSchedulePlanViewData objData = new PreSchedulePlanViewData();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // The batch yields two result sets. The first is the plan row. The second is a union:
            // in-house lines joined to their routing nodes and schedule detail rows, giving one
            // row per matching detail with its dates and quantity, and outsourced lines
            // (bOutSource=1) with zero dates and dProcessQuantity as quantity.
            string sQry = string.Format(@"declare @iPlanId int ={1}
                                            if(@iPlanId<=0)
                                            begin
                                            select @iPlanId=id from tMRP_PreSchedulePlan{0} where sDocumentNo=@sDocumentNo
                                            end
                                            select id,sDocumentNo,iOrderId,sOrderNumber,iType,iProduct,dQuantity,iVarientId,iRoutingId,iScheduleId,iStartDate,bCompleted from tMRP_PreSchedulePlan{0}
                                            where id=@iPlanId

                                            select mCore_Product.iMasterId ProductId,mCore_Product.sName ProudctName,mCore_Product.sCode ProudctCode,header.iVarientId iVarientId,
                                            mMRP_BomHeader.sName BOMName,
                                            mMRP_BomHeader.sCode BOMCode,header.iRoutingId,
                                            a.sCode RoutingName,header.iProcessId,
                                            mMrp_Process.sName ProcessName,mMrp_Process.sCode ProcessCode,det.iStartDate,det.iEndDate,isnull(dProdCost,0) dProdCost,iVariantId,header.iScheduleId,isnull(dRMCost,0) dRMCost,bOutSource,det.fQty,isnull(header.dJobRate,0) dJobRate,isnull(header.iVendorId,0) iVendorId
                                            from tMRP_PreScheduleProcessHeader{0} header
                                            inner join 
                                            (select distinct iBodyId,mMRP_RoutingHeader.iRoutingId,iNodeSeq,iProcessId,sCode,h.iScheduleId from mMRP_RoutingHeader 
                                            inner join mMRP_RoutingNodes on mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                                            inner join tMRP_PreScheduleHeder{0} H on H.iRoutingId=mMRP_RoutingHeader.iRoutingId ) a on a.iProcessId=header.iProcessId and a.iScheduleId=header.iScheduleId
                                            inner join tMRP_PreScheduleDetails{0} det on det.iScheduleId=header.iScheduleId and a.iNodeSeq=det.iNodeNo
                                            inner join mMrp_Process on mMrp_Process.iMasterId=header.iProcessId
                                            inner join mCore_Product on mCore_Product.iMasterId = header.iProductId
                                            inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iVariantId=header.iVarientId
                                            inner join mMRP_BomHeader on mMRP_BomHeader.iBomId=mMRP_BomVariantHeader.iBomId
                                            where iPreSchedulePlanId = @iPlanId
                                            union all 
                                            select mCore_Product.iMasterId ProductId,mCore_Product.sName ProudctName,mCore_Product.sCode ProudctCode,header.iVarientId iVarientId,
                                            mMRP_BomHeader.sName BOMName,mMRP_BomHeader.sCode BOMCode,header.iRoutingId,a.sCode RoutingName,header.iProcessId,
                                            mMrp_Process.sName ProcessName,mMrp_Process.sCode ProcessCode,0 iStartDate,0 iEndDate,isnull(dProdCost,0) dProdCost,iVariantId,header.iScheduleId,isnull(dRMCost,0) dRMCost,bOutSource,header.dProcessQuantity fQty,isnull(header.dJobRate,0) dJobRate,isnull(header.iVendorId,0) iVendorId
                                            from tMRP_PreScheduleProcessHeader{0} header
                                            inner join mMRP_RoutingHeader a on a.iRoutingId=header.iRoutingId
                                            inner join mMrp_Process on mMrp_Process.iMasterId=header.iProcessId
                                            inner join mCore_Product on mCore_Product.iMasterId = header.iProductId
                                            inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iVariantId=header.iVarientId
                                            inner join mMRP_BomHeader on mMRP_BomHeader.iBomId=mMRP_BomVariantHeader.iBomId
                                            where iPreSchedulePlanId = @iPlanId and bOutSource=1
                                            ", FConvert.GetSuffix(iCompanyId), iPlanId);

            DbCommand dbCmd = db.GetSqlStringCommand(sQry);
            // The document number goes in as a parameter rather than as text in the query; null
            // becomes an empty string, which then matches only a plan stored with an empty number.
            db.AddInParameter(dbCmd, "@sDocumentNo", DbType.String, sDoucmentNo ?? string.Empty);
            IDataReader oReader = db.ExecuteReader(dbCmd);
            PreSchedulePlanSaveData objHeaderData = new PreSchedulePlanSaveData();
            // Only the first row of the first result set is read; the id filter makes it at most
            // one plan unless several plans share the document number.
            if (oReader.Read())
            {
                objHeaderData.iDoucmentId = Convert.ToInt32(oReader["id"]);
                objHeaderData.sDocumentNo = Convert.ToString(oReader["sDocumentNo"]);
                objHeaderData.iTransactionId = Convert.ToInt32(oReader["iOrderId"]);
                objHeaderData.sOrderNumber = Convert.ToString(oReader["sOrderNumber"]);
                objHeaderData.iType = Convert.ToInt32(oReader["iType"]);
                objHeaderData.iProductId = Convert.ToInt32(oReader["iProduct"]);
                objHeaderData.dQuantity = Convert.ToDecimal(oReader["dQuantity"]);
                objHeaderData.iVarientId = Convert.ToInt32(oReader["iVarientId"]);
                objHeaderData.iRoutingId = Convert.ToInt32(oReader["iRoutingId"]);
                objHeaderData.iScheduleId = Convert.ToInt64(oReader["iScheduleId"]);
                objHeaderData.iProductionStartDate = Convert.ToInt64(oReader["iStartDate"]);
                objData.PreSchedulePlanHeaderData = objHeaderData;
            }

            List<PreSchedulePlanDetails> lstObjDetails = new List<PreSchedulePlanDetails>();
            // Moves the reader to the process rows; the list is assigned only when that second
            // result set is present.
            if (oReader.NextResult())
            {
                while (oReader.Read())
                {
                    PreSchedulePlanDetails objDetails = new PreSchedulePlanDetails();
                    objDetails.iProductId = Convert.ToInt32(oReader["ProductId"]);
                    objDetails.ProductName = Convert.ToString(oReader["ProudctName"]);
                    objDetails.ProductCode = Convert.ToString(oReader["ProudctCode"]);
                    objDetails.iVarientId = Convert.ToInt32(oReader["iVarientId"]);
                    objDetails.BOMName = Convert.ToString(oReader["BOMName"]);
                    objDetails.BOMCode = Convert.ToString(oReader["BOMCode"]);
                    objDetails.iRoutingId = Convert.ToInt32(oReader["iRoutingId"]);
                    objDetails.RoutingName = Convert.ToString(oReader["RoutingName"]);
                    // Both RoutingName and RoutingCode are filled from the same column, the
                    // routing header's sCode aliased RoutingName in the query.
                    objDetails.RoutingCode = Convert.ToString(oReader["RoutingName"]);
                    objDetails.iProcessId = Convert.ToInt32(oReader["iProcessId"]);
                    objDetails.ProcessName = Convert.ToString(oReader["ProcessName"]);
                    objDetails.ProcessCode = Convert.ToString(oReader["ProcessCode"]);
                    // Outsourced rows carry 0 here from the query's literal columns, so callers
                    // cannot tell them apart by date from rows really scheduled at time zero.
                    objDetails.iStartDateTime = Convert.ToInt64(oReader["iStartDate"]);
                    objDetails.iEndDateTime = Convert.ToInt64(oReader["iEndDate"]);
                    objDetails.dTotalCost = Convert.ToDecimal(oReader["dProdCost"]);
                    objDetails.dRMCost = Convert.ToDecimal(oReader["dRMCost"]);
                    objDetails.dQty = Convert.ToDecimal(oReader["fQty"]);
                    objDetails.iScheduleId = Convert.ToInt64(oReader["iScheduleId"]);
                    objDetails.bOutSource = Convert.ToBoolean(oReader["bOutSource"]);
                    objDetails.iVendorId = Convert.ToInt32(oReader["iVendorId"]);
                    objDetails.dJobRate = Convert.ToDecimal(oReader["dJobRate"]);
                    lstObjDetails.Add(objDetails);
                }
                objData.lstPreSchedulePlanDetails = lstObjDetails;
            }


            oReader.Close();


            return objData;
        }

        /// <summary>
        /// Explodes the BOM of the product and variant for dQuantity. Each component with a variant
        /// gets its default routing, and components without one are reported separately. For
        /// purchased components, a missing cost price is replaced by the average rate and current
        /// stock is attached. Any exception is logged and an empty result is returned, because both
        /// lists are assigned only at the end of the try block.
        /// </summary>
        public PreSchedulePlanData GetPreSchedulePlan(int iProductId, int iVariantId, decimal dQuantity, int iCompanyId)
        {
            PreSchedulePlanData objData = new PreSchedulePlanData();
            List<MRPExplodeBOM> lstPrePlanData = new List<MRPExplodeBOM>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // The fourth and sixth arguments (0 and false) are passed as fixed values; the
                // result is the flat list that every later step updates in place.
                lstPrePlanData = new MRPProcess().GetBOMExplodedData(iProductId, iVariantId, dQuantity, 0, iCompanyId, false);
                List<IdNamepair> lstRoutingNotExists = new List<IdNamepair>();
                for (int i = 0; i < lstPrePlanData.Count; i++)
                {
                    // Components without a variant are not looked up, so their iRoutingId stays as
                    // the explosion set it and they are never reported as missing a routing.
                    if (lstPrePlanData[i].iVariantId > 0)
                    {
                        // Takes the highest routing id among routings flagged bSetAsDefault whose
                        // iBomId column equals the variant id. isnull turns "no such routing" into
                        // 0, which the next check treats as missing.
                        string sQuery = string.Format(@"select isnull(max( iRoutingId),0) iRoutingId from mMRP_RoutingHeader
                                                inner join mMRP_BomVariantHeader on mMRP_RoutingHeader.iBomId=mMRP_BomVariantHeader.iVariantId
                                                inner join mMRP_BomHeader on  mMRP_BomVariantHeader.iBomId=mMRP_BomHeader.iBomId and mMRP_RoutingHeader.bSetAsDefault=1
                                                where mMRP_BomVariantHeader.iVariantId={0}", lstPrePlanData[i].iVariantId);
                        lstPrePlanData[i].iRoutingId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, sQuery));
                        if (!(lstPrePlanData[i].iRoutingId > 0))
                        {
                            // ID takes this method's iVariantId argument, Name the component's
                            // product name and ParentID the component's index i in the exploded
                            // list, so a caller can find the row again.
                            lstRoutingNotExists.Add(new IdNamepair { ID = iVariantId, Name = lstPrePlanData[i].sProductName, ParentID = i });
                        }
                    }
                }
                // With an empty explosion, no rate or stock lookups run and the empty list is
                // returned.
                if (lstPrePlanData.Count > 0)
                {
                    decimal dAvgRate = 0;
                    List<int> lstproductids = new List<int>();
                    List<StockStruct> StruStock = new List<StockStruct>();
                    List<int> lstpurchaseproductids = new List<int>();
                    for (int i = 0; i < lstPrePlanData.Count; i++)
                    {
                        // Purchased components priced at zero or below are queued for the
                        // average-rate lookup. A product that appears several times is queued once
                        // per appearance.
                        if (lstPrePlanData[i].dCostPrice <= 0 && lstPrePlanData[i].sReplenishmentType == "Purchase")
                        {
                            lstpurchaseproductids.Add(Convert.ToInt32(lstPrePlanData[i].iProduct));
                        }
                        // Builds one stock request per distinct purchased product, for warehouse 0
                        // and today's date in the calendar type held by MRPGlobal.
                        if (lstPrePlanData[i].sReplenishmentType == "Purchase")
                        {
                            StockStruct objProductwise = new StockStruct();
                            objProductwise.iProductId = Convert.ToInt32(lstPrePlanData[i].iProduct);
                            objProductwise.iWareHouseId = 0;
                            objProductwise.iDate = (int)(new Date().GetToday(MRPGlobal.m_objCalType));
                            // lstproductids doubles as the de-duplication set, so the stock query
                            // sees each product once even if the BOM lists it in several places.
                            if (!lstproductids.Contains(lstPrePlanData[i].iProduct))
                            {
                                StruStock.Add(objProductwise);
                                lstproductids.Add(lstPrePlanData[i].iProduct);
                            }
                        }
                    }
                    MRPGlobal objGlobal = new MRPGlobal();
                    List<StockReserve> lstStocks = new List<StockReserve>();
                    MRPProcess objMrpProcess = new MRPProcess();
                    // The stock rows come back for all requested products together; they are
                    // summed per product in the loop below.
                    lstStocks = objMrpProcess.GetStocksToReserve(StruStock, iCompanyId);
                    decimal dTotQty = 0;
                    // For each queued product the average rate is fetched and written into every
                    // row of that product, including rows that already had a positive cost, so all
                    // occurrences end up with one rate.
                    for (int i = 0; i < lstpurchaseproductids.Count; i++)
                    {
                        dAvgRate = 0;
                        dAvgRate = Convert.ToDecimal(objGlobal.GetAveragerate(lstpurchaseproductids[i], 0, 0, db, iCompanyId));                      
                        for (int j = 0; j < lstPrePlanData.Count; j++)
                        {
                            if (lstPrePlanData[j].iProduct == lstpurchaseproductids[i])
                            {
                                lstPrePlanData[j].dCostPrice = dAvgRate;
                            }
                        }
                    }
                    // For each purchased product the stock is the sum of all its returned reserve
                    // rows; for example, rows of 10 and 5 for one product give 15 on every
                    // exploded row of that product.
                    for (int i = 0; i < lstproductids.Count; i++)
                    {
                        dTotQty = 0;
                        for (int j = 0; j < lstPrePlanData.Count; j++)
                        {
                            if (lstPrePlanData[j].iProduct == lstproductids[i])
                            {
                                dTotQty = lstStocks.Where(p => p.iProductId == lstPrePlanData[j].iProduct).Sum(p => p.dQuantity);
                                lstPrePlanData[j].dStockAvailability = dTotQty;
                            }
                        }
                    }
                }
                objData.lstMRPExplodeBOM = lstPrePlanData;
                objData.lstRoutingsNotExists = lstRoutingNotExists;
            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller receives objData with neither list
                // assigned.
                FConvert.LogFile(strLogFile, ex.Message);
            }

            return objData;

        }

        /// <summary>
        /// Inserts one process line for a plan and returns its new identity, or -1 when the
        /// identity read back is zero or negative. bOutSource is written as 1 or 0 and all values
        /// are formatted straight into the statement text.
        /// </summary>
        public int SaveProcessInfo(int iPrePlanId, int iVarientId, int iRoutingId, int iProcessId, int iProductId, long iScheduleId, bool bOutSource, decimal dCost, decimal dRMCost, decimal djobRate, decimal dProcessQuantity, int iVendorId, int iCompanyId)
        {

            Database Db = null;
            DbCommand dbCmd = null;

            Db = DatabaseWrapper.GetDatabase(iCompanyId);

            // SELECT @@Identity returns the last identity value created on the connection in any
            // scope, so it comes from this insert only if no trigger inserts into another identity
            // table.
            String query = string.Format(@"insert into tMRP_PreScheduleProcessHeader{0}(iPreSchedulePlanId,iVarientId,iRoutingId,iProductId,dProdCost,dRMCost,dJobRate,iScheduleId, bOutSource,iProcessId,iVendorId,dProcessQuantity) values({1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12})
                            Select @@Identity", FConvert.GetSuffix(iCompanyId), iPrePlanId, iVarientId, iRoutingId, iProductId, dCost, dRMCost, djobRate, iScheduleId, bOutSource ? 1 : 0, iProcessId, iVendorId, dProcessQuantity);
            dbCmd = Db.GetSqlStringCommand(query);
            int iResult = Convert.ToInt32(Db.ExecuteScalar(dbCmd));
            if (iResult > 0)
                return iResult;
            else
                return -1;
        }

        /// <summary>
        /// Inserts the plan header with bCompleted fixed at 0 and returns the identity read back by
        /// the same batch. The two strings are sent as parameters, with null as an empty string;
        /// the numeric fields are written into the statement text.
        /// </summary>
        public int SavePreSchedule(PreSchedulePlanSaveData objPreSchedulePlanSaveData, int iCompanyId)
        {

            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);

            string query = string.Format(@"insert into tMRP_PreSchedulePlan{0} (sDocumentNo,iOrderId,sOrderNumber,iType,iProduct,dQuantity,
            iVarientId,iRoutingId,iScheduleId,iStartDate,bCompleted) values(@sDocumentNo,{1},@sOrderNumber,{2},{3},{4},{5},{6},{7},{8},{9})
            select @@identity", FConvert.GetSuffix(iCompanyId),
                    objPreSchedulePlanSaveData.iTransactionId, objPreSchedulePlanSaveData.iType, objPreSchedulePlanSaveData.iProductId,
                    objPreSchedulePlanSaveData.dQuantity, objPreSchedulePlanSaveData.iVarientId, objPreSchedulePlanSaveData.iRoutingId, objPreSchedulePlanSaveData.iScheduleId, objPreSchedulePlanSaveData.iProductionStartDate, 0);
            DbCommand dbCmd = Db.GetSqlStringCommand(query);
            Db.AddInParameter(dbCmd, "@sDocumentNo", DbType.String, objPreSchedulePlanSaveData.sDocumentNo ?? string.Empty);
            Db.AddInParameter(dbCmd, "@sOrderNumber", DbType.String, objPreSchedulePlanSaveData.sOrderNumber ?? string.Empty);
            int iResult = Convert.ToInt32(Db.ExecuteScalar(dbCmd));
            return iResult;
        }

        /// <summary>
        /// Writes process and raw-material cost to every process line carrying iScheduleId, so the
        /// schedule id alone picks the rows. Returns the number of rows updated, 0 when none match.
        /// </summary>
        public int UpdateCostPreSchedulePlan(int iPlanId, long iScheduleId, decimal dProcessCost, decimal dRMCost, int iCompanyId)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);

            string query = string.Format(@"Update tMRP_PreScheduleProcessHeader{0} set dProdCost={1},dRMCost={2} where iScheduleId={3}", FConvert.GetSuffix(iCompanyId), dProcessCost, dRMCost, iScheduleId);
            int iResult = Db.ExecuteNonQuery(CommandType.Text, query);
            return iResult;
        }

        /// <summary>
        /// Marks the plan completed; returns 1 when the id exists and 0 otherwise.
        /// </summary>
        public int UpdatePreSchedulePlan(int iPlanId, int iCompanyId)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);
            string query = string.Format(@"Update tMRP_PreSchedulePlan{0} set bCompleted=1 where id={1}", FConvert.GetSuffix(iCompanyId), iPlanId);
            int iResult = Db.ExecuteNonQuery(CommandType.Text, query);
            return iResult;
        }

        /// <summary>
        /// For each routing id in lstRoutings, sets ParentID to 1 when any node of the routing uses
        /// a process flagged bOutSourceProcess, else 0, overwriting whatever ParentID held. The
        /// same list instance is changed in place and returned.
        /// </summary>
        public List<IdNamepair> CheckOutSourceProcess(List<IdNamepair> lstRoutings, int iCompanyId)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);
            bool bExists = false;
            for (int i = 0; i < lstRoutings.Count; i++)
            {
                bExists = false;
                // Sorting bOutSourceProcess descending and taking the top row yields 1 if at least
                // one node is outsourced; a routing with no nodes returns no row.
                string query = string.Format(@"select top 1( isnull(bOutSourceProcess,0)) bOutSource from mMRP_RoutingHeader
                inner join mMRP_RoutingNodes on  mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                inner join vmMrp_Process on vmMrp_Process.iMasterId=mMRP_RoutingNodes.iProcessId
                where iRoutingId={0}
                order by bOutSourceProcess desc", lstRoutings[i].ID);
                // With no row ExecuteScalar gives null, and Convert.ToBoolean(object) turns null
                // into false, so such routings get ParentID 0.
                bExists = Convert.ToBoolean(Db.ExecuteScalar(CommandType.Text, query));
                lstRoutings[i].ParentID = bExists ? 1 : 0;
            }
            return lstRoutings;
        }

        /// <summary>
        /// Removes one process line. When bJobWork is false, iScheduleId is a schedule id, and its
        /// detail rows, schedule header and process lines go in that order, children first. When
        /// bJobWork is true, the value is used as the id of a process line row.
        /// </summary>
        public int DeleteProcessSchedule(long iScheduleId, bool bJobWork, int iCompanyId)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);
            string query = string.Empty;
            if (!bJobWork)
            {
                query = string.Format(@"delete from tMRP_PreScheduleDetails{0} where iScheduleId={1}
                                            delete from  tMRP_PreScheduleHeder{0} where iScheduleId={1}
                                            delete from tMRP_PreScheduleProcessHeader{0} where iScheduleId={1}", FConvert.GetSuffix(iCompanyId), iScheduleId);
            }
            else
            {
                // Job-work lines have no schedule rows in this path, so only the process line
                // itself is deleted, matched on its own id.
                query = string.Format(@"delete from tMRP_PreScheduleProcessHeader{0} where id={1}   ", FConvert.GetSuffix(iCompanyId), iScheduleId);
            }
            int iResult = Db.ExecuteNonQuery(CommandType.Text, query);
            return iResult;
        }

        /// <summary>
        /// Deletes each listed plan with all of its schedule details, schedule headers and process
        /// lines, children before the plan row. arrPlanNumber is read at the same index as
        /// arrPlanId, so it must be at least as long.
        /// </summary>
        public int DeletePreSchedule(int[] arrPlanId, string[] arrPlanNumber, int iCompanyId)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);
            int iResult = 0;
            for (int i = 0; i < arrPlanId.Length; i++)
            {
                // An id of zero or less makes the batch look the plan up by its number, the same
                // rule LoadPrePlanSchdule uses.
                string query = string.Format(@"declare @iPlanId int ={1}
                                                declare @sPlanNumber nvarchar(max)=@sPlanNumberValue
                                                if(@iPlanId<=0)
                                                begin
                                                select @iPlanId=id from tMRP_PreSchedulePlan{0} where sDocumentNo=@sPlanNumber
                                                end
                                                delete from tMRP_PreScheduleDetails{0} where iScheduleId  in (select iScheduleId from tMRP_PreScheduleProcessHeader{0} where iPreSchedulePlanId=@iPlanId)
                                                delete from  tMRP_PreScheduleHeder{0} where iScheduleId in (select iScheduleId from tMRP_PreScheduleProcessHeader{0} where iPreSchedulePlanId=@iPlanId)
                                                delete from tMRP_PreScheduleProcessHeader{0} where iPreSchedulePlanId=@iPlanId
                                                delete from tMRP_PreSchedulePlan{0} where id=@iPlanId", FConvert.GetSuffix(iCompanyId), arrPlanId[i]);
                DbCommand dbCmd = Db.GetSqlStringCommand(query);
                Db.AddInParameter(dbCmd, "@sPlanNumberValue", DbType.String, arrPlanNumber[i] ?? string.Empty);
                // Each iteration overwrites iResult, so the return value reflects only the last
                // plan handled, and 0 when arrPlanId is empty.
                iResult = Db.ExecuteNonQuery(dbCmd);
            }
            return iResult;
        }

        /// <summary>
        /// Returns three totals: [0] material cost of input BOM lines, [1] capacity cost of
        /// in-house processes summed over all workcenters, and [2] job-work cost of outsourced
        /// processes. Each input line's dTotalRate is written back into arrPreSchedulePlanBOMData
        /// as a side effect.
        /// </summary>
        public decimal[] CalculatePreScheduleCostForBOM(int iPlanId, ProcessInfo[] arrProcessInfo, PreSchedulePlanBOMData[] arrPreSchedulePlanBOMData, int iVarientId, int iRoutingId, int iCompanyId)
        {
            decimal[] arrCost = new decimal[3];
            decimal dMaterialCost = 0;
            decimal dJobworkCost = 0;
            // Only lines flagged bInput count as material. For example, rate 12.5 and quantity 4
            // give a dTotalRate of 50 added to the material total.
            for (int i = 0; i < arrPreSchedulePlanBOMData.Length; i++)
            {
                if (arrPreSchedulePlanBOMData[i].bInput)
                {
                    arrPreSchedulePlanBOMData[i].dTotalRate = arrPreSchedulePlanBOMData[i].dRate * arrPreSchedulePlanBOMData[i].dQuantity;
                    dMaterialCost += arrPreSchedulePlanBOMData[i].dTotalRate;
                }
            }
            arrCost[0] = dMaterialCost;
            List<CostingData[]> lstCost = new List<CostingData[]>();
            for (int i = 0; i < arrProcessInfo.Length; i++)
            {
                // In-house processes are costed per workcenter. arrDuration, arrQuantity,
                // arrCavity and arrCycleTime are read at the workcenter's index, so each must be
                // at least as long as arrWorkcenters.
                if (!arrProcessInfo[i].bOutSource)
                {
                    for (int j = 0; j < arrProcessInfo[i].arrWorkcenters.Length; j++)
                    {
                        // The workcenter quantity is passed both as dQty and as the planned
                        // quantity, with bStatus false.
                        CostingData[] crData = GetCapacityCostForPreSchedule(iPlanId, iRoutingId, arrProcessInfo[i].iProcessId, arrProcessInfo[i].arrWorkcenters[j], arrProcessInfo[i].iNode, arrProcessInfo[i].arrDuration[j], arrProcessInfo[i].arrQuantity[j], iCompanyId, Convert.ToDouble(arrProcessInfo[i].arrQuantity[j]), false, arrProcessInfo[i].arrCavity[j], arrProcessInfo[i].arrCycleTime[j]);
                        lstCost.Add(crData);
                    }
                }
                else
                {
                    // Outsourced processes are priced as total quantity times job rate; quantities
                    // 40 and 60 at a rate of 2.5 give 250.
                    decimal dQty = 0;
                    for (int j = 0; j < arrProcessInfo[i].arrQuantity.Length; j++)
                    {
                        dQty += arrProcessInfo[i].arrQuantity[j];
                    }
                    dJobworkCost += dQty * arrProcessInfo[i].dJobRate;
                }
            }
            // Capacity costs come back as doubles and are summed before one conversion to decimal.
            // A workcenter whose lookup failed contributes an empty array and therefore nothing.
            double dProcesscost = 0;
            for (int i = 0; i < lstCost.Count; i++)
            {
                CostingData[] arrCostingData = lstCost[i];
                for (int j = 0; j < arrCostingData.Length; j++)
                {
                    dProcesscost += arrCostingData[j].dValue;
                }
            }
            arrCost[1] = Convert.ToDecimal(dProcesscost);
            arrCost[2] = dJobworkCost;
            return arrCost;
        }

        /// <summary>
        /// Computes capacity cost rows for one routing node, process and workcenter of a saved
        /// plan. The costing formula of each matching capacity is evaluated with the node's
        /// standard values and the given quantity and duration. Any exception yields an empty array
        /// rather than a throw.
        /// </summary>
        public CostingData[] GetCapacityCostForPreSchedule(int iPlanId, int iRoutingId, int iProcessId, int iWorkCenterId, int iNode, double dDuration, decimal dQty, int iCompanyId, double dPlannedQuantity = 0, bool bStatus = false, int iCavity = 0, decimal dCycleTime = 0)
        {
            bool bInputAsFGQty = false;
            ArrayList arlCostStages = new ArrayList();
            CostingData objCostingData = null;
            CFormula objFormula = null;
            double dValue0, dValue1, dValue2, dValue3, dValue4, dValue5, dValue6, dBase, dQuantity;
            string sFormula = "";
            string[] sResults = null;
            Database Db = null;
            DbCommand dbCmd = null;

            Db = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader dr = null;
            try
            {

                string sQuery = string.Empty;

                // Rows come from the plan's process lines joined to routing node details and to
                // the schedule detail rows allocated to that workcenter and node. The workcenter
                // id is placed inside IN (...) as a single value, and iNode is matched against the
                // node's iBodyId. A missing formula reads as '0', not as an empty string.
                sQuery = string.Format(@"select Distinct  d.iWorkCenterId,isnull(c.iCostCenter,0) CostCenter, isnull(c.iCapcity,0) Capacity, 
                    isnull(c.sCostingFormula, '0') Formula, isnull(d.fBaseQty, 0) BaseQty,isnull(d.fStdVal0, 0) Val0,
                    isnull(d.fStdVal1,0) Val1, isnull(d.fStdVal2,0) Val2, isnull(d.fStdVal3,0) Val3, isnull(d.fStdVal4,0) Val4, 
                    isnull(d.fStdVal5,0) Val5,isnull(d.fStdVal6,0) Val6,isnull(iCostingAccount,0)[iCostingAccount],alloc.fQty, CAP.iCapacityCategory
                     from mMRP_RoutingNodes a 
                     inner join tMRP_PreScheduleProcessHeader{0} b on b.iRoutingId=a.iHeaderId
                    join mMRP_RoutingNodesDetails d  with(readuncommitted) on a.iBodyId = d.iBodyId 
                    join tMRP_PreScheduleDetails{0} alloc on alloc.iScheduleId=b.iScheduleID and alloc.iWorkCenter= d.iWorkCenterId and alloc.iNodeNo=a.iNodeSeq
                    join muMrp_WorkCenter_Capacity_Details c on d.iWorkCenterId = c.iMasterId
                    INNER JOIN  muMrp_Capacity CAP ON CAP.iMasterId=c.iCapcity 
                    where b.iPreSchedulePlanId = {1}
                    and a.iBodyId = {4} and a.iProcessId = {3} and d.iWorkcenterId in ({2}) ", FConvert.GetSuffix(iCompanyId), iPlanId, iWorkCenterId, iProcessId, iNode);
                dbCmd = Db.GetSqlStringCommand(sQuery);
                // A timeout of 0 makes the command wait without limit.
                dbCmd.CommandTimeout = 0;
                dr = Db.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    objCostingData = new CostingData();
                    objCostingData.iCostCenter = Convert.ToInt32(dr["CostCenter"]);
                    objCostingData.iWorkCenter = Convert.ToInt32(dr["iWorkCenterId"]);
                    objCostingData.iCapacity = Convert.ToInt32(dr["Capacity"]);
                    objCostingData.iCostAccount = Convert.ToInt32(dr["iCostingAccount"]);
                    objCostingData.iCapacityCatogeory = Convert.ToInt32(dr["iCapacityCategory"]);
                    double dQty1 = Convert.ToDouble(dr["fQty"]);
                    objCostingData.fQty = dQty1;
                    sFormula = Convert.ToString(dr["Formula"]);
                    // Only a formula stored as an empty string takes this branch, giving a cost
                    // row of 0.
                    if (sFormula == string.Empty)
                    {
                        objCostingData.bStaticValue = false;
                        objCostingData.dValue = 0;
                        arlCostStages.Add(objCostingData);
                    }
                    else
                    {
                        // The seven standard values and the base quantity become formula variables
                        // sta through stg and bqty, in that order.
                        dBase = Convert.ToDouble(dr["BaseQty"]);
                        dValue0 = Convert.ToDouble(dr["Val0"]);
                        dValue1 = Convert.ToDouble(dr["Val1"]);
                        dValue2 = Convert.ToDouble(dr["Val2"]);
                        dValue3 = Convert.ToDouble(dr["Val3"]);
                        dValue4 = Convert.ToDouble(dr["Val4"]);
                        dValue5 = Convert.ToDouble(dr["Val5"]);
                        dValue6 = Convert.ToDouble(dr["Val6"]);

                        objFormula = new CFormula();
                        objFormula.AddVar("sta", dValue0);
                        objFormula.AddVar("stb", dValue1);
                        objFormula.AddVar("stc", dValue2);
                        objFormula.AddVar("std", dValue3);
                        objFormula.AddVar("ste", dValue4);
                        objFormula.AddVar("stf", dValue5);
                        objFormula.AddVar("stg", dValue6);
                        objFormula.AddVar("bqty", dBase);
                        // bInputAsFGQty is false in this method, so qty, and fQty on the next
                        // line, are always dQty and the allocated quantity read above is not used
                        // for them.
                        objFormula.AddVar("qty", !bInputAsFGQty ? Convert.ToDouble(dQty) : dQty1 < Convert.ToDouble(dQty) ? dQty1 : Convert.ToDouble(dQty));
                        objCostingData.fQty = !bInputAsFGQty ? Convert.ToDouble(dQty) : dQty1 < Convert.ToDouble(dQty) ? dQty1 : Convert.ToDouble(dQty);
                        objFormula.AddVar("span", dDuration);
                        // moldcap is defined only when iCavity is positive; cycle time 30 and
                        // cavity 4 give 60 / 30 × 4 × 60 = 480. A zero cycle time with a positive
                        // cavity divides by zero as a double.
                        if (iCavity > 0) objFormula.AddVar("moldcap", Convert.ToDouble(60 / Convert.ToDouble(dCycleTime) * Convert.ToDouble(iCavity) * 60));
                        // The second element of the formula result is parsed as the cost value;
                        // bStaticValue reports what the formula evaluator decided about the
                        // expression.
                        sResults = objFormula.Result(sFormula);

                        objCostingData.bStaticValue = objFormula.bStaticValue;
                        objCostingData.dValue = Convert.ToDouble(sResults[1]);

                        if (objFormula.bStaticValue == true && objCostingData.dValue > 0)
                        {
                            objCostingData.dValue = bStatus || objCostingData.bStaticValue ? objCostingData.dValue : (objCostingData.dValue / dPlannedQuantity) * Convert.ToDouble(dQty);
                        }

                        arlCostStages.Add(objCostingData);
                    }
                }
                if (dr != null) dr.Close();
                // The reader is closed here on the normal path before the array is built.
                return (CostingData[])arlCostStages.ToArray(typeof(CostingData));
            }
            catch (Exception ex)
            {
                // Any error, including a failed query or formula, discards partial rows and
                // returns an empty array, so the caller sees zero cost rather than an error.
                arlCostStages.Clear();
                return (CostingData[])arlCostStages.ToArray(typeof(CostingData));
            }
        }

        /// <summary>
        /// Fills iLeadTime for each entry. The first source is the largest lead time recorded for
        /// that supplier, warehouse and product; when that is 0, the safety time from
        /// dbo.fMRP_prdet is used. The same list is returned. On an exception the message is logged
        /// and entries already processed keep their values.
        /// </summary>
        public List<ProductLeadTime> MRPLeadTimeForRM(List<ProductLeadTime> lstProductLeadTime, int iCompanyId)
        {
            Database Db;
            DbCommand dbCmd = null;
            try
            {
                Db = DatabaseWrapper.GetDatabase(iCompanyId);
                string sQuery = string.Empty;

                if (lstProductLeadTime.Count > 0)
                {
                    int iLeadtime = 0;
                    for (int i = 0; i < lstProductLeadTime.Count; i++)
                    {
                        // A null warehouse on the stored row counts as warehouse 0;
                        // isnull(max(...),0) makes "no matching row" read as 0.
                        sQuery = string.Format(@"Select isnull(max(iLeadTime),0) LeadTime From muCore_Product_OtherDetails_Details 
                        where iSupplier ={0} And isnull(ioWarehouse,0) = {1} And iMasterId = {2}", Convert.ToInt32(lstProductLeadTime[i].iVendorId), Convert.ToInt32(lstProductLeadTime[i].iWarehouseId), Convert.ToInt32(lstProductLeadTime[i].iProductId));
                        dbCmd = Db.GetSqlStringCommand(sQuery);
                        iLeadtime = Convert.ToInt32(Db.ExecuteScalar(dbCmd));
                        if (iLeadtime == 0)
                        {
                            // Note the argument order: the product id ({1}) goes first and the
                            // warehouse id ({0}) second in the function call.
                            sQuery = string.Format(@"Select isnull(sSafetyTime,0) From dbo.fMRP_prdet({1},{0})", Convert.ToInt32(lstProductLeadTime[i].iWarehouseId), Convert.ToInt32(lstProductLeadTime[i].iProductId));
                            dbCmd = Db.GetSqlStringCommand(sQuery);
                            iLeadtime = Convert.ToInt32(Db.ExecuteScalar(dbCmd));
                        }
                        lstProductLeadTime[i].iLeadTime = iLeadtime;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
            }
            finally
            {
                // The finally block closes the command's connection if it is still open.
                if (dbCmd != null)
                {
                    if (dbCmd.Connection.State == ConnectionState.Open)
                        dbCmd.Connection.Close();
                }
            }
            return lstProductLeadTime;
        }

        /// <summary>
        /// Returns printable data for one plan, found by id only, with no document-number fallback.
        /// It holds a header with order type and status as text, plus one row per process line
        /// ordered by schedule id. The header stays unset when no plan row matches.
        /// </summary>
        public PreSchedulePrint GetPrintData(int iPrePlanId, int iCompanyId)
        {
            PreSchedulePrint objData = new PreSchedulePrint();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // iType 0 prints as a sales order and any other value as plan independent. The left
            // join over schedule details gives each line its earliest start and latest end, and 0
            // for lines with no schedule rows, such as outsourced ones.
            string sQry = string.Format(@"declare @iPlanId int ={1}
                    select id,sDocumentNo,sOrderNumber,Case When  PlanHeader.iType=0 then 'Sales Order' else 'Plan Independent Order' end OrderType,
                    dQuantity,iStartDate,case when bCompleted=1 then 'Completed' else 'Not Completed' end PlanStatus ,
                    mMRP_BomHeader.sCode BOMCode,mMRP_BomHeader.sName BOMName,mMRP_RoutingHeader.sCode sRoutingCode,
                    vMRP_Products.Name ProductName,vMRP_Products.Code ProductCode
                    from tMRP_PreSchedulePlan{0} PlanHeader
                    inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iVariantId=PlanHeader.iVarientId
                    inner join mMRP_BomHeader on mMRP_BomHeader.iBomId=mMRP_BomVariantHeader.iBomId
                    inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=PlanHeader.iRoutingId
                    inner join vMRP_Products on vMRP_Products.MasterId=PlanHeader.iProduct
                    where PlanHeader.id=@iPlanId

                    select vMRP_Products.Name sProductName ,vMRP_Products.Code ProductCode  , 
                    mMRP_RoutingHeader.sCode RoutingCode,mMRP_BomHeader.sCode BOMCode,mMRP_BomHeader.sName BOMName, 
                    case when  Processheader.bOutSource=1 then 'Out Source' else 'In House' end OutSource , 
                    Processheader.dJobRate,Processheader.dProcessQuantity,Processheader.dProdCost,Processheader.dRMCost,
                   isnull( ScheduleDetails.Startdate,0) Startdate,isnull(ScheduleDetails.EndDate,0) EndDate,case when  PlanHeaer.bCompleted=0 then 'Plan Not Completed' else 'Plan Completed' end PlanStatus 
                    
                    from tMRP_PreScheduleProcessHeader{0} Processheader
                    inner join tMRP_PreSchedulePlan{0} PlanHeaer on PlanHeaer.id=Processheader.iPreSchedulePlanId
                    inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iVariantId=Processheader.iVarientId
                    inner join mMRP_BomHeader on mMRP_BomHeader.iBomId=mMRP_BomVariantHeader.iBomId
                    inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=Processheader.iRoutingId
                    inner join vMRP_Products on vMRP_Products.MasterId=Processheader.iProductId
                    left join (Select iScheduleId,MIN(istartDate) Startdate,Max(iEndDate) EndDate from  tMRP_PreScheduleDetails{0} group by iScheduleId)
                    ScheduleDetails on ScheduleDetails.iScheduleId=Processheader.iScheduleId
                    where Processheader.iPreSchedulePlanId=@iPlanId
                    order by Processheader.iScheduleId", FConvert.GetSuffix(iCompanyId), iPrePlanId);

            IDataReader reader = db.ExecuteReader(CommandType.Text, sQry);
            List<PreSchedulePlanPrintDetails> lstDetails = new List<PreSchedulePlanPrintDetails>();
            if (reader.Read())
            {
                PreSchedulePlanPrintHeader objHeader = new PreSchedulePlanPrintHeader();
                objHeader.sDocumentNo = Convert.ToString(reader["sDocumentNo"]);
                objHeader.sOrderNumber = Convert.ToString(reader["sOrderNumber"]);
                objHeader.sType = Convert.ToString(reader["OrderType"]);
                objHeader.dQuantity = Convert.ToDecimal(reader["dQuantity"]);
                objHeader.sBOMCode = Convert.ToString(reader["BOMCode"]);
                objHeader.sBOMName = Convert.ToString(reader["BOMName"]);
                objHeader.sRoutingCode = Convert.ToString(reader["sRoutingCode"]);
                objHeader.sProductName = Convert.ToString(reader["ProductName"]);
                objHeader.sProductCode = Convert.ToString(reader["ProductCode"]);
                objHeader.iProductionStartDate = Convert.ToInt64(reader["iStartDate"]);
                objHeader.sPlanStatus = Convert.ToString(reader["PlanStatus"]);
                objData.Header = objHeader;
            }
            // The detail list is assigned only when the second result set is present; an unknown
            // plan id gives an empty list.
            if (reader.NextResult())
            {
                while (reader.Read())
                {
                    PreSchedulePlanPrintDetails objDetails = new PreSchedulePlanPrintDetails();
                    objDetails.ProductName = Convert.ToString(reader["sProductName"]);
                    objDetails.ProductCode = Convert.ToString(reader["ProductCode"]);
                    objDetails.RoutingCode = Convert.ToString(reader["RoutingCode"]);
                    objDetails.BOMName = Convert.ToString(reader["BOMName"]);
                    objDetails.BOMCode = Convert.ToString(reader["BOMCode"]);
                    objDetails.bOutSource = Convert.ToString(reader["OutSource"]);
                    objDetails.dJobRate = Convert.ToDecimal(reader["dJobRate"]);
                    objDetails.dQty = Convert.ToDecimal(reader["dProcessQuantity"]);
                    objDetails.dProductionCost = Convert.ToDecimal(reader["dProdCost"]);
                    objDetails.dRMCost = Convert.ToDecimal(reader["dRMCost"]);
                    objDetails.iStartDateTime = Convert.ToInt64(reader["Startdate"]);
                    objDetails.iEndDateTime = Convert.ToInt64(reader["EndDate"]);
                    lstDetails.Add(objDetails);
                }
                objData.lstBody = lstDetails;
            }
            reader.Close();
            return objData;
        }

        /// <summary>
        /// Derives the next plan number from the plan row with the highest id, passing its document
        /// number to FConvert.GetNextNo.
        /// </summary>
        public string GetNextDcoumentNoForPreSchedulePlan(int iCompanyId)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCmd = null;
            string sQuery = string.Empty;
            string sDocumentNo = string.Empty;
            try
            {
                // Read uncommitted, so a plan being inserted by another transaction counts as the
                // latest, and two callers can be handed the same number; CheckPlanNumber is the
                // check made when saving.
                sQuery = string.Format(@"SELECT TOP 1 sDocumentNo FROM tMRP_PreSchedulePlan{0} with(readuncommitted) ORDER BY id DESC", FConvert.GetSuffix(iCompanyId));
                dbCmd = Db.GetSqlStringCommand(sQuery);
                sDocumentNo = Convert.ToString(Db.ExecuteScalar(dbCmd));
                sDocumentNo = FConvert.GetNextNo(sDocumentNo);

            }
            catch (Exception ex)
            {
                // The exception message is stored in a local that is never returned, so a failure
                // gives back whatever sDocumentNo held, an empty string if the query itself
                // failed.
                sQuery = ex.Message;
            }
            return sDocumentNo;
        }

        /// <summary>
        /// Returns sPlanNumber unchanged when no plan uses it. Otherwise it returns the number
        /// following the latest plan number that begins with sPlanSuffix. The suffix matches as a
        /// prefix through LIKE, so % or _ inside it act as wildcards.
        /// </summary>
        public string CheckPlanNumber(string sPlanNumber, string sPlanSuffix, int iCompanyId)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCmd = null;
            string sQuery = string.Empty;
            string sPlanNo = string.Empty;
            try
            {
                sQuery = string.Format(@"select count(sDocumentNo) iCount from tMRP_PreSchedulePlan{0}  where sDocumentNo=@sPlanNumber", FConvert.GetSuffix(iCompanyId));
                dbCmd = Db.GetSqlStringCommand(sQuery);
                Db.AddInParameter(dbCmd, "@sPlanNumber", DbType.String, sPlanNumber ?? string.Empty);
                int iCount = Convert.ToInt32(Db.ExecuteScalar(dbCmd));
                // A count above zero means the number is taken, so a fresh one is derived from the
                // newest plan with the same leading text, ordered by id.
                if (iCount > 0)
                {
                    sQuery = string.Format(@"select top 1 sDocumentNo  from tMRP_PreSchedulePlan{0}  where sDocumentNo like @sPlanSuffix + '%' order by id desc", FConvert.GetSuffix(iCompanyId));
                    dbCmd = Db.GetSqlStringCommand(sQuery);
                    Db.AddInParameter(dbCmd, "@sPlanSuffix", DbType.String, sPlanSuffix ?? string.Empty);
                    sPlanNo = Convert.ToString(Db.ExecuteScalar(dbCmd));
                    sPlanNo = FConvert.GetNextNo(sPlanNo);
                }
                else
                {
                    sPlanNo = sPlanNumber;
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed the same way as in GetNextDcoumentNoForPreSchedulePlan; the
                // return is empty unless sPlanNo was set before the failure.
                sQuery = ex.Message;
            }
            return sPlanNo;
        }
        #endregion

    }
}
