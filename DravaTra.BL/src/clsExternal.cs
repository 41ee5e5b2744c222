/*
 * Works out production-order costs from routing, capacity and output data held in the database,
 * and creates a combined bill of materials for a product. ProductCosting calls
 * ProductProcessCosting, which walks the order's routing nodes, gets capacity costs per node from
 * GetCapacityCostFromPO and prices each routing output into the public arrOutput list;
 * ProductCosting then adds the raw-material share from RMCost. The instance field
 * bMultipleWorkCenter is set per node by ProductProcessCosting and read inside
 * GetCapacityCostFromPO, so those two run in that order on the same instance. SaveCombinedBOM
 * reads a product's templates and, when no active BOM with the same code exists, runs the SQL
 * batch GetCombinedBillofMaterial builds through SaveCombinedBillofMaterial.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DravaTra.DataStructs;
using System.Collections.Generic;
using System.Data.Common;
using Focus.Common.DataStructs;
using System.Linq;
using Focus.Transactions.BL;
using Focus.DatabaseFactory;
using Focus.CoreMasters.BL;
using Focus.TranSettings.BL;
using Focus.Masters.BL;

namespace DravaTra.BL
{
    /// <summary>
    /// Results of a costing call stay on the instance in arrOutput, capacityCostingData and
    /// arrDetailPrices until a later call overwrites them, and the work-center flag is shared
    /// between the costing methods, so one instance carries state from call to call.
    /// </summary>
    public class clsExternal
    {
        /// <summary>
        /// Built once when the instance is created, from that day's day and month padded to two
        /// digits followed by the year; d2 only sets a minimum width, so the year keeps all its
        /// digits. An instance kept past midnight keeps logging to the earlier day's file.
        /// SaveCombinedBOM and SaveCombinedBillofMaterial pass it to FConvert.LogFile together with
        /// exception messages.
        /// </summary>
        string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// Replaced with a new list at each routing node inside ProductProcessCosting and filled
        /// with one IdRateQty per routing output row, so after a call it holds only the outputs of
        /// the last node the loop visited. ProductCosting sums its rates after calling
        /// ProductProcessCosting.
        /// </summary>
        public ArrayList arrOutput { get; set; }
        /// <summary>
        /// Assigned only on the detail-costing path of ProductProcessCosting, where its rows are
        /// rescaled to the done quantity and a leading input-cost row with category -1 is inserted.
        /// A later non-detail call leaves whatever an earlier detail call stored here.
        /// </summary>
        public List<CapacityCostingData> capacityCostingData { get; set; }
        /// <summary>
        /// Also set only on the detail-costing path: one DetailPrices per selected costing
        /// category, each carrying the summed value of the capacity rows mapped to that category.
        /// </summary>
        public DetailPrices[] arrDetailPrices { get; set; }
        /// <summary>
        /// Recomputed for every routing node from the count of distinct work centers allocated to
        /// that node, true when there is more than one. GetCapacityCostFromPO reads it to cap the
        /// formula quantity by each row's allocated quantity, and ProductProcessCosting reads it to
        /// pick the planned quantity and the per-unit division rules.
        /// </summary>
        bool bMultipleWorkCenter = false;
        /// <summary>
        /// Gets a total cost for the done quantity of a production order. When arrOutput holds rows
        /// after the process costing, the result is the sum of each row's rate times bd.dDone plus
        /// the raw-material cost; rates 2 and 3 with dDone 10 and a raw-material cost of 5 give 55.
        /// When arrOutput is empty, the return value of ProductProcessCosting is passed back
        /// instead and the raw-material cost is not added.
        /// </summary>
        public double ProductCosting(Costing bd, List<TotalPlannedDetailsAtThisLevel> lstAlreadyReceivedDetails, List<ExtraFields> lstExtraHeaderFields,
            List<ExtraFields> lstExtraBodyFields, bool bPostReceiptWorkCenterwise, int iWorkcenterId, int iProcessId,
            List<DetailCosting> lstDetailCosting, int iCompanyId)
        {
            Database _database = null;
            ArrayList arrCost = new ArrayList();
            // _database goes in as null, ProductProcessCosting opens the company database into it
            // through the ref parameter, and RMCost then reuses that same object instead of
            // opening its own.
            double retResult = ProductProcessCosting(bd, lstAlreadyReceivedDetails, lstExtraHeaderFields, lstExtraBodyFields, arrCost, bPostReceiptWorkCenterwise, iWorkcenterId, iProcessId, lstDetailCosting, ref _database, iCompanyId);
            decimal dQty = bd.dDone;
            long lPO = bd.ProductionOrderId;
            // RMCost scales the order's recorded gross raw-material value by this done quantity
            // against the recorded production size.
            decimal dRMCost = RMCost(dQty, lPO, ref _database, iCompanyId);


            // Each output rate is treated as a per-unit amount, so every row is multiplied by the
            // same done quantity regardless of its own dQuantity.
            if (arrOutput.Count > 0)
            {
                decimal dOutput = 0;
                for (int i = 0; i < arrOutput.Count; i++)
                {
                    IdRateQty four = (IdRateQty)arrOutput[i];
                    dOutput += four.dRate * dQty;
                }
                dOutput += dRMCost;
                return Convert.ToDouble(dOutput);
            }
            else
                return retResult;
        }
        /// <summary>
        /// Costs each routing node of a production order and prices its outputs. For each node it
        /// counts allocated work centers, gets capacity costs from GetCapacityCostFromPO, builds a
        /// cost pool for a single-node routing or a per-node cost record for several nodes, then
        /// reads the node's routing outputs and turns the pool into a per-unit rate for each,
        /// written into arrOutput. For the node equal to bd.iNode, rate rows go into arrCost.
        /// bDetailCosting adds the category breakdown. The return is the sum of node rates on the
        /// job-order path and 0 otherwise.
        /// </summary>
        public double ProductProcessCosting(Costing bd, List<TotalPlannedDetailsAtThisLevel> lstAlreadyReceivedDetails, List<ExtraFields> lstExtraHeaderFields, List<ExtraFields> lstExtraBodyFields,
            ArrayList arrCost, bool bPostReceiptWorkCenterwise, int iWorkcenterId, int iProcessId, List<DetailCosting> lstDetailCosting, ref Database db, int iCompanyId,
            bool bDetailCosting = false, bool bJobOrder = false, int iJobOrderId = 0)
        {
            DbCommand cmd = null;
            IDataReader dr = null;
            ArrayList praOutput = new ArrayList();
            ArrayList parrOutputRates = new ArrayList();
            ArrayList parrOutputPrtQty = new ArrayList();
            ArrayList parrOutputCostPerc = new ArrayList();
            string strProcessIds = string.Empty;
            string strSql = string.Empty;
            int iCnt = 0;
            double iNoOfCapacityWise = 0;
            int iProcessNodeId = 0;
            double dTemp = 0;
            // iNoOfIp is the running cost pool for single-node routings: node, input and
            // part-input costs are added to it, and Cost-type and by-product outputs are taken out
            // of it before later outputs claim what is left.
            double iNoOfIp = 0;
            double dNodeDuration = 0;
            double dNodeQty = 0;
            double dActualPlannedQuantityForWC = 0D;
            double dNodeCost = 0;
            int iWorkId = 0;
            int iAccountId = 0;
            double dInputQty = 0;
            double dInputRate = 0;
            double dInputCost = 0;
            int iCapacityNos = 0;
            int iPrtCnt = 0;
            double dInputPrcQty = 0;
            double dInputCostPerc = 0;
            double dAmount = 1;
            CostingData[] arrCstData = null;
            List<CapacityCostingData> cptCapData = new List<CapacityCostingData>();
            CFormula objFormula = null;
            IdRateQty objRate = null;
            IdRateQty pdetails = null;
            // culsys collects one cost record per node when the routing has several nodes; output
            // pricing later divides these records into per-unit amounts, and detail costing sums
            // their input costs.
            List<costingstruct> culsys = new List<costingstruct>();

            double output = 0;
            string strInputVariable = "";
            int iIn = 1;
            int iOutputId = 0;
            int iInputType = 0;
            double dCostPerc = 0;
            byte status = 0;


            string[] arrResult = null;
            ProductRates prodDetails = null;
            IdRateQty pdetails1 = null;
            double mainOutput = 0D;
            List<int> lstMainOuput = new List<int>();
            bool isCapacityStatic = false;
            try
            {
                // A caller may pass an open database in; only a null one is replaced, and the new
                // one flows back through the ref parameter for the caller's later calls.
                if (db == null)
                    db = DatabaseWrapper.GetDatabase(iCompanyId);
                cmd = db.GetStoredProcCommand("pMRP_GetNodesBasedInputsForProcess");

                db.AddInParameter(cmd, "@iPO", DbType.Int64, bd.ProductionOrderId);
                db.AddInParameter(cmd, "@JobOrderId", DbType.Int32, iJobOrderId);
                db.AddInParameter(cmd, "@iProductId", DbType.Int32, bd.ProductId);
                db.AddInParameter(cmd, "@OutputType", DbType.Int32, bd.iOutputType);
                db.AddInParameter(cmd, "@iProcessId", DbType.Int32, bd.iNode);
                cmd.CommandType = CommandType.StoredProcedure;
                // A CommandTimeout of 0 lifts the time limit, so a slow procedure waits here
                // instead of failing with a timeout; the ad hoc queries below set the same.
                cmd.CommandTimeout = 0;

                dr = db.ExecuteReader(cmd);

                List<IdRateQty> production = new List<IdRateQty>();
                List<NodeDetails> nodeDetils = new List<NodeDetails>();
                // All node rows are buffered into nodeDetils and the reader is closed before the
                // loop, because every node then runs further commands on the same database object.
                while (dr.Read())
                {
                    var nodeDetail = new NodeDetails();
                    nodeDetail.iNodeId = Convert.ToInt32(dr["iNodeId"]);
                    nodeDetail.dDuration = Convert.ToDecimal(dr["dDuration"]);
                    nodeDetail.dQty = Convert.ToDecimal(dr["dQty"]);
                    nodeDetail.dRate = Convert.ToDecimal(dr["dRate"]);
                    // The capacity quantity column is carried in dIssueQty and later copied into
                    // dInputQty.
                    nodeDetail.dIssueQty = Convert.ToDecimal(dr["dCapacityQty"]);
                    nodeDetail.iWorkCenterId = Convert.ToInt32(dr["iWorkCenterId"]);
                    nodeDetail.iCostingAccount = Convert.ToInt32(dr["iCostingAccount"]);
                    nodeDetils.Add(nodeDetail);

                }
                dr.Close();

                double dSummary = 0;
                iCnt = 0;

                // Nodes are handled in the order the procedure returned them; cptCapData and
                // culsys accumulate across nodes, while arrOutput, output and the work-center flag
                // are reset for each node.
                for (int mNode = 0; mNode < nodeDetils.Count; mNode++)
                {
                    // Counts the distinct work centers in the allocation details of this order's
                    // schedule for this node. Ids are formatted straight into the SQL text, and
                    // table names get the company suffix from FConvert.GetSuffix, as in the other
                    // queries in this class.
                    strSql = string.Format(@"Select Count(*) From
                        (
                        Select iWorkCenter iCount From tMrp_AllocDetails{2} t
						Inner Join tMRP_AllocHeader{2} h On h.iScheduleId = t.iScheduleId
                        Inner Join tMrp_ProdOrder{2} m On t.iScheduleId = m.iScheduleID
						Inner Join mMRP_RoutingNodes r On  h.iRoutingId = r.iHeaderId And iNodeNo = iNodeSeq
                        where iProdOrderId = {0} And iBodyId = {1}
                        Group By iWorkCenter 
                        ) as a ", bd.ProductionOrderId, nodeDetils[mNode].iNodeId,FConvert.GetSuffix(iCompanyId));

                    cmd = db.GetSqlStringCommand(strSql);
                    cmd.CommandTimeout = 0;
                    int iWorkCentercount = Convert.ToInt32(db.ExecuteScalar(cmd));
                    if (iWorkCentercount > 1) bMultipleWorkCenter = true; else bMultipleWorkCenter = false;
                    iProcessNodeId = nodeDetils[mNode].iNodeId;


                    // Builds a comma-terminated list of node ids; nodes 3 then 7 give "3,7,".
                    strProcessIds = strProcessIds + iProcessNodeId + ",";
                    dNodeDuration = Convert.ToDouble(nodeDetils[mNode].dDuration);
                    dNodeQty = Convert.ToDouble(nodeDetils[mNode].dQty);
                    // The node rate is kept twice: dNodeCost is later overwritten by capacity
                    // totals, while dInputRate keeps the raw rate for the job-order cost-account
                    // row in arrCost.
                    dNodeCost = dInputRate = Convert.ToDouble(nodeDetils[mNode].dRate);
                    dInputQty = Convert.ToDouble(nodeDetils[mNode].dIssueQty);
                    iWorkId = Convert.ToInt32(nodeDetils[mNode].iWorkCenterId);
                    iAccountId = Convert.ToInt32(nodeDetils[mNode].iCostingAccount);
                    // mainOutput keeps the procedure's node quantity even after dNodeQty is
                    // overridden below; it becomes the quantity on the arrCost rows and the
                    // divisor in the last output branch.
                    mainOutput = dNodeQty;
                    // Cleared only at the first node, so capacity rows of every node end up in one
                    // list for the detail breakdown.
                    if (mNode == 0) cptCapData = new List<CapacityCostingData>();
                    // staticValue is never changed, so the ternaries below that test it divide by
                    // bd.dDone rather than bd.dTotalPlanned.
                    bool staticValue = true;
                    // For the node being costed outside job-order mode the order quantity replaces
                    // the node quantity. For other nodes bd.dPrtInputCost is zeroed; because the
                    // field lives on bd, any node visited afterwards, including the costed one,
                    // also sees 0.
                    if (bd.iNode == iProcessNodeId && !bJobOrder)
                    {
                        dNodeQty = Convert.ToDouble(bd.dQuantity);
                    }
                    else
                    {
                        bd.dPrtInputCost = 0;
                    }
                    if ((Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) < mainOutput))
                    {
                        status = 1;
                    }
                    else if ((Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) > mainOutput))
                    {
                        status = 2;
                    }

                    // Status becomes 2 when exactly one type-1 routing output exists for bd.iNode
                    // and the product, and 0 otherwise. The query uses bd.iNode rather than the
                    // current node, so each node in the loop gets the same answer.
                    strSql = string.Format("select count(1) from mMRP_RoutingOutput where iType=1 and iBodyId={0} and iProductId={1}", bd.iNode, bd.ProductId);
                    cmd = db.GetSqlStringCommand(strSql);
                    cmd.CommandTimeout = 0;
                    status = 0;
                    if (Convert.ToInt32(db.ExecuteScalar(cmd)) == 1)
                    {
                        status = 2;
                    }
                    // In job-order mode the node rate becomes a cost for the whole order: status 0
                    // multiplies it by bd.dQuantity, so rate 4 and quantity 25 give 100, and
                    // status 2 drops it to 0. No capacity lookup is done on this path.
                    if (bJobOrder)
                    {
                        switch (status)
                        {
                            case 0:
                                dNodeCost = dNodeCost * Convert.ToDouble(bd.dQuantity);
                                break;
                            case 1:
                                dNodeCost = dNodeCost * Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved);
                                break;
                            case 2:
                                dNodeCost = 0;
                                break;
                        }
                    }
                    else
                    {
                        // A node with neither quantity nor duration is treated as quantity 1;
                        // dNodeQty is the quantity given to outputs that have no value expression.
                        dNodeQty = (dNodeQty == 0 && dNodeDuration == 0) ? 1 : dNodeQty;
                        dSummary = 0;

                        // With a single node the capacity formulas get the larger of the order
                        // quantity and done plus already received: quantity 100, done 60 and
                        // received 50 give 110. With several nodes they get 1, and the values are
                        // scaled by bd.dDone in the loop below instead.
                        if (nodeDetils.Count == 1)
                            dSummary = Convert.ToDouble(bd.dQuantity) <= Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) ? Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) : Convert.ToDouble(bd.dQuantity);
                        else
                            dSummary = 1;


                        // The work-center filter is passed only for a single-node routing that is
                        // costing its own node; otherwise 0 asks for the single top-ranked
                        // capacity row. The planned quantity follows the work-center flag, and the
                        // last argument is true for completed orders.
                        arrCstData = GetCapacityCostFromPO(bd.ProductionOrderId, iProcessNodeId, dNodeDuration,
                                    dSummary, lstExtraHeaderFields, lstExtraBodyFields,
                                    bPostReceiptWorkCenterwise, nodeDetils.Count == 1 ? bd.iNode == iProcessNodeId ? iWorkcenterId : 0 : 0, iCompanyId,
                                    (bMultipleWorkCenter ? Convert.ToDouble(bd.dActualPlannedQuantityForWC) : Convert.ToDouble(bd.dTotalPlanned)), bd.iStatus == (int)ProductionStatus.Completed);
                        dNodeCost = 0;

                        // Several nodes: non-static capacity values are multiplied by bd.dDone and
                        // static ones kept, so value 2 with dDone 50 gives 100. Rows count toward
                        // dNodeCost for every node except iProcessId, where only the row of
                        // iWorkcenterId counts; other rows of that node still enter cptCapData
                        // with quantity and value left at their defaults.
                        if (nodeDetils.Count > 1)
                        {
                            for (int i = 0; i < arrCstData.Length; i++)
                            {
                                isCapacityStatic = false;
                                CapacityCostingData capData = new CapacityCostingData();
                                capData.iCapacity = arrCstData[i].iCapacity;
                                capData.iProcessId = iProcessNodeId;
                                capData.iWorkCenter = arrCstData[i].iWorkCenter;
                                capData.iCostAccount = arrCstData[i].iCostAccount;
                                capData.bStaticValue = arrCstData[i].bStaticValue;
                                capData.iCapacityCatogeory = arrCstData[i].iCapacityCatogeory;
                                if (!(nodeDetils[mNode].iNodeId == iProcessId))
                                {
                                    dNodeCost += arrCstData[i].bStaticValue ? arrCstData[i].dValue : arrCstData[i].dValue * Convert.ToDouble(bd.dDone);
                                    capData.fQty = Convert.ToDouble(bd.dDone);
                                    dSummary = Convert.ToDouble(bd.dDone);
                                    capData.dValue = arrCstData[i].bStaticValue ? arrCstData[i].dValue : arrCstData[i].dValue * Convert.ToDouble(bd.dDone);
                                }
                                else if (nodeDetils[mNode].iNodeId == iProcessId && arrCstData[i].iWorkCenter == iWorkcenterId)
                                {
                                    dNodeCost += arrCstData[i].bStaticValue ? arrCstData[i].dValue : arrCstData[i].dValue * Convert.ToDouble(bd.dDone);
                                    capData.fQty = Convert.ToDouble(bd.dDone);
                                    dSummary = Convert.ToDouble(bd.dDone);
                                    capData.dValue = arrCstData[i].bStaticValue ? arrCstData[i].dValue : arrCstData[i].dValue * Convert.ToDouble(bd.dDone);
                                }
                                capData.bStaticValue = arrCstData[i].bStaticValue;
                                // isCapacityStatic ends with the flag of the last row, and that
                                // flag is what the node's cost record carries.
                                isCapacityStatic = arrCstData[i].bStaticValue;
                                cptCapData.Add(capData);

                            }
                        }
                        else
                        {
                            // Single node: values are summed unchanged, and each row's quantity is
                            // capped by its allocated quantity, so dSummary 110 with 80 allocated
                            // gives 80. With several work centers dSummary itself shrinks to that
                            // cap, and the per-unit divisions below use the smaller figure.
                            for (int i = 0; i < arrCstData.Length; i++)
                            {
                                CapacityCostingData capData = new CapacityCostingData();
                                capData.iCapacity = arrCstData[i].iCapacity;
                                capData.iProcessId = iProcessNodeId;
                                capData.iWorkCenter = arrCstData[i].iWorkCenter;
                                capData.iCostAccount = arrCstData[i].iCostAccount;
                                capData.bStaticValue = arrCstData[i].bStaticValue;
                                capData.fQty = dSummary < arrCstData[i].fQty ? dSummary : arrCstData[i].fQty;
                                if (bMultipleWorkCenter)
                                    dSummary = dSummary < arrCstData[i].fQty ? dSummary : arrCstData[i].fQty;
                                capData.dValue = arrCstData[i].dValue;
                                capData.bStaticValue = arrCstData[i].bStaticValue;
                                isCapacityStatic = arrCstData[i].bStaticValue;
                                capData.iCapacityCatogeory = arrCstData[i].iCapacityCatogeory;
                                cptCapData.Add(capData);
                                dNodeCost = dNodeCost + arrCstData[i].dValue;
                            }
                        }
                    }

                    // Single node: the cost pool iNoOfIp is built from node, input and part-input
                    // cost. With several work centers only input and part-input cost go in here,
                    // and the node cost is added per unit when the outputs are priced.
                    if (nodeDetils.Count == 1)
                    {
                        if (!bMultipleWorkCenter)
                        {
                            double tempDNodeCost = 0;
                            // Completed orders outside job-order mode: the node cost becomes a
                            // cost for the done quantity by dividing by dSummary, so dNodeCost
                            // 500, dSummary 100 and dDone 40 give 200. When done plus received
                            // exactly meets the order quantity, done plus received replaces done.
                            if (bd.iStatus == (int)ProductionStatus.Completed && !bJobOrder)
                            {
                                if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                {
                                    // temp is the input cost not yet charged to earlier receipts:
                                    // input 1000 with 30 received of quantity 100 leaves 700.
                                    double temp = dInputCost - dInputCost * Convert.ToDouble(bd.dAlreadyRecieved) / Convert.ToDouble(bd.dQuantity);
                                    tempDNodeCost = (dNodeCost / dSummary) * Convert.ToDouble(bd.dDone);
                                    dNodeCost = tempDNodeCost;
                                    iNoOfIp += dNodeCost + temp + bd.dPrtInputCost;
                                }
                                else if (((bd.dDone + bd.dAlreadyRecieved) >= bd.dQuantity))
                                {
                                    if (((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity) && bd.dAlreadyRecieved < bd.dQuantity)
                                    {
                                        double temp = dInputCost - dInputCost * Convert.ToDouble(bd.dAlreadyRecieved) / Convert.ToDouble(bd.dQuantity);
                                        tempDNodeCost = (dNodeCost / dSummary) * Convert.ToDouble(bd.dDone);
                                        dNodeCost = tempDNodeCost;
                                        iNoOfIp += dNodeCost + temp + bd.dPrtInputCost;
                                    }
                                    else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                    {
                                        tempDNodeCost = (dNodeCost / dSummary) * Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved);
                                        dNodeCost = tempDNodeCost;
                                        iNoOfIp += dNodeCost + dInputCost + bd.dPrtInputCost;
                                    }
                                    else
                                    {
                                        // Once earlier receipts alone cover the order quantity no
                                        // input cost is charged, only the scaled node cost and
                                        // part-input cost.
                                        if (bd.dAlreadyRecieved >= bd.dQuantity)
                                        {
                                            tempDNodeCost = (dNodeCost / dSummary) * Convert.ToDouble(bd.dDone);
                                            dNodeCost = tempDNodeCost;
                                            iNoOfIp += dNodeCost + 0 + bd.dPrtInputCost;
                                        }
                                    }
                                }
                            }
                            else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) < Convert.ToDouble(bd.dQuantity))
                            {
                                tempDNodeCost = dNodeCost;
                                dNodeCost = tempDNodeCost;
                                iNoOfIp += dNodeCost + dInputCost + bd.dPrtInputCost;
                            }
                            else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) >= Convert.ToDouble(bd.dQuantity))
                            {
                                if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved < bd.dQuantity)
                                {
                                    double temp = dInputCost - dInputCost * Convert.ToDouble(bd.dAlreadyRecieved) / Convert.ToDouble(bd.dQuantity);
                                    tempDNodeCost = (dNodeCost / dSummary) * Convert.ToDouble(bd.dDone);
                                    dNodeCost = tempDNodeCost;
                                    iNoOfIp += dNodeCost + temp + bd.dPrtInputCost;
                                }
                                else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                {
                                    tempDNodeCost = (dNodeCost / dSummary) * Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved);
                                    dNodeCost = tempDNodeCost;
                                    iNoOfIp += dNodeCost + dInputCost + bd.dPrtInputCost;
                                }
                                else
                                {
                                    if (bd.dAlreadyRecieved >= bd.dQuantity)
                                    {
                                        tempDNodeCost = (dNodeCost / dSummary) * Convert.ToDouble(bd.dDone);
                                        dNodeCost = tempDNodeCost;
                                        iNoOfIp += dNodeCost + 0 + bd.dPrtInputCost;
                                    }
                                }
                            }
                        }
                        else
                            iNoOfIp += dInputCost + bd.dPrtInputCost;
                    }
                    else
                    {
                        // Several nodes: the node's capacity, input and part-input costs are kept
                        // as a per-node record instead of pooled; the pricing branches below
                        // divide these by done or planned quantities.
                        costingstruct cultsy = new costingstruct();
                        cultsy.iProcessId = iProcessNodeId;
                        cultsy.dCapacityCost = dNodeCost;
                        cultsy.dInputCost = dInputCost;
                        cultsy.dPrtInputCost = bd.dPrtInputCost;
                        cultsy.dTotalProductCost = dNodeCost + dInputCost + bd.dPrtInputCost;
                        cultsy.bStaticValue = isCapacityStatic;
                        culsys.Add(cultsy);
                    }

                    output = 0;
                    // A fresh list per node means arrOutput ends with the last node's outputs; iIn
                    // restarts so formula variables are numbered from 1 again for each node.
                    arrOutput = new ArrayList();
                    iIn = 1;


                    // Reads the node's output definitions: product, quantity, costing type, value
                    // expression and output type. Products are limited to iTreeId 0, and the order
                    // table is read with readuncommitted.
                    strSql = string.Format(@"select iProductId, fQuantity, iCostingType, sValue,  o.iType --,prod.Buyingrate
                                            from mMRP_RoutingOutput o 
                                            join mMRP_RoutingNodes n on o.iBodyId = n.iBodyId join tmrp_prodorder{2} p  with(readuncommitted) on p.iRoutingID = n.iHeaderId
                                            join vmCore_Product prod on prod.iMasterId = o.iProductId And prod.iTreeId = 0
                                            where p.iProdOrderId={0} and n.iBodyId={1}", bd.ProductionOrderId, iProcessNodeId, FConvert.GetSuffix(iCompanyId));

                    cmd = db.GetSqlStringCommand(strSql);
                    cmd.CommandTimeout = 0;
                    dr = db.ExecuteReader(cmd);

                    while (dr.Read())
                    {
                        prodDetails = new ProductRates();
                        objFormula = new CFormula();
                        prodDetails.iProductId = Convert.ToInt32(dr.GetValue(0));
                        prodDetails.dQty = Convert.ToDouble(dr.GetValue(1));
                        iInputType = Convert.ToInt32(dr.GetValue(2));
                        string value = Convert.ToString(dr.GetValue(3));
                        iOutputId = Convert.ToInt32(dr.GetValue(4));
                        strInputVariable = string.Format("or{0}", iIn);
                        strInputVariable = string.Format("oq{0}", iIn);
                        // The variable registered is oq followed by the row position, e.g. oq2 for
                        // the second row, holding that output's quantity.
                        objFormula.AddVar(strInputVariable, prodDetails.dQty);
                        // A value other than empty or "0" is evaluated as an expression on a new
                        // CFormula, and the second element of the result array is taken as the
                        // amount.
                        if ((value.Length) != 0 && value != "0")
                        {
                            objFormula = new CFormula();
                            arrResult = objFormula.Result(value);
                            output = Convert.ToDouble(arrResult[1]);
                        }
                        else
                        {
                            output = iNoOfIp;
                            prodDetails.dQty = dNodeQty;
                            iInputType = -1;
                        }

                        // A Cost-type output takes its fixed amount out of the pool, so outputs
                        // read later share only what is left: pool 1000 less 150 leaves 850.
                        if (iInputType == (int)OutPutType.Cost)
                        {
                            iNoOfIp -= output;
                        }
                        else if (iInputType == (int)OutPutType.Percentage)
                        {
                            dCostPerc = 1;
                            try
                            {
                                dCostPerc = Convert.ToDouble(value);
                            }
                            catch (Exception ex)
                            {
                                string exr = ex.Message;

                            }
                            output = iNoOfIp * dCostPerc / 100;
                        }
                        // A by-product also removes the node cost from the pool before later
                        // outputs are priced.
                        if (iOutputId == (int)ProcessOutput.BYProduct)
                        {
                            iNoOfIp -= dNodeCost;
                        }

                        pdetails1 = new IdRateQty();
                        pdetails1.iProductId = prodDetails.iProductId;
                        pdetails1.dRate = Convert.ToDecimal(output);
                        pdetails1.dQuantity = prodDetails.dQty;
                        pdetails1.dCostPercent = dCostPerc;
                        // dCostPercent copies dCostPerc, which is not reset per row, so a row that
                        // is not Percentage-type carries the last percentage read before it.
                        pdetails1.bMainProduct = iOutputId == (int)ProcessOutput.MainProduct;

                        pdetails = pdetails1;

                        // The cumulative planned quantity is looked up for the order, node and
                        // product being costed, not for the current loop node.
                        decimal dCummulativeQtyInPO = lstAlreadyReceivedDetails.Where(s => s.iProdOrderId == bd.ProductionOrderId && s.iProcessId == bd.iNode && s.iProductId == bd.ProductId)
                            .FirstOrDefault().dTotalPlannedQty;

                        // From here the amount becomes a per-unit rate. The branch depends on
                        // completion, done plus received against the order quantity, node count
                        // and the work-center flag; single-node branches divide the amount,
                        // several-node branches add per-unit shares of the node cost records.
                        if (bd.iStatus == (int)ProductionStatus.Completed && !bJobOrder)
                        {
                            if (nodeDetils.Count == 1)
                            {
                                if (!bMultipleWorkCenter)
                                {
                                    // Completed single node and work center: the amount is spread
                                    // over the cumulative quantity, or over received plus
                                    // cumulative when done plus received exactly meets the order;
                                    // amount 1200 over cumulative 60 gives 20 per unit.
                                    if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                    {
                                        output /= Convert.ToDouble(dCummulativeQtyInPO);
                                        dAmount = Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                    }
                                    else if (((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity))
                                    {
                                        output /= Convert.ToDouble(dCummulativeQtyInPO);
                                        dAmount = Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                    }
                                    else
                                    {
                                        output /= Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                        dAmount = Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                    }
                                }
                                else
                                {
                                    // Several work centers: besides spreading the amount, the node
                                    // cost, left out of the pool, is added per unit of dSummary,
                                    // so node cost 300 over 60 adds 5.
                                    output /= Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                    dNodeCost /= dSummary;
                                    output += dNodeCost;
                                    dAmount = Convert.ToDouble(bd.dQuantity);
                                }
                            }
                            else
                            {
                                if (!bMultipleWorkCenter)
                                {
                                    double tempoutput = 0;
                                    double tempoutput2 = 0;
                                    if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                    {
                                        if (bd.dAlreadyRecieved == 0)
                                            output += tempoutput / Convert.ToDouble(bd.dDone);
                                        else
                                        {
                                            double temp = tempoutput / Convert.ToDouble(bd.dQuantity) * Convert.ToDouble(bd.dAlreadyRecieved);
                                            tempoutput2 = tempoutput - temp;
                                            output += tempoutput2 / Convert.ToDouble(bd.dDone);
                                        }
                                    }
                                    else if (((bd.dDone + bd.dAlreadyRecieved) >= bd.dQuantity))
                                    {
                                        if (((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity) && bd.dAlreadyRecieved < bd.dQuantity)
                                        {
                                            double temp = tempoutput / Convert.ToDouble(bd.dQuantity) * Convert.ToDouble(bd.dAlreadyRecieved);
                                            tempoutput2 = tempoutput - temp;
                                            output += tempoutput2 / Convert.ToDouble(bd.dDone);
                                        }
                                        else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                        {
                                            if (bd.dAlreadyRecieved == 0)
                                                output += tempoutput / Convert.ToDouble(bd.dDone);
                                            else
                                            {
                                                double temp = tempoutput / Convert.ToDouble(bd.dQuantity) * Convert.ToDouble(bd.dAlreadyRecieved);
                                                tempoutput2 = tempoutput - temp;
                                                output += tempoutput2 / Convert.ToDouble(bd.dDone);
                                            }
                                        }
                                        else
                                        {
                                            if (bd.dAlreadyRecieved >= bd.dQuantity)
                                            {
                                                output += 0;
                                            }
                                        }
                                    }
                                    // Each node record's capacity cost is added per done unit;
                                    // since staticValue stays true, static and non-static records
                                    // both divide by bd.dDone here. Records with no capacity cost
                                    // add nothing.
                                    for (int j = 0; j < culsys.Count; j++)
                                    {
                                        if (!culsys[j].bStaticValue)
                                            output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / (staticValue ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0;
                                        else
                                            output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(bd.dDone) : 0;
                                    }
                                }
                                else
                                {
                                    decimal dActQty = bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO > bd.dActualPlannedQuantityForWC ? bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO : bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO;
                                    decimal dActQBOM = (bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO) > bd.dTotalPlanned ? (bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO) : bd.dTotalPlanned;
                                    decimal dActQBOM2 = (bd.dAlreadyRecieved + bd.dDone) > bd.dQuantity ? (bd.dAlreadyRecieved + bd.dDone) : (bd.dAlreadyRecieved + bd.dDone);
                                    // Nodes other than iProcessId spread their input cost over the
                                    // overall received-plus-cumulative quantity and non-static
                                    // capacity over the total planned quantity; the node of
                                    // iProcessId uses this receipt's done-plus-received quantity
                                    // and, for non-static capacity, bd.dDone.
                                    for (int j = 0; j < culsys.Count; j++)
                                    {
                                        if (culsys[j].iProcessId != iProcessId)
                                        {
                                            output += culsys[j].dInputCost > 0 ? (culsys[j].dInputCost / Convert.ToDouble(dActQty)) : 0;

                                            if (!culsys[j].bStaticValue)
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(bd.dTotalPlanned) : 0;
                                            else
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(dActQty) : 0;
                                        }
                                        else
                                        {
                                            output += culsys[j].dInputCost > 0 ? (culsys[j].dInputCost / Convert.ToDouble(dActQBOM2)) : 0;
                                            if (!culsys[j].bStaticValue)
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(bd.dDone) : 0;
                                            else
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(dActQBOM2) : 0;
                                        }
                                    }
                                }
                            }
                        }
                        else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) < Convert.ToDouble(bd.dQuantity))
                        {
                            // Open order still short of its quantity: a single-node amount is
                            // spread over the order quantity, so 1000 over 200 gives 5.
                            if (nodeDetils.Count == 1)
                            {
                                if (!bMultipleWorkCenter)
                                {
                                    output /= Convert.ToDouble(bd.dQuantity);
                                    dAmount = Convert.ToDouble(bd.dQuantity);
                                }
                                else
                                {
                                    output /= Convert.ToDouble(bd.dQuantity);
                                    dNodeCost /= dSummary;
                                    output += dNodeCost;
                                    dAmount = Convert.ToDouble(bd.dQuantity);
                                }
                            }
                            else
                            {
                                if (!bMultipleWorkCenter)
                                {
                                    double tempoutput = 0;
                                    double tempoutput2 = 0;
                                    if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                    {
                                        tempoutput2 = tempoutput / Convert.ToDouble(bd.dQuantity) * Convert.ToDouble(bd.dDone);
                                        output += tempoutput2 / Convert.ToDouble(bd.dDone);
                                    }
                                    for (int j = 0; j < culsys.Count; j++)
                                    {
                                        if (!culsys[j].bStaticValue)
                                            output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / (staticValue ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0;
                                        else
                                            output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(bd.dDone) : 0;
                                    }
                                }
                                else
                                {
                                    // dActQty is the larger of overall received plus cumulative
                                    // and the work center's planned quantity, so 30 plus 50
                                    // against 100 gives 100; dActQBOM2 is the larger of received
                                    // plus done and the order quantity.
                                    decimal dActQty = bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO > bd.dActualPlannedQuantityForWC ? bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO : bd.dActualPlannedQuantityForWC;
                                    decimal dActQBOM = (bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO) > bd.dTotalPlanned ? (bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO) : bd.dTotalPlanned;
                                    decimal dActQBOM2 = (bd.dAlreadyRecieved + bd.dDone) > bd.dQuantity ? (bd.dAlreadyRecieved + bd.dDone) : bd.dQuantity;
                                    for (int j = 0; j < culsys.Count; j++)
                                    {
                                        // Other nodes share their input and capacity costs over
                                        // these wider quantities, while the node of iProcessId
                                        // uses dActQBOM2, and bd.dDone for non-static capacity.
                                        if (culsys[j].iProcessId != iProcessId)
                                        {
                                            output += culsys[j].dInputCost > 0 ? culsys[j].dInputCost / Convert.ToDouble(dActQty) : 0;
                                            if (!culsys[j].bStaticValue)
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(bd.dTotalPlanned) : 0;
                                            else
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(dActQty) : 0;
                                        }
                                        else
                                        {
                                            output += culsys[j].dInputCost > 0 ? culsys[j].dInputCost / Convert.ToDouble(dActQBOM2) : 0;
                                            if (!culsys[j].bStaticValue)
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / (staticValue ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0;
                                            else
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(dActQBOM2) : 0;
                                        }
                                    }
                                }
                            }
                        }
                        else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) >= Convert.ToDouble(bd.dQuantity))
                        {
                            // Done plus received reaching the order quantity: a single node
                            // spreads over the cumulative quantity when over-received, or over
                            // received plus cumulative when exactly met.
                            if (nodeDetils.Count == 1)
                            {
                                if (!bMultipleWorkCenter)
                                {
                                    if (((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity))
                                    {
                                        output /= Convert.ToDouble(dCummulativeQtyInPO);
                                        dAmount = Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                    }
                                    else
                                    {
                                        output /= Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                        dAmount = Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                    }
                                }
                                else
                                {
                                    output /= Convert.ToDouble(bd.dAlreadyRecieved + dCummulativeQtyInPO);
                                    dNodeCost /= dSummary;
                                    output += dNodeCost;
                                    dAmount = Convert.ToDouble(bd.dQuantity);
                                }
                            }
                            else
                            {
                                if (!bMultipleWorkCenter)
                                {
                                    double tempoutput = 0;
                                    double tempoutput2 = 0;
                                    if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved < bd.dQuantity)
                                    {
                                        double temp = tempoutput / Convert.ToDouble(bd.dQuantity) * Convert.ToDouble(bd.dAlreadyRecieved);
                                        tempoutput2 = tempoutput - temp;
                                        output += tempoutput2 / Convert.ToDouble(bd.dDone);
                                    }
                                    else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                    {
                                        if (bd.dAlreadyRecieved == 0)
                                            output += tempoutput / Convert.ToDouble(bd.dDone);
                                        else
                                        {
                                            double temp = tempoutput / Convert.ToDouble(bd.dQuantity) * Convert.ToDouble(bd.dAlreadyRecieved);
                                            tempoutput2 = tempoutput - temp;
                                            output += tempoutput2 / Convert.ToDouble(bd.dDone);
                                        }

                                    }
                                    else
                                    {
                                        if (bd.dAlreadyRecieved >= bd.dQuantity)
                                        {
                                            output += 0;
                                        }
                                    }
                                    for (int j = 0; j < culsys.Count; j++)
                                    {
                                        if (!culsys[j].bStaticValue)
                                            output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / (staticValue ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0;
                                        else
                                            output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(bd.dDone) : 0;
                                    }
                                }
                                else
                                {
                                    // Same quantities as in the open-order branch; here a
                                    // non-static record of another node divides by bd.dDone,
                                    // because staticValue is true.
                                    decimal dActQty = bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO > bd.dActualPlannedQuantityForWC ? bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO : bd.dActualPlannedQuantityForWC;
                                    decimal dActQBOM = (bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO) > bd.dTotalPlanned ? (bd.dAlreadyRecievedOverAll + dCummulativeQtyInPO) : bd.dTotalPlanned;
                                    decimal dActQBOM2 = (bd.dAlreadyRecieved + bd.dDone) > bd.dQuantity ? (bd.dAlreadyRecieved + bd.dDone) : bd.dQuantity;
                                    for (int j = 0; j < culsys.Count; j++)
                                    {
                                        if (culsys[j].iProcessId != iProcessId)
                                        {
                                            output += culsys[j].dInputCost > 0 ? culsys[j].dInputCost / Convert.ToDouble(dActQty) : 0;

                                            if (!culsys[j].bStaticValue)
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / (staticValue ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0;
                                            else
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(dActQty) : 0;
                                        }
                                        else
                                        {
                                            output += culsys[j].dInputCost > 0 ? culsys[j].dInputCost / Convert.ToDouble(dActQBOM2) : 0;

                                            if (!culsys[j].bStaticValue)
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(bd.dDone) : 0;
                                            else
                                                output += culsys[j].dCapacityCost > 0 ? culsys[j].dCapacityCost / Convert.ToDouble(dActQBOM2) : 0;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Divides by the node quantity from the procedure; a zero quantity
                            // sets the rate to 0 instead of dividing.
                            if (mainOutput != 0)
                            {
                                if (!bMultipleWorkCenter)
                                {
                                    output /= mainOutput;
                                    dAmount = Convert.ToDouble(mainOutput);
                                }
                                else
                                {
                                    output /= mainOutput;
                                    dNodeCost /= dSummary;
                                    output += dNodeCost;
                                    dAmount = mainOutput;
                                }
                            }
                            else
                            {
                                output = 0;
                            }
                        }
                        // The finished rate overwrites the amount set on the row before the
                        // branches, and iIn moves to the next variable position.
                        pdetails.dRate = Convert.ToDecimal(output);
                        arrOutput.Add(pdetails);
                        iIn = iIn + 1;
                    }
                    dr.Close();
                    // For the costed node, when the last output's rate is positive, arrCost gets a
                    // main-product row with product id 0, that rate and the node quantity; a node
                    // with no outputs leaves output at 0 and adds nothing.
                    if (bd.iNode == iProcessNodeId && output > 0)
                    {

                        objRate = new IdRateQty();
                        objRate.iProductId = 0;
                        objRate.dRate = Convert.ToDecimal(output);
                        objRate.dQuantity = mainOutput;
                        objRate.bMainProduct = true;

                        arrCost.Add(objRate);
                        // Job order: one extra row keyed by the node's costing account with the
                        // raw node rate, and that rate is added to the method's return value.
                        if (bJobOrder)
                        {
                            objRate = new IdRateQty();
                            objRate.iProductId = iAccountId;
                            objRate.dRate = Convert.ToDecimal(dInputRate);
                            objRate.dQuantity = mainOutput;
                            objRate.bMainProduct = false;
                            arrCost.Add(objRate);
                            iNoOfCapacityWise += dInputRate;
                        }
                        else if (arrCstData != null)
                        {
                            for (iPrtCnt = 0; iPrtCnt < arrCstData.Length; iPrtCnt++)
                            {
                                objRate = new IdRateQty();
                                objRate.iProductId = arrCstData[iPrtCnt].iCostAccount;
                                objRate.dRate = Convert.ToDecimal(arrCstData[iPrtCnt].dValue);
                                objRate.dQuantity = 1;
                                objRate.bMainProduct = false;
                                arrCost.Add(objRate);
                            }
                        }
                    }

                }
                // Detail costing first works out InputStatic, the share of input cost belonging to
                // this receipt, using the released quantity as divisor; with several nodes the
                // input costs of all node records are summed first.
                if (bDetailCosting)
                {
                    double InputStatic = 0D;
                    decimal dInHandCostQty = bd.dDone;
                    if (nodeDetils.Count > 1)
                    {
                        dInputCost = 0;
                        for (int j = 0; j < culsys.Count; j++)
                        {
                            dInputCost = dInputCost + culsys[j].dInputCost;
                        }
                    }

                    // Over-receipt after earlier receipts: nothing when earlier receipts already
                    // exceed the order quantity, else the input cost less the share of earlier
                    // receipts, so input 1000, received 30 and divisor 100 give 700.
                    if ((dInHandCostQty + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved > 0)
                    {
                        if (bd.dAlreadyRecieved > bd.dQuantity)
                        {
                            InputStatic = 0;
                        }
                        else
                        {
                            if (bd.iStatus == (int)ProductionStatus.Completed)
                            {
                                if (bd.dAlreadyRecieved > 0)
                                {
                                    double TempInputStatis = Convert.ToDouble(dInputCost * Convert.ToDouble(bd.dAlreadyRecieved)
                                                                                    / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                                    InputStatic = dInputCost - TempInputStatis;
                                }
                                else
                                {
                                    InputStatic = dInputCost;
                                }
                            }
                            else
                            {
                                if (bd.dAlreadyRecieved > 0)
                                {
                                    double TempInputStatis = Convert.ToDouble(dInputCost * Convert.ToDouble(bd.dAlreadyRecieved)
                                                                                    / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                                    InputStatic = dInputCost - TempInputStatis;
                                }
                                else
                                {
                                    InputStatic = dInputCost;
                                }
                            }
                        }
                    }
                    else if ((dInHandCostQty + bd.dAlreadyRecieved) < ((Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned)) ? bd.dTotalPlanned : bd.dPartialReleasedQuantity))
                    {
                        if (bd.iStatus == (int)ProductionStatus.Completed)
                        {
                            if (bd.dAlreadyRecieved > 0)
                            {
                                double TempInputStatis = Convert.ToDouble(dInputCost * Convert.ToDouble(bd.dAlreadyRecieved)
                                                                                 / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                                InputStatic = dInputCost - TempInputStatis;
                            }
                            else
                            {
                                InputStatic = dInputCost;
                            }
                        }
                        else
                            InputStatic = Convert.ToDouble(dInputCost * Convert.ToDouble(dInHandCostQty)
                                                        / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));

                    }
                    else
                    {

                        // Otherwise done is capped at the released quantity, so done 120 against
                        // 100 charges the whole input cost.
                        dInHandCostQty = bd.dDone > bd.dPartialReleasedQuantity ? bd.dPartialReleasedQuantity : bd.dDone;
                        InputStatic = Convert.ToDouble(dInputCost * Convert.ToDouble(dInHandCostQty)
                                                / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                    }
                    // Each capacity row's value is rescaled from its own quantity to bd.dDone, so
                    // value 300 at quantity 60 with dDone 40 gives 200; then the input-cost row is
                    // put first with category -1 and the first row's quantity.
                    capacityCostingData = cptCapData;
                    if (capacityCostingData != null && capacityCostingData.Count > 0)
                    {
                        for (int i = 0; i < capacityCostingData.Count; i++)
                        {
                            capacityCostingData[i].dValue = capacityCostingData[i].dValue / capacityCostingData[i].fQty * Convert.ToDouble(bd.dDone);
                            capacityCostingData[i].fQty = Convert.ToDouble(bd.dDone);
                        }
                        capacityCostingData.Insert(0, new CapacityCostingData() { fQty = capacityCostingData[0].fQty, dValue = InputStatic, iCapacityCatogeory = -1 });
                    }
                    List<DetailPrices> _lstDetailPrices = new List<DetailPrices>();
                    // Rows match detail entries when category plus one equals CostingType, so the
                    // input row with category -1 falls under CostingType 0. Entry fields are
                    // copied only inside the match loop, so an entry with no rows keeps
                    // IsCategoryCheck false and is dropped along with unselected entries.
                    for (int i = 0; i < lstDetailCosting.Count; i++)
                    {
                        var _lstCapacityWiseCost = capacityCostingData.Where(p => (p.iCapacityCatogeory + 1) == lstDetailCosting[i].CostingType).ToList();
                        var _DetailPrices = new DetailPrices();
                        double CategoryWiseCost = 0;
                        for (int j = 0; j < _lstCapacityWiseCost.Count; j++)
                        {
                            CategoryWiseCost += _lstCapacityWiseCost[j].dValue;
                            _DetailPrices.MapField = (int)lstDetailCosting[i].ColMap;
                            _DetailPrices.CostingType = lstDetailCosting[i].CostingType;
                            _DetailPrices.CategoryID = lstDetailCosting[i].SceenFieldId;
                            _DetailPrices.CategoryName = lstDetailCosting[i].CostingTypeName;
                            _DetailPrices.IsCategoryCheck = lstDetailCosting[i].bSelect;

                        }
                        _DetailPrices.CategoryWiseCost = CategoryWiseCost;
                        if (_DetailPrices.IsCategoryCheck)
                            _lstDetailPrices.Add(_DetailPrices);
                    }
                    if (bDetailCosting)
                    {
                        this.arrDetailPrices = _lstDetailPrices.ToArray();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure ends the costing; setting the parameter to null does not reach the
                // caller's list, so rows added before the failure stay there, and the return value
                // is whatever accumulated.
                arrCost = null;
            }
            return iNoOfCapacityWise;
        }

        /// <summary>
        /// Change the capacity count as workcener wise
        /// Capacity need to be calculated  against the quantity acheiveid in completed operation...this quantity is in dQty here
        /// </summary>
        public CostingData[] GetCapacityCostFromPO(long iProdOrder, int iNode, double dDuration, double dQty, List<ExtraFields> lstExtraHeaderFields,
            List<ExtraFields> lstExtraBodyFields, bool PostReceiptWorkCenterwise, int iWorkCenterId, int iCompanyId, double dPlannedQuantity = 0, bool bStatus = false)
        {
            // Reads the capacity rows of one routing node and evaluates each row's costing formula
            // into a CostingData. The field bMultipleWorkCenter, set by the caller for the current
            // node, decides whether the qty variable is capped by the row's allocated quantity.
            ArrayList praOutput = new ArrayList();

            CostingData objCstData = null;
            CFormula objFormula = null;
            double dVal0, dVal1, dVal2, dVal3, dVal4, dVal5, dVal6, dResult, dBaseQty, dWorkQty;

            string strFormula = "";
            string[] arrResult = null;
            // Opens its own database from the company id instead of sharing the caller's
            // connection object.
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;
            IDataReader dr = null;

            try
            {
                // To include moulds in capacity check
                string strSql;
                // With a work center, rows come from the node's detail lines for that work center,
                // joined with the node's own work-center row when that work center has no detail
                // line. Without one only the top row is taken, ranked so a detail line (position
                // 2) wins over the node row (position 1).
                if (iWorkCenterId > 0)
                {
                    strSql = String.Format(@"select * from (
                                                  select Distinct  d.iWorkCenterId,isnull(c.iCostCenter,0) CostCenter, isnull(c.iCapcity,0) Capacity, 
                                                  isnull(c.sCostingFormula, '0') Formula, isnull(d.fBaseQty, 0) BaseQty,isnull(d.fStdVal0, 0) Val0,
                                                  isnull(d.fStdVal1,0) Val1, isnull(d.fStdVal2,0) Val2, isnull(d.fStdVal3,0) Val3, isnull(d.fStdVal4,0) Val4, 
                                                  isnull(d.fStdVal5,0) Val5,isnull(d.fStdVal6,0) Val6,isnull(iCostingAccount,0)[iCostingAccount],alloc.fQty, CAP.iCapacityCategory,isnull(alloc.iMoldId,0) iMoldId from mMRP_RoutingNodes a 
                                                  join tMrp_ProdOrder{3}  b  with(readuncommitted) on a.iHeaderId = b.iRoutingID 
                                                  join mMRP_RoutingNodesDetails d  with(readuncommitted) on a.iBodyId = d.iBodyId 
                                                  join tMrp_AllocDetails{3} alloc on alloc.iScheduleId=b.iScheduleID and alloc.iWorkCenter= d.iWorkCenterId and alloc.iNodeNo=a.iNodeSeq
                                                  join muMrp_WorkCenter_Capacity_Details c on d.iWorkCenterId = c.iMasterId
                                                  INNER JOIN  muMrp_Capacity CAP ON CAP.iMasterId=c.iCapcity 
                                                  where b.iProdOrderId = {0} and a.iBodyId = {1} and d.iWorkcenterId={2}
                                                  Union  
                                                  select a.iWorkCenterId,isnull(c.iCostCenter,0) CostCenter, isnull(c.iCapcity,0) Capacity, 
                                                  isnull(c.sCostingFormula, '0') Formula, isnull(fBaseQty, 0) BaseQty,isnull(fStdVal0, 0) Val0,
                                                  isnull(fStdVal1,0) Val1, isnull(fStdVal2,0) Val2, isnull(fStdVal3,0) Val3, isnull(fStdVal4,0) Val4, 
                                                  isnull(fStdVal5,0) Val5,isnull(fStdVal6,0) Val6,isnull(iCostingAccount,0)[iCostingAccount],alloc.fQty, CAP.iCapacityCategory,isnull(alloc.iMoldId,0) iMoldId  from mMRP_RoutingNodes a 
                                                  join tMrp_ProdOrder{3}  b  with(readuncommitted) on a.iHeaderId = b.iRoutingID join muMrp_WorkCenter_Capacity_Details c on 
                                                  a.iWorkCenterId = c.iMasterId
                                                  join tMrp_AllocDetails{3} alloc on alloc.iScheduleId=b.iScheduleID and alloc.iWorkCenter= a.iWorkCenterId and alloc.iNodeNo=a.iNodeSeq
												  join mMrp_WorkCenter E On E.iMasterId=c.iMasterId 
                                                  inner join muMrp_WorkCenter on E.iMasterId=muMrp_WorkCenter.iMasterId
                                                  inner join mMrp_WorkCenterTreeDetails on  mMrp_WorkCenterTreeDetails.iMasterId=muMrp_WorkCenter.iMasterId 
                                                  and mMrp_WorkCenterTreeDetails.iTreeId=0 And iStatus < 5
	                                              INNER JOIN  muMrp_Capacity CAP ON CAP.iMasterId=c.iCapcity
	                                              where b.iProdOrderId ={0} and a.iBodyId = {1} and E.bGroup=0 and a.iWorkcenterId={2} 

                                                And (a.iWorkcenterId not in (select  d.iWorkCenterId from mMRP_RoutingNodes a 
                                                join tMrp_ProdOrder_0  b  with(readuncommitted) on a.iHeaderId = b.iRoutingID 
                                                join mMRP_RoutingNodesDetails d  with(readuncommitted) on a.iBodyId = d.iBodyId 
                                                join muMrp_WorkCenter_Capacity_Details c on d.iWorkCenterId = c.iMasterId
                                                where b.iProdOrderId = {0} and a.iBodyId = {1} and d.iWorkcenterId={2}))
	                                              ) as #temp ", iProdOrder, iNode, iWorkCenterId, FConvert.GetSuffix(iCompanyId));
                }
                else
                {
                    strSql = String.Format(@" select Top 1  * from (
                                                  select distinct d.iWorkCenterId,isnull(c.iCostCenter,0) CostCenter, isnull(c.iCapcity,0) Capacity, 
                                                  isnull(c.sCostingFormula, '0') Formula, isnull(d.fBaseQty, 0) BaseQty,isnull(d.fStdVal0, 0) Val0,
                                                  isnull(d.fStdVal1,0) Val1, isnull(d.fStdVal2,0) Val2, isnull(d.fStdVal3,0) Val3, isnull(d.fStdVal4,0) Val4, 
                                                  isnull(d.fStdVal5,0) Val5,isnull(d.fStdVal6,0) Val6,isnull(iCostingAccount,0)[iCostingAccount],alloc.fQty,CAP.iCapacityCategory,isnull(alloc.iMoldId,0) iMoldId,2 iPosition   from mMRP_RoutingNodes a 
                                                  join tMrp_ProdOrder{2}  b  with(readuncommitted) on a.iHeaderId = b.iRoutingID 
                                                  join mMRP_RoutingNodesDetails d  with(readuncommitted) on a.iBodyId = d.iBodyId 
                                                  join tMrp_AllocDetails{2} alloc on alloc.iScheduleId=b.iScheduleID and alloc.iWorkCenter= d.iWorkCenterId and alloc.iNodeNo=a.iNodeSeq
                                                  join muMrp_WorkCenter_Capacity_Details c on d.iWorkCenterId = c.iMasterId
                                                  INNER JOIN  muMrp_Capacity CAP ON CAP.iMasterId=c.iCapcity 
                                                  where b.iProdOrderId = {0} and a.iBodyId = {1} 
                                                  Union  
                                                  select a.iWorkCenterId,isnull(c.iCostCenter,0) CostCenter, isnull(c.iCapcity,0) Capacity, 
                                                  isnull(c.sCostingFormula, '0') Formula, isnull(fBaseQty, 0) BaseQty,isnull(fStdVal0, 0) Val0,
                                                  isnull(fStdVal1,0) Val1, isnull(fStdVal2,0) Val2, isnull(fStdVal3,0) Val3, isnull(fStdVal4,0) Val4, 
                                                  isnull(fStdVal5,0) Val5,isnull(fStdVal6,0) Val6,isnull(iCostingAccount,0)[iCostingAccount],alloc.fQty,CAP.iCapacityCategory,isnull(alloc.iMoldId,0) iMoldId,1 iPosition  from mMRP_RoutingNodes a 
                                                  join tMrp_ProdOrder{2}  b  with(readuncommitted) on a.iHeaderId = b.iRoutingID join muMrp_WorkCenter_Capacity_Details c on 
                                                  a.iWorkCenterId = c.iMasterId
                                                  join tMrp_AllocDetails{2} alloc on alloc.iScheduleId=b.iScheduleID and alloc.iWorkCenter= a.iWorkCenterId and alloc.iNodeNo=a.iNodeSeq
                                                  join mMrp_WorkCenter E On E.iMasterId=c.iMasterId                                                   
                                                  inner join muMrp_WorkCenter on E.iMasterId=muMrp_WorkCenter.iMasterId
                                                  inner join mMrp_WorkCenterTreeDetails on  mMrp_WorkCenterTreeDetails.iMasterId=muMrp_WorkCenter.iMasterId
                                                  and mMrp_WorkCenterTreeDetails.iTreeId=0 And iStatus < 5
                                                  INNER JOIN  muMrp_Capacity CAP ON CAP.iMasterId=c.iCapcity
												   where b.iProdOrderId = {0} and a.iBodyId = {1} and E.bGroup=0
												   ) as #temp Order by iPosition desc", iProdOrder, iNode, FConvert.GetSuffix(iCompanyId));
                }

                cmd = db.GetSqlStringCommand(strSql);
                cmd.CommandTimeout = 0;
                dr = db.ExecuteReader(cmd);

                while (dr.Read())
                {
                    objCstData = new CostingData();
                    objCstData.iCostCenter = Convert.ToInt32(dr["CostCenter"]);
                    objCstData.iWorkCenter = Convert.ToInt32(dr["iWorkCenterId"]);
                    objCstData.iCapacity = Convert.ToInt32(dr["Capacity"]);
                    objCstData.iCostAccount = Convert.ToInt32(dr["iCostingAccount"]);
                    objCstData.iCapacityCatogeory = Convert.ToInt32(dr["iCapacityCategory"]);
                    objCstData.iMoldId = Convert.ToInt32(dr["iMoldId"]);
                    double dWorkCQty = Convert.ToDouble(dr["fQty"]);
                    objCstData.fQty = dWorkCQty;
                    strFormula = Convert.ToString(dr["Formula"]);
                    // A row with an empty formula is kept with value 0 and non-static, so it still
                    // yields a cost-account row in the caller's arrCost.
                    if (strFormula == string.Empty)
                    {
                        objCstData.bStaticValue = false;
                        objCstData.dValue = 0;
                        praOutput.Add(objCstData);
                    }
                    else
                    {
                        dBaseQty = Convert.ToDouble(dr["BaseQty"]);
                        dVal0 = Convert.ToDouble(dr["Val0"]);
                        dVal1 = Convert.ToDouble(dr["Val1"]);
                        dVal2 = Convert.ToDouble(dr["Val2"]);
                        dVal3 = Convert.ToDouble(dr["Val3"]);
                        dVal4 = Convert.ToDouble(dr["Val4"]);
                        dVal5 = Convert.ToDouble(dr["Val5"]);
                        dVal6 = Convert.ToDouble(dr["Val6"]);
                        objFormula = new CFormula();
                        // Formula variables: sta to stg carry the seven standard values, bqty the
                        // base quantity, qty the quantity and span the node duration.
                        objFormula.AddVar("sta", dVal0);
                        objFormula.AddVar("stb", dVal1);
                        objFormula.AddVar("stc", dVal2);
                        objFormula.AddVar("std", dVal3);
                        objFormula.AddVar("ste", dVal4);
                        objFormula.AddVar("stf", dVal5);
                        objFormula.AddVar("stg", dVal6);
                        objFormula.AddVar("bqty", dBaseQty);
                        // qty is the caller's quantity, capped by the row's allocated quantity
                        // when the node has several work centers, so 110 with 80 allocated gives
                        // 80; the row's fQty takes the same value.
                        objFormula.AddVar("qty", !bMultipleWorkCenter ? dQty : (dWorkCQty < dQty ? dWorkCQty : dQty));
                        objCstData.fQty = !bMultipleWorkCenter ? dQty : (dWorkCQty < dQty ? dWorkCQty : dQty);
                        objFormula.AddVar("span", dDuration);
                        // For a molded row, the mold tab table is found from the preferences' mold
                        // tag and queried dynamically for Cavity and CycleTime; moldcap is (60 /
                        // CycleTime) × Cavity × 60, so cycle time 30 with cavity 4 gives 480.
                        if (objCstData.iMoldId > 0)
                        {
                            strSql = string.Format(@"declare @sMoldProductTabTableName varchar(1000) = ''
                        select  @sMoldProductTabTableName = sTableName from cCore_MasterTabs
                        inner join cCore_MasterTables on cCore_MasterTables.iTabId = cCore_MasterTabs.iTabId
                        where iMasterId = (Select iMoldTag from cMRP_Preferences) and iTabType = 0 and iTabSequence != 0
                        print @sMoldProductTabTableName
                        declare @Query varchar(max) = ''
                        set @Query = 'select Cavity,CycleTime from ' + @sMoldProductTabTableName + ' where iMasterId={0}'
                        exec(@Query)", objCstData.iMoldId);
                            IDataReader dr1 = db.ExecuteReader(CommandType.Text, strSql);
                            if (dr1.Read())
                                objFormula.AddVar("moldcap", Convert.ToDouble((60d / Convert.ToDouble(dr1["CycleTime"])) * Convert.ToDouble(dr1["Cavity"])) * 60);
                            dr1.Close();
                        }

                        // Extra header fields become variables under their own names, fields of
                        // type 4 as 0 and the rest converted to double; body fields are handled
                        // the same way but only those of this order.
                        if (lstExtraHeaderFields != null && lstExtraHeaderFields.Count > 0)
                        {
                            for (int b = 0; b < lstExtraHeaderFields.Count; b++)
                            {
                                if (lstExtraHeaderFields[b].FieldType == 4)
                                {
                                    objFormula.AddVar(lstExtraHeaderFields[b].VariableName, 0);
                                }
                                else
                                {
                                    objFormula.AddVar(lstExtraHeaderFields[b].VariableName, Convert.ToDouble(lstExtraHeaderFields[b].ExtraFieldValue));
                                }
                            }
                        }
                        if (lstExtraBodyFields != null && lstExtraBodyFields.Count > 0)
                        {
                            var extCapFld = lstExtraBodyFields.Where(s => s.ProductionOrderId == iProdOrder).ToList();
                            if (extCapFld.Count > 0)
                            {
                                for (int b = 0; b < extCapFld.Count; b++)
                                {
                                    if (extCapFld[b].FieldType == 4)
                                    {
                                        objFormula.AddVar(extCapFld[b].VariableName, 0);
                                    }
                                    else
                                    {
                                        objFormula.AddVar(extCapFld[b].VariableName, Convert.ToDouble(extCapFld[b].ExtraFieldValue));
                                    }
                                }
                            }
                        }
                        // The formula object reports whether the value is static, and the second
                        // result element is the cost.
                        arrResult = objFormula.Result(strFormula);
                        objCstData.bStaticValue = objFormula.bStaticValue;
                        objCstData.dValue = Convert.ToDouble(arrResult[1]);
                        if (objFormula.bStaticValue && objCstData.dValue > 0)
                        {
                            objCstData.dValue = !bStatus
                                && !objCstData.bStaticValue ? objCstData.dValue / dPlannedQuantity * dQty : objCstData.dValue;
                        }
                        praOutput.Add(objCstData);
                    }
                }
                if (dr != null) dr.Close();
            }
            catch (Exception)
            {
                // Any failure discards every row read so far, so the caller gets an empty array
                // rather than a partial one.
                praOutput.Clear();
            }
            CostingData[] costingdata = (CostingData[])praOutput.ToArray(typeof(CostingData));
            return costingdata;
        }


        /// <summary>
        /// Returns a raw-material cost for a receipt quantity from the order's vouchers of two
        /// fixed types: per voucher header the production size is averaged and the gross amounts
        /// summed, then gross total over size total is multiplied by dSizeReceipt, so size 200,
        /// gross 5000 and receipt 40 give 1000. The database must already be open; ProductCosting
        /// passes the one ProductProcessCosting opened.
        /// </summary>
        public decimal RMCost(decimal dSizeReceipt, long iProdOrderNo, ref Database db, int iCompanyId)
        {
            decimal dInput = 0;
            decimal dOutput = 0;
            string strSql = string.Format(@"select sum(fProdSize), sum(mGross) from
                            (
	                            select a.iHeaderId, avg(b.fProdSize) fProdSize, sum(mGross) mGross from tCore_Header{0} a join tCore_Header_2{1} b 
                                on a.iHeaderId = b.iHeaderId
                                join tCore_Data{2} c on a.iHeaderId = c.iHeaderId
                                join tCore_Indta{3} d on c.iBodyId = d.iBodyId
                                where iVoucherType in ({4},{5}) and b.iProdOrderId = {6}
                                group by a.iHeaderId
                            )data", FConvert.GetSuffix(iCompanyId),FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId),FConvert.GetSuffix(iCompanyId),6656, 6912, iProdOrderNo);
            IDataReader dr = db.ExecuteReader(CommandType.Text, strSql);
            // No matching vouchers give NULL sums, and a NULL gross sum leaves the result 0.
            if (dr.Read())
            {
                object tmp = dr[0];
                if (tmp != DBNull.Value)
                    dInput =Convert.ToDecimal(tmp);
                tmp = dr[1];
                if (tmp != DBNull.Value)
                {
                    dOutput = Convert.ToDecimal(tmp);
                    dOutput = dOutput / dInput * dSizeReceipt;
                }
            }
            dr.Close();
            return dOutput;
        }

        /// <summary>
        /// Creates a combined BOM for a product master when the product asks for one; other master
        /// types return false straight away. Errors are logged to strLogFile and reported as false.
        /// </summary>
        public bool SaveCombinedBOM(int MasterType,int iMasterId, int iCompanyId)
        {
            bool bRetVal = false;
            try
            {
                if (MasterType == (int)FormDocumentType.Product)
                {
                    string strName = string.Empty;
                    DbCommand cmd = null;
                    Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                    string strSql = string.Empty;

                    // Reads the product's BOM and three packing templates, its code, base unit,
                    // BOM-consider quantity, pack size and create-BOM flag; missing values default
                    // to 1, 0 and 0.
                    strSql = string.Format(@"select  iBOMTemplate,iPackingTemplate1,iPackingTemplate2,iPackingTemplate3,
                    sCode,iDefaultBaseUnit,isnull(dBOMConsiderQty,1) dBOMConsiderQty,isnull(dPackSize,0) dPackSize,isnull(bCreateBOM,0) bCreateBOM  from vmCore_Product where iMasterId={0}", iMasterId);
                    cmd = db.GetSqlStringCommand(strSql);
                    cmd.CommandTimeout = 0;
                    IDataReader dr = db.ExecuteReader(cmd);

                    int iProductId = 0;
                    int iOutPutID = 0;
                    int iBaseUnitId = 0;
                    decimal dToQty = 0;
                    bool bBOMChecked = false;
                    List<IdNamePair> lstTemplates = new List<IdNamePair>();
                    if (dr.Read())
                    {
                        // Each template becomes an IdNamePair whose Tag is the quantity to take
                        // from it: BOM-consider quantity for the BOM template and second packing
                        // template, pack size for the first, 1 for the third; a stored 0 becomes
                        // 1.
                        lstTemplates.Add(new IdNamePair() { ID = Convert.ToInt32(dr["iBOMTemplate"]), Tag = Convert.ToDecimal(dr["dBOMConsiderQty"]) == 0 ? 1 : Convert.ToDecimal(dr["dBOMConsiderQty"]) });
                        lstTemplates.Add(new IdNamePair() { ID = Convert.ToInt32(dr["iPackingTemplate1"]), Tag = Convert.ToDecimal(dr["dPackSize"]) == 0 ? 1 : Convert.ToDecimal(dr["dPackSize"]) });
                        lstTemplates.Add(new IdNamePair() { ID = Convert.ToInt32(dr["iPackingTemplate2"]), Tag = Convert.ToDecimal(dr["dBOMConsiderQty"]) == 0 ? 1 : Convert.ToDecimal(dr["dBOMConsiderQty"]) });
                        lstTemplates.Add(new IdNamePair() { ID = Convert.ToInt32(dr["iPackingTemplate3"]), Tag = 1 });
                        // The BOM is named after the product code, e.g. code P100 gives "P100
                        // BOM", and that name is also the code checked for duplicates.
                        strName = Convert.ToString(dr["sCode"]) + " BOM";
                        iBaseUnitId = Convert.ToInt32(dr["iDefaultBaseUnit"]);
                        bBOMChecked = Convert.ToBoolean(dr["bCreateBOM"]);
                    }
                    dr.Close();
                    if (dToQty == 0)
                    {
                        dToQty = 1;
                    }

                    // iProductId and iOutPutID stay 0, so whether a BOM is made rests on the
                    // template list having rows and the create-BOM flag; with no product row the
                    // list is empty and false comes back.
                    if ((iProductId > 0 && iOutPutID > 0 || lstTemplates != null && lstTemplates.Count > 0) && bBOMChecked)
                    {
                        // Any BOM header with this code whose status is not 5 blocks creation; the
                        // name goes in as a parameter rather than into the SQL text.
                        strSql = @"if exists (select * from mMRP_BomHeader where sCode=@sCode and iStatus<>5)
					                                    select 1  else select 0";
                        cmd = db.GetSqlStringCommand(strSql);
                        SqlParameter dbParm1 = new SqlParameter();
                        dbParm1.DbType = DbType.String;
                        dbParm1.ParameterName = "@sCode";
                        dbParm1.Value = strName;
                        cmd.Parameters.Add(dbParm1);
                        cmd.CommandTimeout = 0;
                        bool bBOMExists = Convert.ToBoolean(db.ExecuteScalar(cmd));

                        int itemp = -1;

                        if (!bBOMExists)
                        {
                            // The product itself is the output product, 0 is passed as creator,
                            // and any positive affected-row count counts as success.
                            itemp = SaveCombinedBillofMaterial(strName, iMasterId, iBaseUnitId, iProductId, iOutPutID, new FDateTime().NowLong(MRPGlobal.m_objCalType), 0, iCompanyId, 1, 1, 1, lstTemplates);
                            if (itemp > 0)
                            {
                                bRetVal = true;
                            }
                        }
                        return bRetVal;
                    }
                    else
                    {
                        return bRetVal;
                    }
                }
                return bRetVal;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        private int SaveCombinedBillofMaterial(string strBOMname, int iCombineOutPutProductId,int iUnitId, int iVarientId1, int iVarientId2, long iCreatedDate, int iCreatedBy, int iCompanyId, decimal dCombineOutputQuantity = 1,
                                                        decimal dQuantity1 = 1, decimal dQuantity2 = 1,List<IdNamePair> lstTemplates = null)
        {
           
            try
            {
                string strSql = string.Empty;
                System.Data.Common.DbCommand cmd = null;
                Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery = string.Empty;
                int iCurrentDate =0;
                // iCurrentDate is 0 here, so the header's from and to dates are written as 0.
                strQuery = GetCombinedBillofMaterial(strBOMname, iCombineOutPutProductId, iUnitId,  lstTemplates,iCreatedDate, iCreatedBy, iCurrentDate, iCompanyId, dCombineOutputQuantity);
                cmd = db.GetSqlStringCommand(strQuery);
                db.AddInParameter(cmd, "@sBOMName", DbType.String, strBOMname);
                cmd.CommandTimeout = 0; 
                int iResult = Convert.ToInt32(db.ExecuteNonQuery(cmd));
                return iResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message); 
                return 0;
            }
        }
        private string GetCombinedBillofMaterial(string strBOMname, int iCombineOutPutProductId, int iUnitId, List<IdNamePair> lstVarientData, long iCreatedDate, int iCreatedBy, int iCurrentDate, int iCompanyId, decimal dCombineOutputQuantity)
        {            
                        string strSql = string.Format("insert into #VarientDetails_Temp (iVariantId, dVarientQuantity) values");
                        decimal iQty = 0;
                        for (int i = 0; i < lstVarientData.Count; i++)
                        {
                            iQty = Convert.ToDecimal(lstVarientData[i].Tag);
                            // Pairs are joined with commas, so templates (12, 2) and (15, 1) give
                            // values(12, 2),(15, 1); a quantity of 0 or less becomes 1, and
                            // template ids of 0 are included too.
                            strSql += String.Format(
                              @"{0}({1}, {2})", (i != 0 ? "," : ""), lstVarientData[i].ID, iQty <= 0 ? 1 : iQty);
                        }
           
            // Every quantity the batch writes into the BOM body is rounded to this number of
            // decimals.
            int iNoOfDecimalsInQuantity = MRPGlobal.GetNoOfDecimalsInQuantity(iCompanyId);

            string strQuery = string.Empty;
                        // The batch inserts the header and a default variant, taking their ids
                        // from @@IDENTITY, then scales each template variant's input lines by the
                        // wanted quantity over that variant's main-output quantity: wanting 2 from
                        // a variant making 4 halves the inputs, 10 becoming 5. A variant with no
                        // main-output row divides by 1. Scaled inputs are summed per product under
                        // one main-output line, and the product's replenishment BOM points at the
                        // new variant.
                        strQuery = string.Format(@"
                                        declare @NewBOMName nvarchar(max) = @sBOMName,
                                        @iNewBOMOutputProductId int = {1}, @iNewBOMOutputQuantity DECIMAL(20,9) = {2},
                                        @iCurrentDateTime bigint = {3}, @iUserId int = {4}, @iCurrentDate int = {5},
                                        @iNoOfDecimalsInQuantity int = {6}

                                --declare @NewBOMName nvarchar(max) = 'New Combined BOM',
                                --		@iNewBOMOutputProductId int = 2018, @iNewBOMOutputQuantity decimal(18,6) = 2.000000,
                                --		@iCurrentDateTime bigint = 17343482362347, @iUserId int = 1, @iCurrentDate int = 132320269,
                                --		@iNoOfDecimalsInQuantity int = 2


                                Create table #VarientDetails_Temp (iVariantId int,dVarientQuantity decimal(18,6))
                                {7}

                                declare @iNewBOMId int, @iNewVarientId int

                                insert into mMRP_BomHeader(sName,sCode,sDescription,bDefault,iType,iSize,iStatus,iFrom,iTo,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate) values 
                                (@NewBOMName,@NewBOMName,'',1,0,1,1,@iCurrentDate,@iCurrentDate,@iUserId,@iUserId,@iCurrentDateTime,@iCurrentDateTime)
                                set @iNewBOMId = @@IDENTITY

                                insert into mMRP_BomVariantHeader(sName,bDefault,iStatus,iBomId) values ('Default',0,1,@iNewBOMId)
                                set @iNewVarientId = @@IDENTITY

                                Create table #mMRP_BOMBody_Temp (iVariantId int,iProductId int,fQty DECIMAL(20,9),fQty2 DECIMAL(20,9),iUnit int,dScrapPerc  DECIMAL(20,9),iProcureType tinyint,
                                sDescription nvarchar(max),iAlternateOf int,bInput bit,dTrailScrapPerc DECIMAL(20,9),dTolerancePerc  DECIMAL(20,9),bFixedQty bit,
                                bRoundOff bit,iScrapType tinyint,bMainOutPut bit,bDonotIncludeInCosting bit,fRate DECIMAL(20,9), dCostPercentage DECIMAL(20,9),fTolerence DECIMAL(20,9))


                                WHILE EXISTS (SELECT iVariantId FROM #VarientDetails_Temp)
                                BEGIN

	                                declare @iVarientId int = 8038, @dVarientQuantity decimal(18,6) = 0.000000,
	                                @dVarientFraction DECIMAL(20,9) = 1, @dVarientOutputQuantity DECIMAL(20,9) = 1

                                    SELECT TOP 1 @iVarientId = iVariantId, @dVarientQuantity = dVarientQuantity FROM #VarientDetails_Temp

	                                select @dVarientOutputQuantity = fqty from mMRP_BOMBody where iVariantId=@iVarientId and bMainOutPut = 1

	                                set @dVarientFraction = @dVarientQuantity / @dVarientOutputQuantity

	                                Insert into #mMRP_BOMBody_Temp (iVariantId,iProductId,fQty,fQty2,iUnit,dScrapPerc,iProcureType,sDescription,iAlternateOf ,bInput ,dTrailScrapPerc,dTolerancePerc,
	                                bFixedQty ,bRoundOff ,iScrapType ,bMainOutPut ,bDonotIncludeInCosting ,fRate , dCostPercentage,fTolerence )
	                                select @iNewVarientId,iProductId,(fQty*@dVarientFraction)fQty,(fQty2*@dVarientFraction)fQty2,iUnit,dScrapPerc,iProcureType,sDescription,iAlternateOf,bInput,
	                                dTrailScrapPerc,dTolerancePerc,bFixedQty,bRoundOff,iScrapType,bMainOutPut,bDonotIncludeInCosting,fRate,dCostPercentage,fTolerence from mMRP_BOMBody where iVariantId=@iVarientId and bInput = 1

                                    DELETE TOP (1) FROM #VarientDetails_Temp -- WHERE iVariantId = @iVarientId
                                END

                                Insert into mMRP_BOMBody (iVariantId,iProductId,fQty,fQty2,iUnit,dScrapPerc,iProcureType,sDescription,iAlternateOf ,bInput ,dTrailScrapPerc,dTolerancePerc,
                                bFixedQty ,bRoundOff ,iScrapType ,bMainOutPut ,bDonotIncludeInCosting ,fRate ,dCostPercentage,fTolerence ) values
                                (@iNewVarientId,@iNewBOMOutputProductId,ROUND(@iNewBOMOutputQuantity, @iNoOfDecimalsInQuantity),ROUND(@iNewBOMOutputQuantity, @iNoOfDecimalsInQuantity),0,0,0,'',-1,0,0,0,0,0,0,1,0,0,100,0)

                                Insert into mMRP_BOMBody (iVariantId,iProductId,fQty,fQty2,iUnit,dScrapPerc,iProcureType,sDescription,iAlternateOf ,bInput ,dTrailScrapPerc,dTolerancePerc,
                                bFixedQty ,bRoundOff ,iScrapType ,bMainOutPut ,bDonotIncludeInCosting ,fRate,dCostPercentage ,fTolerence )
                                select iVariantId,iProductId,ROUND(sum(fQty), @iNoOfDecimalsInQuantity)  ,ROUND(sum(fQty2), @iNoOfDecimalsInQuantity)  ,max(iUnit),max(dScrapPerc),max(iProcureType),'' sDescription,max(iAlternateOf) ,1 bInput,max(dTrailScrapPerc),
                                max(dTolerancePerc), MAX(CAST(bFixedQty AS tinyint)),MAX(CAST(bRoundOff AS tinyint)),max(iScrapType) ,0 bMainOutPut ,MAX(CAST(bDonotIncludeInCosting AS tinyint)), max(fRate) ,
                                MAX(dCostPercentage),max(fTolerence)  from #mMRP_BOMBody_Temp 
                                group by iProductId,iVariantId

                                update muCore_Product_Replenishment set iBOM=@iNewVarientId where iMasterId= @iNewBOMOutputProductId

                                drop table #mMRP_BOMBody_Temp
                                drop table #VarientDetails_Temp
                                ", strBOMname, iCombineOutPutProductId, dCombineOutputQuantity, iCreatedDate, iCreatedBy, iCurrentDate, iNoOfDecimalsInQuantity, strSql);
            return strQuery;
        }
    }
}
