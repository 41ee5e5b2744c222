/*
 * Computes the production cost of a receipt against a production order or job order, and writes it
 * to the costing tables inside the caller's transaction. ProductCostingNew first runs the batch
 * built by GetNodesQuery, which returns the routing nodes in the costed process hierarchy and the
 * issues booked against them. It then walks those nodes in the order they are returned. For each
 * node it totals capacity cost and input material cost, and turns them into a per-unit rate for
 * each routing output. It then deletes that node's cost rows that no WIP header references and
 * inserts fresh tMRP_MaterialCost rows with their PRT, warehouse, input and capacity child rows.
 * Results also go back through arrCost, strCostIds, strCapCostIds and the arrOutput,
 * capacityCostingData and arrDetailPrices properties; lstBiProducts must be set before the call
 * because its Count is read for every output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using DravaTra.DataStructs;
using Focus.MRP.DataStructs;
using System.Xml.Serialization;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.Masters.BL;
using Focus.QC.BL;

namespace DravaTra.BL
{
    /// <summary>
    /// Costing based on Receipt
    /// </summary>
    public class MRPCosting
    {
        #region Properties

        // Properties used to return costing data of Variants as well.        
        public List<RFPBody> lstBiProducts { get; set; }

        /// <summary>
        /// Filled only at the end of a call made with bDetailCosting true. It holds one entry per
        /// selected costing category, with the summed value of the capacity and overhead rows
        /// mapped to it.
        /// </summary>
        public DetailPricesMaster[] arrDetailPrices { get; set; }



        #endregion
        /// <summary>
        /// Replaced with a new list at the start of each node's output pass. After the call it
        /// holds the rate elements of the last node processed, one per routing output row that was
        /// read.
        /// </summary>
        public ArrayList arrOutput { get; set; }
        /// <summary>
        /// Set during detail costing to the same list object as the method's capacity rows. By then
        /// each row is rescaled to the receipt quantity and an overhead row with category -1 is
        /// inserted at index 0.
        /// </summary>
        public List<CapacityCostingData> capacityCostingData { get; set; }
        /// <summary>
        /// When true, single-node work-center-wise posting charges the full issued quantity of each
        /// input. When false, that quantity is first scaled by the released share of the work
        /// center's planned quantity.
        /// </summary>
        public bool m_bFromBackFlush { get; set; } = false;

        /// <summary>
        /// Recomputed for every node from the allocation count query. It is a field, not a local,
        /// so any read after the node loop sees the value of the last node.
        /// </summary>
        private bool bMultipleWorkCenter = false;

        /// <summary>
        /// Calc. Cost of Products
        /// </summary>
        /// <param name="bd">CostingReceipt</param>
        /// <param name="bJobOrder">Is Job Order Costing</param>
        /// <param name="Trans">Current Transaction Object</param>
        /// <param name="db">Current Database Object</param>
        /// <param name="iJobOrderId">Job OrderId</param>
        /// <returns>Accumulated node cost of the job order</returns>
        public double ProductCostingNew(Costing bd, bool bJobOrder, int iJobOrderId, ref Database db, ref DbTransaction Trans, System.Collections.ArrayList arrCost, bool PostReceiptWorkCenterwise, int iWorkcenterId, int iProcessId, ref string strCostIds, List<TotalPlannedDetailsAtThisLevel> lstAlreadyReceivedDetails, ref string strCapCostIds, List<DetailCosting> lstDetailCosting, int iCompanyId, bool bDetailCosting = false)
        {
            #region Variable Declarations

            // Cleared here and rebuilt as a comma-terminated list of tMRP_CapacityCost identities.
            // strCostIds is not cleared, so material cost ids are appended to whatever the caller
            // passed in.
            strCapCostIds = "";

            // Stays false for the whole call. This makes the WIP status be reset to 0 for each
            // node before the routing output check below.
            bool m_bForWip = false;

            DbCommand cmdNode = null;
            IDataReader reader = null;
            // arrNodes stays empty here. arrIssues holds the issue rows of the batch's second
            // result set, and arrIssuesMain grows with every input-cost read and is never cleared
            // during the call.
            ArrayList arrNodes = new ArrayList();
            ArrayList arrIssues = new ArrayList();
            ArrayList arrScrap = new ArrayList();
            ArrayList arrIssuesMain = new ArrayList();
            // strNodes collects the node ids seen since the last successful cost write, followed
            // by commas. strOldProcess collects nodes that have routing outputs but produced no
            // cost rows, so that later input queries can leave their issues out.
            string strNodes = string.Empty, strSql;
            string strOldProcess = string.Empty;

            int i = 0, j = 0;
            int iWorkCenterId = 0, iCostingAccount = 0;
            double dFactorNodeCost = 0.0;
            int iNode = 0, iCnt = 0;
            double dDuration = 0.0, dQty = 0.0, dHeaderCost = 0.0, dInhouseCost = 0.0, dQtyProduced = 0.0;
            // dLastQty starts at 1 so that it is a usable quantity even when no output branch
            // assigns it.
            double dOutputQuantity = 0.0, dInputsCost = 0.0, dConvFact = 0.0, dLastQty = 1.0;
            CostingData[] arrCapCost = null;

            List<CapacityCostingData> lstCapCosting = new List<CapacityCostingData>();
            CFormula cPreProd = null;
            IdRateQtyReceipt storageElement = null;
            IdRateQtyReceipt issueElement = null;
            IdRateQtyReceipt storageCalcElement;
            // Per-node cost summaries, used only when the hierarchy has more than one node. In
            // that case the later output rate is built from these entries instead of from
            // dFactorNodeCost.
            List<costingstruct> lstCost = new List<costingstruct>();
            double dConstVal = 0.0;
            string strEle = "";
            int iEleIdx = 1;
            int iWIPOutputType = 0;
            double dPerc = 0.0;
            byte iWipStatus = 0;
            string[] rVal = null;
            ProductRates prod = null;
            string strCosting = String.Empty;


            IdRateQtyReceipt arrCostRec;
            string strCostids = null;
            StringBuilder strSqlCost = null;
            double dTotalProductCost = 0.0;
            List<int> lstCap = new List<int>();

            // isStaticCost ends up holding the static flag of the last capacity read for a node.
            // isMutipleNodeForCost, once set true, stays true for the rest of the call.
            bool isStaticCost = false;
            bool isCapacitySingleWC = false;
            bool isMutipleNodeForCost = false;
            #endregion

            string strBodyQueryNew = "";                      // get nodes for the whole process following this process
            try
            {
                // The batch returns two result sets: first one row per node in the process
                // hierarchy, then the issue lines for those nodes. For a job order the second set
                // comes from issue batches instead.
                strBodyQueryNew = GetNodesQuery(bd, iJobOrderId, iCompanyId);
                cmdNode = db.GetSqlStringCommand(strBodyQueryNew);
                // A CommandTimeout of 0 tells ADO.NET to wait without limit. Every query in this
                // method sets it this way, because costing batches can run long.
                cmdNode.CommandTimeout = 0;
                // This reader is opened without Trans. The batch itself sets READ UNCOMMITTED, so
                // it also sees rows that other sessions have not committed.
                reader = (IDataReader)db.ExecuteReader(cmdNode);
                var arrIds = new List<IdRateQty>();
                var arrNodeDetails = new List<NodeDetails>();
                // All rows carry the same dCapacityQty. The batch selects it from the variable
                // @dIssueQty, which holds the value left by the last loop step, or 1 when that is
                // null.
                while (reader.Read())
                {
                    var nodeDetail = new NodeDetails();
                    nodeDetail.iNodeId = Convert.ToInt32(reader["iNodeId"]);
                    nodeDetail.dDuration = Convert.ToDecimal(reader["dDuration"]);
                    nodeDetail.dQty = Convert.ToDecimal(reader["dQty"]);
                    nodeDetail.dRate = Convert.ToDecimal(reader["dRate"]);
                    nodeDetail.dIssueQty = Convert.ToDecimal(reader["dCapacityQty"]);
                    nodeDetail.iWorkCenterId = Convert.ToInt32(reader["iWorkCenterId"]);
                    nodeDetail.iCostingAccount = Convert.ToInt32(reader["iCostingAccount"]);
                    arrNodeDetails.Add(nodeDetail);
                }
                // Each issue row records its sub-process in iProcess. Input costing later matches
                // an issue to a node by product and by this sub-process.
                if (reader.NextResult())
                {
                    while (reader.Read())
                    {
                        storageElement = new IdRateQtyReceipt();
                        storageElement.iProductId = Convert.ToInt32(reader["iProductId"]);
                        storageElement.dQuantity = Convert.ToDouble(reader["Issue Qty"]);
                        storageElement.dRate = Convert.ToDecimal(reader["Rate"]);
                        storageElement.iProcess = Convert.ToInt32(reader["iSubProcess"]);
                        arrIssues.Add(storageElement);
                    }
                }
                // The reader is closed before any other command is run, because the same database
                // object issues more commands inside the loop.
                reader.Close();
                double dQtyQuantity = 0.00, dJobQtyQuantity = 0.00;
                MultiProcesInputCost[] arrMulTProductsCost = null;
                // The per-node input cost array exists only when there are two or more nodes. With
                // a single node it stays null, and only the single-node branches run, so it is
                // never read.
                if (arrNodeDetails.Count>1)
                    arrMulTProductsCost = new MultiProcesInputCost[arrNodeDetails.Count];
                // Main loop over the nodes. Each pass computes capacity and input cost, prices the
                // node's outputs, rewrites the node's cost rows and may add lines to arrCost.
                for (i = 0; i < arrNodeDetails.Count; i++)
                {

                    // Counts the distinct work centers allocated to this node for the production
                    // order. The table suffix from GetSuffix selects the company's set of
                    // transaction tables, and every query in this method uses it the same way.
                    strSql = String.Format(@"Select Count(*) From
                        (
                        Select iWorkCenter iCount From tMRP_AllocDetails{2} t
						Inner Join tMRP_AllocHeader{2} h On h.iScheduleId = t.iScheduleId
                        Inner Join tMrp_ProdOrder{2} m On t.iScheduleId = m.iScheduleID
						Inner Join mMRP_RoutingNodes r On  h.iRoutingId = r.iHeaderId And iNodeNo = iNodeSeq
                        where iProdOrderId = {0} And iBodyId = {1}
                        Group By iWorkCenter 
                        ) as a ", bd.ProductionOrderId, arrNodeDetails[i].iNodeId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                    cmdNode = db.GetSqlStringCommand(strSql);
                    cmdNode.CommandTimeout = 0;
                    var wc = Convert.ToInt32(db.ExecuteScalar(cmdNode));
                    // More than one allocated work center switches capacity handling to the
                    // multiple-work-center paths. In those paths capacity cost is kept out of
                    // dFactorNodeCost and added per unit later.
                    if (wc > 1)
                        bMultipleWorkCenter = true;
                    else
                        bMultipleWorkCenter = false;

                    iNode = arrNodeDetails[i].iNodeId;
                    // The trailing comma is trimmed before use. The list is cleared only after a
                    // node writes cost rows, so nodes without writes stay in it for the next node.
                    strNodes += iNode + ",";
                    dDuration = Convert.ToDouble(arrNodeDetails[i].dDuration);

                    dQty = Convert.ToDouble(arrNodeDetails[i].dQty);
                    // Both start from the node rate computed in the batch. dHeaderCost is later
                    // replaced by the capacity total on the non-job path, while dInhouseCost keeps
                    // the rate for the job order's costing account line.
                    dInhouseCost = dHeaderCost = Convert.ToDouble(arrNodeDetails[i].dRate);
                    // Used only as the divisor when warehouse cost is written for a node with no
                    // routing outputs.
                    dQtyProduced = Convert.ToDouble(arrNodeDetails[i].dIssueQty);
                    iWorkCenterId = Convert.ToInt32(arrNodeDetails[i].iWorkCenterId);
                    iCostingAccount = Convert.ToInt32(arrNodeDetails[i].iCostingAccount);
                    // Defaults to the planned quantity from the batch. The input and output
                    // branches below may replace it with done or received quantities.
                    dOutputQuantity = dQty;

                    // The list is created only on the first node. Capacity rows of all later nodes
                    // are appended to it, and it is later written and returned as a whole.
                    if (i == 0)
                        lstCapCosting = new List<CapacityCostingData>();

                    // A single work center on a node, in a hierarchy of two or more nodes, marks
                    // the call as multi-node single-work-center costing. The by-product and
                    // main-output branches later test this flag.
                    if (!bMultipleWorkCenter && arrNodeDetails.Count > 1)
                        isMutipleNodeForCost = true;

                    // Never reassigned, so every later ternary on it picks bd.dDone rather than
                    // bd.dTotalPlanned.
                    bool isOtherNode = true;

                    // At the receipt node the planned quantity is replaced by the receipt
                    // quantity.
                    if (bd.iNode == iNode && !bJobOrder)
                    {
                        dQty = Convert.ToDouble(bd.dQuantity);
                    }
                    // The else branch runs for every node except the receipt node of a job order,
                    // so for a non-job order bd.dPrtInputCost is always cleared. It is a change to
                    // the caller's object, and every PRT term after this point reads 0 in those
                    // cases.
                    if (bd.iNode == iNode & bJobOrder)
                    {
                        dQty = Convert.ToDouble(bd.dQuantity);
                    }
                    else
                    {
                        bd.dPrtInputCost = 0;
                    }


                    // Status 1 means done plus already received is still below the planned output,
                    // and 2 means it is above. When the two are equal, the status keeps the value
                    // it had from the previous node, or 0 on the first node.
                    if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) < dOutputQuantity)
                    {
                        iWipStatus = 1;
                    }
                    else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) > dOutputQuantity)
                    {
                        iWipStatus = 2;
                    }

                    // Checks whether the receipt product is a type 1 output of the receipt node.
                    // It uses bd.iNode, not the node of the current pass.
                    strSql = string.Format("select count(1) from mMRP_RoutingOutput where iType=1 and iBodyId={0} and iProductId={1}", bd.iNode, bd.ProductId);
                    cmdNode = db.GetSqlStringCommand(strSql);
                    cmdNode.CommandTimeout = 0;
                    if (!m_bForWip)
                    {
                        iWipStatus = 0;
                    }
                    // Exactly one matching output forces status 2, which on the job order path
                    // zeroes the header cost and deducts scrap from the input quantities.
                    if (Convert.ToInt32(db.ExecuteScalar(cmdNode)) == 1)
                    {
                        iWipStatus = 2;
                    }
                    // Job order path: the node rate is a per-unit figure from the partial release,
                    // so it is multiplied by a quantity chosen by the WIP status. No capacity
                    // query is run on this path.
                    if (bJobOrder == true)
                    {
                        switch (iWipStatus)
                        {
                            case 0://for wip
                                dHeaderCost = dHeaderCost * Convert.ToDouble(bd.dQuantity);
                                break;
                            case 1://for wip
                                dHeaderCost = dHeaderCost * Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved);
                                break;
                            case 2://for fnished good , wip deduct
                                dHeaderCost = 0;
                                break;
                        }
                        dJobQtyQuantity = 0.0;
                        // For a single node this is the larger of planned and done plus received.
                        // With planned 100, done 60 and received 50 it is 110. With several nodes
                        // it is 1.
                        if (arrNodeDetails.Count == 1)
                            dJobQtyQuantity = Convert.ToDouble(bd.dQuantity) <= Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) ? Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) : Convert.ToDouble(bd.dQuantity);
                        else
                            dJobQtyQuantity = 1;
                    }
                    else
                    {
                        // A node with neither quantity nor duration is treated as quantity 1. This
                        // keeps later per-unit arithmetic from working on 0.
                        dQty = dQty == 0 && dDuration == 0 ? 1 : dQty;
                        dQtyQuantity = 0.0;
                        // Same rule as the job order quantity: the larger of planned and done plus
                        // received for a single node, otherwise 1.
                        if (arrNodeDetails.Count == 1)
                            dQtyQuantity = Convert.ToDouble(bd.dQuantity) <= Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) ? Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) : Convert.ToDouble(bd.dQuantity);
                        else
                            dQtyQuantity = 1;
                        // read capacities


                        clsExternal objExt = new clsExternal();

                        // The work center filter is passed only for a single-node hierarchy whose
                        // node is the receipt node; otherwise 0 is passed. The planned quantity
                        // passed is the work center's share when several work centers are
                        // allocated, else the order total. The last argument is true for receipt
                        // status 4.
                        arrCapCost = objExt.GetCapacityCostFromPO(bd.ProductionOrderId, iNode, dDuration, dQtyQuantity, null, null, PostReceiptWorkCenterwise, arrNodeDetails.Count == 1 ? (bd.iNode == iNode ? iWorkcenterId : 0) : 0,iCompanyId, bMultipleWorkCenter ? Convert.ToDouble(bd.dActualPlannedQuantityForWC): Convert.ToDouble(bd.dTotalPlanned), bd.iStatus == 4 ? true : false);

                        // From here dHeaderCost is the total capacity cost of the node, built from
                        // the returned capacity rows.
                        dHeaderCost = 0.0;
                        if (arrNodeDetails.Count > 1)
                        {
                            // With several nodes, every capacity of other nodes is charged. At the
                            // receipt process only capacities of the given work center are
                            // charged. Non-static values are multiplied by bd.dDone: a value of
                            // 2.5 with 40 done gives 100. Static values count once.
                            for (int capi = 0; capi < arrCapCost.Length; capi++)
                            {
                                isStaticCost = false;
                                CapacityCostingData data = new CapacityCostingData();
                                data.iCapacity = arrCapCost[capi].iCapacity;
                                data.iProcessId = iNode;
                                data.iWorkCenter = arrCapCost[capi].iWorkCenter;
                                data.iCostAccount = arrCapCost[capi].iCostAccount;
                                data.bStaticValue = arrCapCost[capi].bStaticValue;
                                data.iCapacityCatogeory = arrCapCost[capi].iCapacityCatogeory;
                                // Capacity rows that match neither condition are still added with
                                // zero quantity and value. The insert step later skips them.
                                if (arrNodeDetails[i].iNodeId != iProcessId)
                                {
                                    dHeaderCost +=arrCapCost[capi].bStaticValue ? arrCapCost[capi].dValue : arrCapCost[capi].dValue * Convert.ToDouble(bd.dDone);
                                    data.fQty = Convert.ToDouble(bd.dDone);
                                    dQtyQuantity = Convert.ToDouble(bd.dDone);
                                    data.dValue = arrCapCost[capi].bStaticValue ? arrCapCost[capi].dValue : arrCapCost[capi].dValue * Convert.ToDouble(bd.dDone);
                                }
                                else if (arrNodeDetails[i].iNodeId == iProcessId && arrCapCost[capi].iWorkCenter == iWorkcenterId)
                                {
                                    dHeaderCost += arrCapCost[capi].bStaticValue ? arrCapCost[capi].dValue : arrCapCost[capi].dValue * Convert.ToDouble(bd.dDone);
                                    data.fQty = Convert.ToDouble(bd.dDone);
                                    dQtyQuantity = Convert.ToDouble(bd.dDone);
                                    data.dValue = arrCapCost[capi].bStaticValue ? arrCapCost[capi].dValue : arrCapCost[capi].dValue * Convert.ToDouble(bd.dDone);
                                }
                                data.bStaticValue = arrCapCost[capi].bStaticValue;
                                isStaticCost = arrCapCost[capi].bStaticValue;
                                lstCapCosting.Add(data);
                            }
                        }
                        else
                        {
                            // With a single node the returned value is taken as it is, and the
                            // recorded quantity is the smaller of the costing quantity and the
                            // capacity's own quantity.
                            for (int j1 = 0; j1 < arrCapCost.Length; j1++)
                            {
                                CapacityCostingData data = new CapacityCostingData();
                                data.iCapacity = arrCapCost[j1].iCapacity;
                                data.iProcessId = iNode;
                                data.iWorkCenter = arrCapCost[j1].iWorkCenter;
                                data.iCostAccount = arrCapCost[j1].iCostAccount;
                                data.bStaticValue = arrCapCost[j1].bStaticValue;

                                // With a costing quantity of 110 and a capacity quantity of 80,
                                // the row records 80.
                                data.fQty = dQtyQuantity < arrCapCost[j1].fQty ? dQtyQuantity : arrCapCost[j1].fQty;
                                // With several work centers the costing quantity itself is also
                                // lowered. This changes the divisor used when the header cost is
                                // spread per unit in the output branches.
                                if (bMultipleWorkCenter)
                                    dQtyQuantity = dQtyQuantity < arrCapCost[j1].fQty ? dQtyQuantity : arrCapCost[j1].fQty;
                                data.dValue = arrCapCost[j1].dValue;
                                data.bStaticValue = arrCapCost[j1].bStaticValue;
                                isStaticCost = arrCapCost[j1].bStaticValue;
                                data.iCapacityCatogeory = arrCapCost[j1].iCapacityCatogeory;

                                lstCapCosting.Add(data);

                                dHeaderCost += arrCapCost[j1].dValue;
                            }
                        }
                    }


                    // read materials

                    dInputsCost = 0;

                    // A fresh formula object per node. Input rates and quantities become ir1, iq1,
                    // ir2 and so on, and outputs become or1, oq1 and so on, so costing expressions
                    // can refer to them by position.
                    cPreProd = new CFormula();
                    strEle = "";
                    iEleIdx = 1;

                    // One ProductRates object is reused for every input and output row of the
                    // node. Its fields hold only the values of the row being processed.
                    prod = new ProductRates();
                    prod.bRateType = false;
                    prod.iIndex = -1;
                    prod.iPartyId = 0;
                    DateTime date = DateTime.Now;
                    // Combines the current year, month and day as 416 times the years since 1950,
                    // plus 32 times the month, plus the day. With a year offset of 10, month 3 and
                    // day 7 the result is 4263.
                    prod.strDate = Convert.ToString(
                        (416 * (date.Year - 1950)) +
                        (32 * (date.Month)) + (date.Day)
                    );
                    // Input lines of the node come from three unioned parts. The first is BOM
                    // inputs with quantity per BOM unit, where a BOM quantity of 0 counts as 1.
                    // The second is issues outside the BOM in the process hierarchy that are not
                    // type 0 outputs of other nodes. The third is such issues that are type 3
                    // outputs of other nodes. The outer DISTINCT removes repeated rows.
                    strSql = String.Format(@"select distinct * from (Select rbp.iProductId, rbp.fQuantity/case when BomBody.fQty = 0 then 1 else BomBody.fQty end[Routing/Bom], 
                                                pob.fQtyProduced,BomBody.dScrapPerc,isnull(BomBody.iScrapType,0)iScrapType 
                                                from mMRP_RoutingBOMProduct rbp 
                                                join mMRP_RoutingNodes rn on rn.iBodyId = rbp.iBodyId
                                                join mMRP_RoutingHeader rh on rn.iHeaderId= rh.iRoutingId	
                                                --join mMRP_BomVariantMapping bvm  on rh.iBomId= bvm.iVariantId	
												join mMRP_BomVariantHeader VarHader on VarHader.iVariantId=rh.iBomId
                                                join mMRP_BomBody BomBody on BomBody.iVariantId= VarHader.iVariantId and rbp.iProductId= BomBody.iProductId and BomBody.bInput=1  and BomBody.bDonotIncludeInCosting!=1
                                               -- join mMRP_BomBody  bbo on bbo.iBomItemId= bvm.iBomItemId  and bbo.bInput=1	  and BomBody.bDonotIncludeInCosting!=1						
                                                join tMrp_ProdOrder{3} po with(readuncommitted) on po.iRoutingID=rh.iRoutingId							
                                                join tMrp_ProdOrderBody{3} pob with(readuncommitted) on po.iProdOrderId= pob.iProdOrderId and pob.bMainProduct=1	
                                                where  po.iProdOrderId={0} and rn.iBodyId={1}
                                                union all
                                                Select i.iproductId,0 [Routing/Bom],pob.fQtyProduced, 0 dScrapPerc,0 iScrapType From  tMRP_Issues{3} i with(readuncommitted)
                                                Inner Join tMRP_IssueToProduction{3} ip with(readuncommitted) on i.iIssToProdId = ip.iIssToProdId
                                                join tMrp_ProdOrder{3} po with(readuncommitted) on ip.iProdOrderId=po.iProdOrderId
                                                join tMrp_ProdOrderBody{3} pob with(readuncommitted) on po.iProdOrderId= pob.iProdOrderId --and pob.bMainProduct=1
                                                where i.iproductionOrderId= {0} And ip.bNotExistsInBOM = 1 and  iSubProcess  in(
                                                select iBodyId from [dbo].fMRP_GetProcessHeirachyForCosting({1},{2} ))

                                                and i.iproductId not in (select ro.iProductId from mMRP_RoutingOutput ro
												 join mMRP_RoutingNodes rn on rn.iBodyId = ro.iBodyId  and ro.iType=0
												 join tMrp_ProdOrder{3} po with(readuncommitted) on po.iRoutingID=rn.iHeaderId	
												 where iProdOrderId= {0} and  rn.iBodyId! = {1})

                                                union all -- added for intermediate item as out put product
                                                Select i.iproductId,0 [Routing/Bom],pob.fQtyProduced, 0 dScrapPerc,0 iScrapType From  tMRP_Issues{3} i with(readuncommitted)
                                                Inner Join tMRP_IssueToProduction{3} ip with(readuncommitted) on i.iIssToProdId = ip.iIssToProdId
                                                join tMrp_ProdOrder{3} po with(readuncommitted) on ip.iProdOrderId=po.iProdOrderId
                                                join tMrp_ProdOrderBody{3} pob with(readuncommitted) on po.iProdOrderId= pob.iProdOrderId --and pob.bMainProduct=1
                                                where i.iproductionOrderId= {0} And ip.bNotExistsInBOM = 1 and  iSubProcess  in(
                                                select iBodyId from [dbo].fMRP_GetProcessHeirachyForCosting({1},{2} ))

                                                and i.iproductId  in (select ro.iProductId from mMRP_RoutingOutput ro
												 join mMRP_RoutingNodes rn on rn.iBodyId = ro.iBodyId  and ro.iType=3
												 join tMrp_ProdOrder{3} po with(readuncommitted) on po.iRoutingID=rn.iHeaderId	
												 where iProdOrderId= {0} and  rn.iBodyId! = {1})) A
                                                   ", bd.ProductionOrderId, iNode, bd.ProductId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                    cmdNode = db.GetSqlStringCommand(strSql);
                    cmdNode.CommandTimeout = 0;
                    reader = (IDataReader)db.ExecuteReader(cmdNode);

                    while (reader.Read())
                    {
                        prod.iProductId = Convert.ToInt32(reader["iProductId"]);
                        // The BOM-to-routing factor is 0 for the non-BOM rows. For those rows the
                        // planned quantity computed just below is 0 until an issue line replaces
                        // it.
                        dConvFact = Convert.ToDouble(reader["Routing/Bom"]);
                        prod.dQty = Convert.ToDouble(reader["fQtyProduced"]);
                        prod.dScrapQty = Convert.ToDouble(reader["dScrapperc"]);
                        prod.iScrapType = Convert.ToByte(reader["iScrapType"]);


                        // costing of batch production
                        prod.dQty = (dConvFact) * (prod.dQty + Convert.ToDouble(bd.dQuantity));

                        // The rate stays 0 unless a matching issue is found. An input with no
                        // issue at this node therefore adds nothing to the input cost.
                        prod.dRate = 0.0M;
                        var arrReceipts = arrIssues.OfType<IdRateQtyReceipt>().ToList();
                        // Each issue line of this product booked at this node is costed
                        // separately. Two issue lines give two ir/iq variable pairs and two cost
                        // terms.
                        arrReceipts = arrReceipts.Where(s => s.iProductId == prod.iProductId && s.iProcess == iNode).ToList();
                        for (int iIndProf = 0; iIndProf < arrReceipts.Count; iIndProf++)
                        {
                            storageElement = arrReceipts[iIndProf];
                            if (bJobOrder)
                            {
                                switch (iWipStatus)
                                {
                                    case 0://for wip
                                        // Status 0 charges the issued quantity as it was booked.
                                        prod.dQty = storageElement.dQuantity;
                                        break;
                                    case 1://for wip
                                        // Status 1 charges done plus received plus the value read
                                        // from dScrapPerc, and sets the output quantity to done
                                        // plus received.
                                        prod.dQty = Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) + prod.dScrapQty;
                                        dOutputQuantity = Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved);
                                        break;
                                    case 2://for fnished good , wip deduct
                                        // Status 2 subtracts that scrap value from both the
                                        // charged quantity and the output quantity.
                                        prod.dQty = Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) - prod.dScrapQty;
                                        dOutputQuantity = Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) - prod.dScrapQty;
                                        break;
                                }
                            }
                            else
                            {
                                // Outside job orders the issued quantity is charged in full, and
                                // the output quantity becomes the quantity done in this receipt.
                                prod.dQty = storageElement.dQuantity;
                                dOutputQuantity = Convert.ToDouble(bd.dDone);
                            }
                            prod.dRate = storageElement.dRate;
                            // This writes the charged quantity back into the element held in
                            // arrIssues, because the element is shared, not copied.
                            storageElement.dQuantity = prod.dQty;

                            strEle = "ir" + Convert.ToString(iEleIdx);
                            cPreProd.AddVar(strEle, Convert.ToDouble(prod.dRate));
                            strEle = "iq" + Convert.ToString(iEleIdx);
                            cPreProd.AddVar(strEle, prod.dQty);
                            // Posting per work center on a single node scales each input by
                            // released over planned for the work center. With 200 issued, 50
                            // released and 100 planned, 100 units are charged. A zero planned
                            // quantity makes this decimal division throw DivideByZeroException.
                            if (PostReceiptWorkCenterwise && arrNodeDetails.Count == 1)
                            {
                                if (!m_bFromBackFlush)
                                {
                                    var qty=prod.dQty * Convert.ToDouble(bd.dPartialReleasedQuantity / bd.dActualPlannedQuantityForWC);
                                    dInputsCost += Convert.ToDouble(prod.dRate) * qty;

                                }
                                else
                                {
                                    dInputsCost += Convert.ToDouble(prod.dRate) * prod.dQty;
                                }
                            }
                            else
                            {
                                dInputsCost += Convert.ToDouble(prod.dRate) * prod.dQty;
                            }

                            arrScrap.Add(new IdRateQty { iProductId = prod.iProductId, dRate = prod.dRate * Convert.ToDecimal(prod.dQty), dQuantity = prod.dQty });


                            iEleIdx++;
                        }
                    }
                    reader.Close();

                    // Stores this node's input cost at its position in the node list. The
                    // multi-node output branches sum these entries, and the positions of nodes not
                    // yet processed are still null.
                    if (arrMulTProductsCost != null)
                    {
                        arrMulTProductsCost[i] = new MultiProcesInputCost
                        {
                            dInputCost = dInputsCost,
                            iProcessId = iNode,
                            dinputQuantity = Convert.ToDouble(bd.dQuantity),
                            dProcessQuantity = Convert.ToDouble(bd.dDone),
                        };
                    }




                    #region Calc Factory Cost

                    // With a single node, input and capacity cost are added to dFactorNodeCost
                    // here. With several work centers only input and PRT cost are added, and
                    // capacity cost is added per unit when the output rate is set.
                    if (arrNodeDetails.Count == 1)
                    {
                        if (!bMultipleWorkCenter)
                        {
                            double tempCosting = 0;
                            // Status 4 keeps, as carried forward, only the share of input cost not
                            // covered by earlier receipts, and charges capacity only for the
                            // quantity done now.
                            if (bd.iStatus == 4)
                            {
                                if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                {
                                    // With input cost 1000, 40 already received and 100 planned,
                                    // 600 is carried forward. With header cost 500 spread over 100
                                    // units and 30 done, 150 of capacity cost is added.
                                    double costCarryFWD = dInputsCost - (dInputsCost * Convert.ToDouble(bd.dAlreadyRecieved) / Convert.ToDouble(bd.dQuantity));
                                    tempCosting = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity) * Convert.ToDouble(bd.dDone);
                                    dHeaderCost = tempCosting;
                                    dFactorNodeCost += dHeaderCost + costCarryFWD + bd.dPrtInputCost;
                                }
                                else if ((bd.dDone + bd.dAlreadyRecieved) >= bd.dQuantity)
                                {
                                    // An over-receipt that starts below the plan is charged like a
                                    // partial receipt: the uncovered input share plus capacity
                                    // cost for the quantity done.
                                    if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved < bd.dQuantity)
                                    {


                                        double costCarryFWD = dInputsCost - (dInputsCost * Convert.ToDouble(bd.dAlreadyRecieved) / Convert.ToDouble(bd.dQuantity));
                                        tempCosting = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity) * Convert.ToDouble(bd.dDone);
                                        dHeaderCost = tempCosting;
                                        dFactorNodeCost += dHeaderCost + costCarryFWD + bd.dPrtInputCost;
                                    }
                                    else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                    {
                                        tempCosting = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity) * Convert.ToDouble((bd.dDone + bd.dAlreadyRecieved));
                                        dHeaderCost = tempCosting;
                                        dFactorNodeCost += dHeaderCost + dInputsCost + bd.dPrtInputCost;
                                    }
                                    else
                                    {
                                        // When earlier receipts already covered the plan, only
                                        // capacity cost for this receipt is charged, and no input
                                        // cost.
                                        if (bd.dAlreadyRecieved >= bd.dQuantity)//Send the mach cost for calcu mat cost
                                        {
                                            tempCosting = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity) * Convert.ToDouble(bd.dDone);
                                            dHeaderCost = tempCosting;
                                            dFactorNodeCost += dHeaderCost + 0 + bd.dPrtInputCost;
                                        }
                                    }
                                }


                            }
                            else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) < Convert.ToDouble(bd.dQuantity))
                            {
                                // Other statuses, while the plan is still short, charge the whole
                                // capacity total and input cost without scaling.
                                tempCosting = dHeaderCost;
                                dHeaderCost = tempCosting;
                                dFactorNodeCost += dHeaderCost + dInputsCost + bd.dPrtInputCost;
                            }
                            else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) >= Convert.ToDouble(bd.dQuantity))
                            {
                                if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved < bd.dQuantity)
                                {



                                    double costCarryFWD = dInputsCost - (dInputsCost * Convert.ToDouble(bd.dAlreadyRecieved) / Convert.ToDouble(bd.dQuantity));
                                    tempCosting = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity) * Convert.ToDouble(bd.dDone);
                                    dHeaderCost = tempCosting;
                                    dFactorNodeCost += dHeaderCost + costCarryFWD + bd.dPrtInputCost;
                                }
                                else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                {
                                    tempCosting = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity) * Convert.ToDouble((bd.dDone + bd.dAlreadyRecieved));
                                    dHeaderCost = tempCosting;
                                    dFactorNodeCost += dHeaderCost + dInputsCost + bd.dPrtInputCost;
                                }
                                else
                                {
                                    if (bd.dAlreadyRecieved >= bd.dQuantity)
                                    {
                                        tempCosting = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity) * Convert.ToDouble(bd.dDone);
                                        dHeaderCost = tempCosting;
                                        dFactorNodeCost += dHeaderCost + 0 + bd.dPrtInputCost;
                                    }
                                }
                            }
                        }
                        else
                            dFactorNodeCost += dInputsCost + bd.dPrtInputCost;
                    }
                    else
                    {
                        // With several nodes nothing is added to dFactorNodeCost. The node's
                        // capacity, input and PRT cost are recorded in lstCost and spread per unit
                        // when the main output's rate is set.
                        var arnnc=new costingstruct();
                        arnnc.iProcessId= iNode;
                        arnnc.dCapacityCost=dHeaderCost;
                        arnnc.dInputCost=dInputsCost;
                        arnnc.dPrtInputCost=bd.dPrtInputCost;
                        arnnc.dTotalProductCost= dHeaderCost + dInputsCost + bd.dPrtInputCost;
                        // The static flag recorded is that of the node's last capacity row, and it
                        // decides the divisor used for this node's capacity cost later.
                        arnnc.bStaticValue = isStaticCost;
                        lstCost.Add(arnnc);

                    }
                    #endregion

                    // Cleared per node, so an output's value never carries over from the previous
                    // node. It also decides, at the end of the pass, whether the receipt node adds
                    // lines to arrCost.
                    dConstVal = 0.0;

                    // read outputs

                    arrOutput = new ArrayList();

                    // Output variables are numbered from 1 again, separately from the input
                    // variables.
                    iEleIdx = 1;
                    // The buying rate column is the constant 1, so every or variable an expression
                    // sees is 1. iCostingType selects how sValue is read, and iType separates main
                    // products (0), type 1 outputs and by-products (2).
                    strSql = String.Format(@"select iProductId, fQuantity, iCostingType, sValue, 1 fBuyingrate, o.iType from mMRP_RoutingOutput o 
                    join mMRP_RoutingNodes n on o.iBodyId = n.iBodyId join tMrp_ProdOrder{2} p  with(readuncommitted) on p.iRoutingID = n.iHeaderId
                    join vmCore_Product prod on prod.iMasterId = o.iProductId And prod.iTreeId = 0
                    where p.iProdOrderId={0} and n.iBodyId={1}", bd.ProductionOrderId, iNode, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                    cmdNode = db.GetSqlStringCommand(strSql);
                    cmdNode.CommandTimeout = 0;
                    reader = (IDataReader)db.ExecuteReader(cmdNode);
                    while (reader.Read())
                    {
                        prod.iProductId = Convert.ToInt32(reader.GetValue(0));
                        prod.dQty = Convert.ToDouble(reader.GetValue(1));
                        iWIPOutputType = Convert.ToInt32(reader.GetValue(2));
                        strCosting = Convert.ToString(reader.GetValue(3));
                        prod.dRate = Convert.ToDecimal(reader.GetValue(4));
                        int iOutputType = Convert.ToInt32(reader.GetValue(5));

                        strEle = "or" + Convert.ToString(iEleIdx);
                        cPreProd.AddVar(strEle, Convert.ToDouble(prod.dRate));
                        strEle = "oq" + Convert.ToString(iEleIdx);
                        cPreProd.AddVar(strEle, prod.dQty);
                        // By-products (type 2) skip the main-output costing. They are priced from
                        // the factory cost and their own percentage in the block further down.
                        if (iOutputType != 2)
                        {
                            if (strCosting.Length != 0 && strCosting != "0")
                            {
                                // A costing expression is evaluated in the node's formula object,
                                // so the ir/iq/or/oq variables set above are visible to it. The
                                // second element of the result is used as the value.
                                rVal = cPreProd.Result(strCosting);
                                dConstVal = Convert.ToDouble(rVal[1]);
                            }
                            else
                            {
                                // With no expression, the output takes the whole accumulated
                                // factory cost at the node's quantity. The type is set to -1 so
                                // that neither the deduction nor the percentage rule below
                                // applies.
                                dConstVal = dFactorNodeCost; prod.dQty = dQty;
                                iWIPOutputType = -1;
                            }

                            // A type 0 costing value is deducted from the factory cost left for
                            // the outputs after this one, and is still used as this output's own
                            // value.
                            if (iWIPOutputType == 0)
                            {
                                dFactorNodeCost -= dConstVal;
                            }
                            else if (iWIPOutputType == 1)
                            {
                                // A type 1 value is read as a percentage of the factory cost: 25
                                // against a factory cost of 800 gives 200. Text that does not
                                // parse leaves the percentage at 1. For other types dPerc keeps
                                // its last value, since only this branch sets it.
                                dPerc = 1.0;
                                try
                                {
                                    dPerc = Convert.ToDouble(strCosting);
                                }
                                catch (Exception ex)
                                {
                                    string strErr = ex.Message;
                                }
                                dConstVal = dFactorNodeCost * dPerc / 100.0;
                            }
                            // A type 1 output removes the node's capacity total from the factory
                            // cost that later outputs see.
                            if (iOutputType == 1)
                            {
                                dFactorNodeCost -= dHeaderCost;
                            }


                            // The element records the product, the total value so far, the
                            // quantity done in this receipt, the cost percentage and whether the
                            // output is the main product. The rate is divided down to per-unit
                            // further on.
                            storageCalcElement = new IdRateQtyReceipt();
                            storageCalcElement.iProductId = prod.iProductId;
                            storageCalcElement.dRate = Convert.ToDecimal(dConstVal);
                            storageCalcElement.dQuantity = Convert.ToDouble(bd.dDone);
                            storageCalcElement.dCostPercent = dPerc;
                            storageCalcElement.bMainProduct = iOutputType == 0 ? true : false;
                            storageElement = storageCalcElement;

                            // The receipt's total quantity is taken from the caller's list. If no
                            // entry matches the order, receipt node and product, FirstOrDefault
                            // returns null and the property read throws NullReferenceException,
                            // which reaches the catch below.
                            decimal dSumOutputQty= lstAlreadyReceivedDetails.Where(s => s.iProdOrderId == bd.ProductionOrderId && s.iProcessId == bd.iNode && s.iProductId == bd.ProductId).FirstOrDefault().dTotalPlannedQty;

                            // The branches below divide the total into a per-unit rate. They are
                            // chosen first by status 4 against the plan, then by single or
                            // multiple nodes, then by single or multiple work centers.
                            if (bd.iStatus == 4)
                            {
                                if (arrNodeDetails.Count == 1)
                                {
                                    if (!bMultipleWorkCenter)
                                    {
                                        if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                        {
                                            // With a value of 1200 and 60 units in this receipt,
                                            // the rate is 20.
                                            dConstVal = dConstVal / Convert.ToDouble(dSumOutputQty);
                                            dLastQty = Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));
                                        }
                                        else if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity)
                                        {
                                            dConstVal = dConstVal / Convert.ToDouble(dSumOutputQty);
                                            dLastQty = Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));
                                        }
                                        else
                                        {
                                            // When the receipts exactly meet the plan, the value
                                            // is spread over received plus this receipt.
                                            dConstVal = dConstVal / Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));
                                            dLastQty = Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));
                                        }
                                    }
                                    else
                                    {
                                        // With several work centers the capacity cost was kept out
                                        // of the value, so it is added here after dividing by the
                                        // costing quantity.
                                        dConstVal = dConstVal / Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));

                                        dHeaderCost = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity);
                                        dConstVal = dConstVal + dHeaderCost;
                                        dLastQty = Convert.ToDouble(bd.dQuantity);
                                    }
                                }
                                else
                                {
                                    // With several nodes on one work center, the input cost of all
                                    // nodes processed so far is summed. The share covered by
                                    // earlier receipts is removed, and the rest is spread over the
                                    // quantity done.
                                    if (!bMultipleWorkCenter)
                                    {
                                        double tempdInputsCost = 0.0;
                                        double tempCost = 0.0;
                                        for (int iCnt1 = 0; iCnt1 < arrMulTProductsCost.Length; iCnt1++)
                                        {
                                            tempdInputsCost+= arrMulTProductsCost[iCnt1] != null ? arrMulTProductsCost[iCnt1].dInputCost : 0.0;
                                        }
                                        if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                        {
                                            // With no earlier receipts, input cost 900 and 30 done
                                            // add 30 per unit. With 20 received out of 100, 180 is
                                            // carried forward and 720 over 30 adds 24.
                                            if (bd.dAlreadyRecieved == 0)
                                                dConstVal += (tempdInputsCost / Convert.ToDouble(bd.dDone));
                                            else
                                            {
                                                var carryForwardCost = (tempdInputsCost / Convert.ToDouble(bd.dQuantity)) * Convert.ToDouble(bd.dAlreadyRecieved);
                                                tempCost = tempdInputsCost - carryForwardCost;
                                                dConstVal += (tempCost / Convert.ToDouble(bd.dDone));
                                            }
                                        }
                                        else if ((bd.dDone + bd.dAlreadyRecieved) >= bd.dQuantity)
                                        {
                                            if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved < bd.dQuantity)
                                            {
                                                var carryForwardCost = (tempdInputsCost / Convert.ToDouble(bd.dQuantity)) * Convert.ToDouble(bd.dAlreadyRecieved);
                                                tempCost = tempdInputsCost - carryForwardCost;
                                                dConstVal += (tempCost / Convert.ToDouble(bd.dDone));

                                            }
                                            else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                            {
                                                if (bd.dAlreadyRecieved == 0)
                                                    dConstVal += (tempdInputsCost / Convert.ToDouble(bd.dDone));
                                                else
                                                {
                                                    var carryForwardCost = (tempdInputsCost / Convert.ToDouble(bd.dQuantity)) * Convert.ToDouble(bd.dAlreadyRecieved);
                                                    tempCost = tempdInputsCost - carryForwardCost;
                                                    dConstVal += (tempCost / Convert.ToDouble(bd.dDone));
                                                }

                                            }
                                            else
                                            {
                                                if (bd.dAlreadyRecieved >= bd.dQuantity)
                                                    dConstVal += 0;
                                            }
                                        }
                                        // Each node's capacity cost is added per unit of the
                                        // quantity done. A static and a non-static value both end
                                        // up divided by bd.dDone, because isOtherNode is always
                                        // true.
                                        for (int iCnt1 = 0; iCnt1 < lstCost.Count; iCnt1++)
                                        {
                                            if (!lstCost[iCnt1].bStaticValue)
                                                dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? (lstCost[iCnt1].dCapacityCost ) /( isOtherNode ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0.0);
                                            else
                                                dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? (lstCost[iCnt1].dCapacityCost ) / Convert.ToDouble(bd.dDone) : 0.0);
                                        }

                                    }
                                    else
                                    {

                                        // tempnumerator evaluates to overall received plus this
                                        // receipt's total. tempdenominator evaluates to received
                                        // plus done.
                                        var tempnumerator = bd.dAlreadyRecievedOverAll + dSumOutputQty > bd.dActualPlannedQuantityForWC ? bd.dAlreadyRecievedOverAll + dSumOutputQty : bd.dAlreadyRecievedOverAll + dSumOutputQty;
                                        var tempnumerator1 = bd.dAlreadyRecievedOverAll + dSumOutputQty > bd.dTotalPlanned ? bd.dAlreadyRecievedOverAll + dSumOutputQty : bd.dTotalPlanned;

                                        var tempdenominator = bd.dAlreadyRecieved + bd.dDone > bd.dQuantity ? bd.dAlreadyRecieved + bd.dDone : bd.dAlreadyRecieved + bd.dDone;


                                        // Costs of other nodes are spread over the overall
                                        // received quantity, or over the total planned for
                                        // non-static capacity. Costs of the receipt process are
                                        // spread over received plus done, or over the quantity
                                        // done for non-static capacity.
                                        for (int iCnt1 = 0; iCnt1 < lstCost.Count; iCnt1++)
                                        {
                                            if(lstCost[iCnt1].iProcessId != iProcessId)
                                            {

                                                dConstVal += ((lstCost[iCnt1].dInputCost > 0) ? (lstCost[iCnt1].dInputCost ) / Convert.ToDouble(tempnumerator) : 0.0);
                                                if (!lstCost[iCnt1].bStaticValue)
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? (lstCost[iCnt1].dCapacityCost ) / Convert.ToDouble(bd.dTotalPlanned) : 0.0);
                                                else
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? (lstCost[iCnt1].dCapacityCost ) / Convert.ToDouble(tempnumerator) : 0.0);
                                            }
                                            else
                                            {
                                                dConstVal += ((lstCost[iCnt1].dInputCost > 0) ? (lstCost[iCnt1].dInputCost ) / Convert.ToDouble(tempdenominator) : 0.0);
                                                if (!lstCost[iCnt1].bStaticValue)
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? (lstCost[iCnt1].dCapacityCost ) / Convert.ToDouble(bd.dDone) : 0.0);
                                                else
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? (lstCost[iCnt1].dCapacityCost ) / Convert.ToDouble(tempdenominator) : 0.0);
                                            }
                                        }



                                    }
                                }
                            }
                            else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) < Convert.ToDouble(bd.dQuantity))
                            {
                                if (arrNodeDetails.Count == 1)
                                {
                                    if (!bMultipleWorkCenter)
                                    {
                                        // A value of 1000 against 100 planned gives a rate of 10.
                                        dConstVal = dConstVal / Convert.ToDouble(bd.dQuantity);
                                        dLastQty = Convert.ToDouble(bd.dQuantity);


                                    }
                                    else
                                    {
                                        dConstVal = dConstVal / Convert.ToDouble(bd.dQuantity);

                                        dHeaderCost = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity);
                                        dConstVal = dConstVal + dHeaderCost;
                                        dLastQty = Convert.ToDouble(bd.dQuantity);
                                    }
                                }
                                else
                                {
                                    if (!bMultipleWorkCenter)
                                    {
                                        double tempdInputsCost = 0.0;
                                        double tempCost = 0.0;
                                        for (int iCnt1 = 0; iCnt1 < arrMulTProductsCost.Length; iCnt1++)
                                        {
                                            tempdInputsCost += arrMulTProductsCost[iCnt1] != null ? arrMulTProductsCost[iCnt1].dInputCost : 0.0;
                                        }
                                        if ((bd.dDone + bd.dAlreadyRecieved) < bd.dQuantity)
                                        {
                                            // This is the summed input cost per planned unit. With
                                            // 900 over 100 planned, 9 is added per unit, whatever
                                            // the quantity done.
                                            tempCost = tempdInputsCost / Convert.ToDouble(bd.dQuantity) * Convert.ToDouble(bd.dDone);
                                            dConstVal += (tempCost/ Convert.ToDouble(bd.dDone));
                                        }

                                        // Capacity cost of every recorded node is added per unit
                                        // of the quantity done, whether static or not.
                                        for (int iCnt1 = 0; iCnt1 < lstCost.Count; iCnt1++)
                                        {
                                            if(!lstCost[iCnt1].bStaticValue)
                                                dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost/(isOtherNode ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0.0);
                                            else
                                                dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(bd.dDone) : 0.0);
                                        }



                                    }
                                    else
                                    {

                                        // Here the other-node divisor is at least the work
                                        // center's planned quantity, and the receipt-process
                                        // divisor is at least the planned quantity. With 60
                                        // overall received, 30 now and 100 planned for the work
                                        // center, the divisor is 100.
                                        var tempnumerator = bd.dAlreadyRecievedOverAll + dSumOutputQty > bd.dActualPlannedQuantityForWC ? bd.dAlreadyRecievedOverAll + dSumOutputQty : bd.dActualPlannedQuantityForWC;
                                        var tempnumerator1 = bd.dAlreadyRecievedOverAll + dSumOutputQty > bd.dTotalPlanned ? bd.dAlreadyRecievedOverAll + dSumOutputQty : bd.dTotalPlanned;

                                        var tempdenominator = bd.dAlreadyRecieved + bd.dDone > bd.dQuantity ? bd.dAlreadyRecieved + bd.dDone : bd.dQuantity;


                                        // The divisors are applied per node in the same way as in
                                        // the status 4 branch, with the other-node and
                                        // receipt-process costs spread separately.
                                        for (int iCnt1 = 0; iCnt1 < lstCost.Count; iCnt1++)
                                        {
                                            if (lstCost[iCnt1].iProcessId != iProcessId)
                                            {

                                                dConstVal += ((lstCost[iCnt1].dInputCost > 0) ? lstCost[iCnt1].dInputCost / Convert.ToDouble(tempnumerator) : 0.0);
                                                if(!lstCost[iCnt1].bStaticValue)
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(bd.dTotalPlanned) : 0.0);
                                                else
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(tempnumerator) : 0.0);
                                            }
                                            else
                                            {
                                                dConstVal += ((lstCost[iCnt1].dInputCost > 0) ? lstCost[iCnt1].dInputCost / Convert.ToDouble(tempdenominator) : 0.0);
                                                if(!lstCost[iCnt1].bStaticValue)
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(bd.dDone) : 0.0);
                                                else
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(tempdenominator) : 0.0);
                                            }
                                        }


                                    }
                                }
                            }
                            else if (Convert.ToDouble(bd.dDone + bd.dAlreadyRecieved) >= Convert.ToDouble(bd.dQuantity))
                            {
                                if (arrNodeDetails.Count == 1)
                                {
                                    if (!bMultipleWorkCenter)
                                    {
                                        // An over-receipt divides by this receipt's total. Exact
                                        // completion divides by received plus this receipt.
                                        if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity)
                                        {
                                            dConstVal = dConstVal / Convert.ToDouble(dSumOutputQty);
                                            dLastQty = Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));


                                        }
                                        else
                                        {
                                            dConstVal = dConstVal / Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));


                                            dLastQty = Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));
                                        }

                                    }
                                    else
                                    {
                                        dConstVal = dConstVal / Convert.ToDouble((bd.dAlreadyRecieved + dSumOutputQty));

                                        dHeaderCost = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity);
                                        dConstVal = dConstVal + dHeaderCost;
                                        dLastQty = Convert.ToDouble(bd.dQuantity);
                                    }
                                }
                                else
                                {
                                    // Several nodes on one work center: only the share of summed
                                    // input cost not covered by earlier receipts is spread over
                                    // the quantity done, and nothing is added once earlier
                                    // receipts cover the plan.
                                    if (!bMultipleWorkCenter)
                                    {
                                        double tempdInputsCost = 0.0;
                                        double tempCost = 0.0;
                                        for (int iCnt1 = 0; iCnt1 < arrMulTProductsCost.Length; iCnt1++)
                                        {
                                            if (arrMulTProductsCost[iCnt1] != null)
                                                tempdInputsCost += arrMulTProductsCost[iCnt1].dInputCost;
                                        }
                                        if ((bd.dDone + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved < bd.dQuantity)
                                        {
                                            var carryForwardCost = (tempdInputsCost / Convert.ToDouble(bd.dQuantity)) * Convert.ToDouble(bd.dAlreadyRecieved);
                                            tempCost = tempdInputsCost - carryForwardCost;
                                            dConstVal += (tempCost / Convert.ToDouble(bd.dDone));

                                        }
                                        else if ((bd.dDone + bd.dAlreadyRecieved) == bd.dQuantity)
                                        {
                                            if (bd.dAlreadyRecieved == 0)
                                                dConstVal += (tempdInputsCost / Convert.ToDouble(bd.dDone));
                                            else
                                            {
                                                var carryForwardCost = (tempdInputsCost / Convert.ToDouble(bd.dQuantity)) * Convert.ToDouble(bd.dAlreadyRecieved);
                                                tempCost = tempdInputsCost - carryForwardCost;
                                                dConstVal += (tempCost / Convert.ToDouble(bd.dDone));
                                            }

                                        }
                                        else
                                        {
                                            if (bd.dAlreadyRecieved >= bd.dQuantity)
                                                dConstVal += 0;
                                        }


                                        // Capacity cost of every recorded node is added per unit
                                        // done, the same way as in the other multi-node branches.
                                        for (int iCnt1 = 0; iCnt1 < lstCost.Count; iCnt1++)
                                        {
                                            if (!lstCost[iCnt1].bStaticValue)
                                                dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost/(isOtherNode ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0.0);
                                            else
                                                dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(bd.dDone) : 0.0);
                                        }

                                    }
                                    else
                                    {

                                        var tempnumerator = bd.dAlreadyRecievedOverAll + dSumOutputQty > bd.dActualPlannedQuantityForWC ? bd.dAlreadyRecievedOverAll + dSumOutputQty : bd.dActualPlannedQuantityForWC;
                                        var tempnumerator1 = bd.dAlreadyRecievedOverAll + dSumOutputQty > bd.dTotalPlanned ? bd.dAlreadyRecievedOverAll + dSumOutputQty : bd.dTotalPlanned;

                                        var tempdenominator = bd.dAlreadyRecieved + bd.dDone > bd.dQuantity ? bd.dAlreadyRecieved + bd.dDone : bd.dQuantity;


                                        // Several nodes with several work centers: costs of other
                                        // nodes are spread over the larger of overall received and
                                        // the work center plan, and costs of the receipt process
                                        // over the larger of received plus done and the plan.
                                        for (int iCnt1 = 0; iCnt1 < lstCost.Count; iCnt1++)
                                        {
                                            if (lstCost[iCnt1].iProcessId != iProcessId)
                                            {

                                                dConstVal += ((lstCost[iCnt1].dInputCost > 0) ? lstCost[iCnt1].dInputCost /Convert.ToDouble(tempnumerator) : 0.0);
                                                if (!lstCost[iCnt1].bStaticValue)
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / (isOtherNode ? Convert.ToDouble(bd.dDone) : Convert.ToDouble(bd.dTotalPlanned)) : 0.0);
                                                else
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(tempnumerator) : 0.0);
                                            }
                                            else
                                            {
                                                dConstVal += ((lstCost[iCnt1].dInputCost > 0) ? lstCost[iCnt1].dInputCost / Convert.ToDouble(tempdenominator) : 0.0);
                                                if (!lstCost[iCnt1].bStaticValue)
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(bd.dDone) : 0.0);
                                                else
                                                    dConstVal += ((lstCost[iCnt1].dCapacityCost > 0) ? lstCost[iCnt1].dCapacityCost / Convert.ToDouble(tempdenominator) : 0.0);
                                            }
                                        }



                                    }

                                }
                            }
                            else
                            {
                                // A zero output quantity gives a rate of 0 instead of dividing by
                                // it.
                                if (dOutputQuantity != 0)
                                {
                                    if (!bMultipleWorkCenter)
                                    {
                                        dConstVal = dConstVal / dOutputQuantity;
                                        dLastQty = Convert.ToDouble(dOutputQuantity);

                                    }
                                    else
                                    {
                                        dConstVal = dConstVal / dOutputQuantity;

                                        dHeaderCost = dHeaderCost / (bJobOrder ? dJobQtyQuantity : dQtyQuantity);
                                        dConstVal = dConstVal + dHeaderCost;
                                        dLastQty = dOutputQuantity;
                                    }
                                }
                                else
                                    dConstVal = 0;
                            }
                            // The per-unit rate replaces the total stored in the element before
                            // the element is added to arrOutput.
                            storageCalcElement.dRate = Convert.ToDecimal(dConstVal);
                        }


                        // Reading Count here throws when lstBiProducts was never set. With an
                        // empty list, main outputs keep the rate computed above and by-products
                        // are not priced.
                        if (lstBiProducts.Count > 0)
                        {
                            decimal dProductCost = 0;
                            decimal dTotalQty = 0;
                            double iNumArray = 1;

                            // A main output in a multi-node hierarchy is re-priced. The node value
                            // is rate times total quantity, cost percent is applied, and the
                            // result is divided back to a unit rate. With rate 12, 100 units and
                            // 80 percent, the value is 1200, the product cost 960 and the rate
                            // 9.6.
                            if (arrNodeDetails.Count > 1 && iOutputType == 0)
                            {
                                isCapacitySingleWC = false;
                                dTotalQty = lstAlreadyReceivedDetails.Where(s => s.iProdOrderId == bd.ProductionOrderId && s.iProcessId == bd.iNode && s.iProductId == bd.ProductId).FirstOrDefault().dTotalPlannedQty;

                                // Multiple work centers: the total quantity is widened by earlier
                                // receipts, and iNumArray scales the cost to the part of the plan
                                // not yet received.
                                if (!isMutipleNodeForCost)
                                {

                                    if (bd.iStatus != 4)
                                    {
                                        if ((dTotalQty + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved > 0)
                                        {
                                            isCapacitySingleWC = true;
                                            // With 100 planned and 40 already received, iNumArray
                                            // is 0.6, so 60 percent of the value is kept and the
                                            // rate is spread over the quantity done.
                                            iNumArray = Convert.ToDouble((bd.dTotalPlanned - bd.dAlreadyRecieved) / bd.dTotalPlanned);
                                            dTotalQty += bd.dAlreadyRecieved;
                                        }
                                        else
                                        {
                                            dTotalQty = ((dTotalQty + bd.dAlreadyRecieved) > bd.dQuantity ? (dTotalQty + bd.dAlreadyRecieved) : bd.dQuantity);
                                        }
                                    }
                                    else
                                    {
                                        if ((dTotalQty + bd.dAlreadyRecieved) < bd.dTotalPlanned)
                                        {
                                            iNumArray = Convert.ToDouble((bd.dTotalPlanned - bd.dAlreadyRecieved) / bd.dTotalPlanned);
                                            dTotalQty += bd.dAlreadyRecieved;
                                            isCapacitySingleWC = true;
                                        }
                                        else if ((dTotalQty + bd.dAlreadyRecieved) > bd.dTotalPlanned)
                                        {
                                            isCapacitySingleWC = true;
                                            dTotalQty += bd.dAlreadyRecieved;
                                            iNumArray = Convert.ToDouble((bd.dTotalPlanned - bd.dAlreadyRecieved) / bd.dTotalPlanned);
                                        }
                                        else
                                        {
                                            dTotalQty += bd.dAlreadyRecieved;
                                        }
                                    }
                                    if (!isCapacitySingleWC)
                                    {
                                        dFactorNodeCost = Convert.ToDouble(storageElement.dRate * dTotalQty);
                                    }
                                    else
                                    {
                                        dFactorNodeCost = Convert.ToDouble(storageElement.dRate * dTotalQty);
                                        dFactorNodeCost *= iNumArray;
                                    }
                                    // The cost percent comes from the output's percentage rule.
                                    // With a percentage of 0 the main product rate becomes 0.
                                    dProductCost = Convert.ToDecimal(dFactorNodeCost * storageElement.dCostPercent) / 100M;
                                    if (!isCapacitySingleWC)
                                        storageElement.dRate = dProductCost / dTotalQty;
                                    else
                                        storageElement.dRate = dProductCost / bd.dDone;
                                }
                                else
                                {
                                    // Multi-node on one work center: the value is rate times total
                                    // quantity, reduced by the cost percent and spread over the
                                    // quantity done.
                                    dFactorNodeCost = Convert.ToDouble(storageElement.dRate * dTotalQty);
                                    dProductCost = Convert.ToDecimal(dFactorNodeCost * storageElement.dCostPercent) / 100M;
                                    storageElement.dRate = dProductCost / bd.dDone;
                                }
                            }
                            else
                            {
                                // A single node marks the capacity as single-work-center, which
                                // selects the by-product quantity rule under status 4.
                                if (arrNodeDetails.Count == 1) isCapacitySingleWC = true;
                            }

                            // A by-product takes its percentage of the current factory cost. With
                            // factory cost 1000, sValue 10 and 20 units, the rate is 5. A product
                            // missing from lstBiProducts makes objBi null and throws, and sValue
                            // text that is not a number makes the conversion throw.
                            if (iOutputType == 2)
                            {
                                var objBi = lstBiProducts.Where(p => p.iProductId == prod.iProductId).FirstOrDefault();
                                if (strCosting == string.Empty)
                                {
                                    strCosting = "0";
                                }
                                storageCalcElement = new IdRateQtyReceipt();
                                storageCalcElement.iProductId = prod.iProductId;
                                storageCalcElement.dRate = 0;
                                storageCalcElement.dQuantity = Convert.ToDouble(objBi.dQtyToRecieve);
                                storageCalcElement.dCostPercent = Convert.ToDouble(strCosting);
                                storageCalcElement.bMainProduct = iOutputType == 0 ? true : false;
                                storageElement = storageCalcElement;
                                dProductCost = Convert.ToDecimal(dFactorNodeCost * storageElement.dCostPercent / 100.0);
                                decimal dBiQty = 0;
                                // The quantity used to divide is this receipt's by-product
                                // quantity, or that plus earlier receipts, or the total or
                                // released quantity, depending on status and plan coverage. A
                                // quantity of 0 makes the decimal division throw
                                // DivideByZeroException.
                                if (!isMutipleNodeForCost)
                                {
                                    if (bd.iStatus != 4)
                                    {
                                        if (objBi.dQtyToRecieve + objBi.dAlreadyRecievedQty > objBi.dTotalQty && objBi.dAlreadyRecievedQty > 0)
                                        {
                                            dBiQty = objBi.dQtyToRecieve;
                                        }
                                        else
                                        {
                                            if (objBi.dPartialReleasedQty == objBi.dTotalQty)
                                                dBiQty = objBi.dQtyToRecieve + objBi.dAlreadyRecievedQty > objBi.dTotalQty ? objBi.dQtyToRecieve + objBi.dAlreadyRecievedQty : objBi.dTotalQty;
                                            else
                                                dBiQty = objBi.dQtyToRecieve + objBi.dAlreadyRecievedQty > objBi.dPartialReleasedQty ? objBi.dQtyToRecieve + objBi.dAlreadyRecievedQty : objBi.dPartialReleasedQty;
                                        }
                                    }
                                    else
                                    {
                                        if (!isCapacitySingleWC)
                                        {
                                            dBiQty = objBi.dQtyToRecieve + objBi.dAlreadyRecievedQty;
                                        }
                                        else
                                        {
                                            if (bd.dQuantity == bd.dDone + bd.dAlreadyRecieved)
                                                dBiQty = objBi.dQtyToRecieve + objBi.dAlreadyRecievedQty;
                                            else
                                                dBiQty = objBi.dQtyToRecieve;
                                        }
                                    }
                                }
                                else
                                {
                                    dBiQty = objBi.dQtyToRecieve;
                                }
                                storageElement.dRate = dProductCost / dBiQty;
                            }
                        }

                        // Every output row adds one element, in the order the output query
                        // returned the rows.
                        arrOutput.Add(storageElement);
                        iEleIdx++;
                    }
                    reader.Close();

                    // Collects the insert statements for the node's child cost rows, so they run
                    // as one batch after the material cost rows are written.
                    strSqlCost = new StringBuilder();

                    // Gets the header ids of this node's existing material cost rows as one
                    // comma-joined string built with FOR XML PATH and STUFF. With no rows the
                    // value is NULL, which becomes an empty string, and nothing is deleted.
                    var selectCommands = string.Format(@"Select(Stuff((Select ', ' + CAST(iHeaderId as VARCHAR) From tMRP_MaterialCost{2} where iPOId={0} and iProcessId={1} FOR XML PATH('')),1,2,''))", bd.ProductionOrderId, iNode, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                    cmdNode = db.GetSqlStringCommand(selectCommands);
                    cmdNode.CommandTimeout = 0;
                    // The ids are separated by a comma and a space. After Split the leading spaces
                    // stay, and Convert.ToInt32 ignores them.
                    strCostids = ((object)db.ExecuteScalar(cmdNode, Trans)).ToString();
                    StringBuilder strTotalCommands = new StringBuilder();
                    if (strCostids.Length > 0)
                    {
                        var arrCosts = strCostids.Split(',');
                        #region deleting of the records from all tables
                        string total = string.Empty;
                        // Only headers that no tMRP_WIPHeader row uses are collected for deletion.
                        // Cost rows linked to a WIP header are left in place.
                        foreach (var cId in arrCosts)
                        {
                            selectCommands = string.Format("Select count(*) from tMRP_WIPHeader{1} where iHeaderId ={0}", Convert.ToInt32(cId), Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                            cmdNode = db.GetSqlStringCommand(selectCommands);
                            cmdNode.CommandTimeout = 0;
                            var isWipExist = Convert.ToInt32(db.ExecuteScalar(cmdNode, Trans));
                            if (!(isWipExist > 0))
                            {
                                total = total + cId + ",";

                            }
                        }
                        if (total.Length > 0)
                        {
                            total = total.Length > 0 ? total.Remove(total.Length - 1) : total;
                            // The cost ids under the collected headers are fetched, then input,
                            // warehouse, PRT, material and capacity cost rows for those ids are
                            // deleted in one batch under the caller's transaction.
                            selectCommands = string.Format("Select(Stuff((Select ', ' + CAST(iCostId as VARCHAR) From tMRP_MaterialCost{1} where iHeaderId in ({0}) FOR XML PATH('')),1,2,''))", total, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                            cmdNode = db.GetSqlStringCommand(selectCommands);
                            cmdNode.CommandTimeout = 0;
                            strCostids = ((object)db.ExecuteScalar(cmdNode, Trans)).ToString();
                            strTotalCommands.Append(String.Format("delete from tMRP_InputCost{1} where iCostId in ({0});", strCostids, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                            strTotalCommands.Append(String.Format("delete from tMRP_WarehouseCost{1} where iCostId in ({0});", strCostids, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                            strTotalCommands.Append(String.Format("delete from tMRP_PRTCost{1} where iCostId in ({0});", strCostids, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                            strTotalCommands.Append(String.Format("delete from tMRP_MaterialCost{1} where iCostId in ({0});", strCostids, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                            strTotalCommands.Append(String.Format("delete from tMRP_CapacityCost{1} where iCostId in ({0});", strCostids, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                            cmdNode.CommandText = strTotalCommands.ToString();
                            db.ExecuteNonQuery(cmdNode, Trans);
                        }
                        #endregion
                    }

                    strSqlCost = new StringBuilder();
                    // Writes one tMRP_MaterialCost row per output element, with the receipt
                    // quantity and the per-unit rate, and reads back its identity.
                    if (arrOutput.Count > 0)
                    {

                        for (iEleIdx = 0; iEleIdx < arrOutput.Count; iEleIdx++)
                        {
                            arrCostRec = (IdRateQtyReceipt)arrOutput[iEleIdx];
                            // The identity comes from @@IDENTITY in the same batch. Rework and
                            // packing plan ids are written as 0.
                            strSql = string.Format(@"declare @iCostId int;
	                            insert into tMRP_MaterialCost{0}(iPOId, iProcessId, iProductId, dQuantity, dCost,iReworkPlanID,iPackingPlanID) values ({1}, {2}, {3}, {4}, {5},{6},{7})
	                            set  @iCostId = @@IDENTITY
	                            select  @iCostId", Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId), bd.ProductionOrderId, iNode, arrCostRec.iProductId, arrCostRec.dQuantity, Convert.ToDouble(arrCostRec.dRate), 0, 0);

                            cmdNode = db.GetSqlStringCommand(strSql);
                            iCnt = Convert.ToInt32(db.ExecuteScalar(cmdNode, Trans));

                            // Each new cost id is returned to the caller through strCostIds, with
                            // a trailing comma.
                            strCostIds += iCnt.ToString() + ",";

                            // A PRT row is queued only when a PRT cost remains. That happens only
                            // at the receipt node of a job order, because every other case has
                            // cleared it.
                            if (bd.dPrtInputCost > 0 && iCnt != 0)
                            {
                                strSqlCost.Append(String.Format("insert into tMRP_PRTCost{2} values ({0}, {1});", iCnt, bd.dPrtInputCost, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                            }
                            // Warehouse cost records the node's work center and the full capacity
                            // total. Its quantity is 1 for job orders, else the output's quantity.
                            if (dHeaderCost > 0 && iCnt != 0)
                            {
                                strSqlCost.Append(String.Format(
                                    "insert into tMRP_WarehouseCost{4} values ({0}, {1}, {2}, {3});", iCnt, iWorkCenterId,
                                    (bJobOrder) ? 1 : Convert.ToDecimal(arrCostRec.dQuantity), dHeaderCost,
                                    Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                            }

                            #region input cost
                            // Issued inputs are attached only to the main product's cost row.
                            // By-product rows get no input cost lines.
                            if (arrCostRec.bMainProduct)
                            {

                                if (iCnt != 0)
                                {
                                    string strOldList = strOldProcess.TrimEnd(',');

                                    string inputQuery = string.Empty;
                                    if ((object)strOldProcess != null && strOldProcess != string.Empty)
                                    {
                                        // Each id of the list, such as (3,5), is compared
                                        // separately with iSubProcess by NOT IN.
                                        inputQuery = string.Format("select iSubProcess, iProductId, (fQuantity * fRate) fCost,fQuantity from tMRP_Issues{2} with (readuncommitted) where iProductionOrderId={0}  and iSubProcess not in ({1})", bd.ProductionOrderId, strOldList, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                                    }
                                    else
                                    {
                                        // With no excluded nodes, every issue of the production
                                        // order is read. The node filter below narrows the rows to
                                        // the nodes collected since the last write.
                                        inputQuery = string.Format("select iSubProcess, iProductId, (fQuantity * fRate) fCost,fQuantity from tMRP_Issues{1} with (readuncommitted) where iProductionOrderId={0}", bd.ProductionOrderId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                                    }
                                    cmdNode = db.GetSqlStringCommand(inputQuery);
                                    cmdNode.CommandTimeout = 0;
                                    reader = (IDataReader)db.ExecuteReader(cmdNode);
                                    while (reader.Read())
                                    {
                                        // Each read appends to arrIssuesMain, so the list keeps
                                        // the issues of earlier outputs and earlier nodes as well.
                                        arrIssuesMain.Add(new IdRateQtyReceipt
                                        {
                                            iProductId = Convert.ToInt32(reader["iProductId"]),
                                            dRate = Convert.ToDecimal(reader["fCost"]),
                                            dQuantity = Convert.ToDouble(reader["fQuantity"]),
                                            iProcess = Convert.ToInt32(reader["iSubProcess"])
                                        });
                                    }
                                    reader.Close();

                                    // Matches issues to nodes by whole id in the comma-joined
                                    // node list, so an iProcess of 1 does not match a list
                                    // such as "12".
                                    string strNodeList = "," + strNodes.TrimEnd(',') + ",";
                                    var arrIssueList = arrIssuesMain.OfType<IdRateQtyReceipt>().ToList();
                                    arrIssueList = arrIssueList.Where(s => strNodeList.Contains("," + s.iProcess.ToString() + ",")).ToList();

                                    if (arrIssueList != null & arrIssueList.Count > 0)
                                    {
                                        for (int iIndProf = 0; iIndProf < arrIssueList.Count; iIndProf++)
                                        {
                                            issueElement = arrIssueList[iIndProf];
                                            // An issue with no cost is priced at the highest
                                            // recorded material cost of that product, multiplied
                                            // by the issued quantity so that it matches the
                                            // quantity-times-rate cost read from the query.
                                            if (issueElement.dRate == 0)
                                            {
                                                cmdNode.CommandType = CommandType.Text;
                                                cmdNode.CommandText = String.Format(@"select isnull(MAX(dCost),0) from tMRP_MaterialCost{1}  with (readcommitted) where iProductId = {0}", issueElement.iProductId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                                                dInputsCost = Convert.ToDouble(db.ExecuteScalar(cmdNode, Trans));
                                                if (dInputsCost > 0)
                                                {
                                                    issueElement.dRate = Convert.ToDecimal(dInputsCost);
                                                    issueElement.dRate = issueElement.dRate * Convert.ToDecimal(issueElement.dQuantity);
                                                }
                                            }
                                            // Input cost lines are queued only for outputs whose
                                            // dOutputType is 0.
                                            if (((IdRateQtyReceipt)arrOutput[iEleIdx]).dOutputType == 0)
                                                strSqlCost.Append(String.Format("insert into tMRP_InputCost{4} values ({0}, {1}, {2}, {3});", iCnt, issueElement.iProductId, issueElement.dQuantity, issueElement.dRate, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                                        }
                                    }
                                }
                            }
                            #endregion


                        }
                    }
                    else
                    {
                        // A node without routing outputs still gets one material cost row, with
                        // the default product and quantity of a new element and the node's value
                        // as its cost.
                        storageCalcElement = new IdRateQtyReceipt();

                        string strCostIDS = String.Format(@" declare @iCostId int;
                            insert into tMRP_MaterialCost{0}(iPOId, iProcessId, iProductId, dQuantity, dCost, iReworkPlanId, iPackingPlanId) values({1}, {2}, {3}, {4}, {5}, {6}, {7})
                            set  @iCostId = @@IDENTITY
                            select  @iCostId", Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId), bd.ProductionOrderId, iNode, storageCalcElement.iProductId, storageCalcElement.dQuantity, dConstVal, 0, 0);
                        cmdNode = db.GetSqlStringCommand(strCostIDS);
                        cmdNode.CommandTimeout = 0;
                        cmdNode.CommandType = CommandType.Text;
                        iCnt = Convert.ToInt32(db.ExecuteScalar(cmdNode, Trans));
                        strCostIds += iCnt.ToString() + ",";

                        if (bd.dPrtInputCost > 0 && iCnt != 0)
                        {
                            strSqlCost.Append(String.Format("insert into tMRP_PRTCost{2} values ({0}, {1});", iCnt, bd.dPrtInputCost, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                        }
                        // Here the warehouse cost is scaled to the quantity done. A capacity total
                        // of 600, 200 planned capacity units and 50 done gives 150. A dQtyProduced
                        // of 0 gives an infinite or NaN result, because this is double division.
                        if (dHeaderCost > 0 && iCnt != 0)
                        {
                            strSqlCost.Append(String.Format(
                                "insert into tMRP_WarehouseCost{4} values ({0}, {1}, {2}, {3});", iCnt, iWorkCenterId,
                                (bJobOrder) ? 1 : bd.dDone, dHeaderCost / dQtyProduced * Convert.ToDouble(bd.dDone),
                                Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                        }


                        #region input cost
                        if (storageCalcElement.bMainProduct)
                        {
                            if (iCnt != 0)
                            {
                                // The trailing comma is removed. The remaining list is compared as
                                // one quoted text value in NOT IN.
                                strOldProcess = strOldProcess.Length > 0 ? strOldProcess.Remove(strOldProcess.Length - 1) : strOldProcess;
                                string inputQuery = string.Empty;
                                if ((object)strOldProcess != null && strOldProcess != string.Empty)
                                {
                                    inputQuery = string.Format("select iSubProcess, iProductId, (fQuantity * fRate) fCost,fQuantity from tMRP_Issues{2} with (readuncommitted) where iProductionOrderId={0}  and iSubProcess not in ('{1}')", bd.ProductionOrderId, strOldProcess, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                                }
                                else
                                {
                                    inputQuery = string.Format("select iSubProcess, iProductId, (fQuantity * fRate) fCost,fQuantity from tMRP_Issues{1} with (readuncommitted) where iProductionOrderId={0}", bd.ProductionOrderId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                                }
                                cmdNode = db.GetSqlStringCommand(inputQuery);
                                cmdNode.CommandTimeout = 0;
                                reader = (IDataReader)db.ExecuteReader(cmdNode);
                                while (reader.Read())
                                {
                                    arrIssuesMain.Add(new IdRateQtyReceipt
                                    {
                                        iProductId = Convert.ToInt32(reader["iProductId"]),
                                        dRate = Convert.ToDecimal(reader["fCost"]),
                                        dQuantity = Convert.ToDouble(reader["fQuantity"]),
                                        iProcess = Convert.ToInt32(reader["iSubProcess"])
                                    });
                                }
                                reader.Close();

                                // The trailing comma of the node list is removed. Issues are then
                                // kept when their sub-process id appears anywhere as text in the
                                // list.
                                if (strNodes.Length >= 2 && strNodes.Substring(strNodes.Length - 1, 1) == ",")
                                {
                                    strNodes = strNodes.Remove(strNodes.Length - 1);
                                }
                                var arrIssueList = arrIssuesMain.OfType<IdRateQtyReceipt>().ToList();
                                arrIssueList = arrIssueList.Where(s => strNodes.Contains(s.iProcess.ToString())).ToList();

                                if (arrIssueList != null & arrIssueList.Count > 0)
                                {
                                    for (int iIndProf = 0; iIndProf < arrIssueList.Count; iIndProf++)
                                    {
                                        issueElement = arrIssueList[iIndProf];
                                        if (issueElement.dRate == 0)
                                        {
                                            cmdNode.CommandType = CommandType.Text;
                                            cmdNode.CommandText = String.Format(@"select isnull(MAX(dCost),0) from tMRP_MaterialCost{1}  with (readcommitted) where iProductId = {0}", issueElement.iProductId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                                            dInputsCost = Convert.ToDouble(db.ExecuteScalar(cmdNode, Trans));
                                            if (dInputsCost > 0)
                                            {
                                                issueElement.dRate = Convert.ToDecimal(dInputsCost);
                                                issueElement.dRate = issueElement.dRate * Convert.ToDecimal(issueElement.dQuantity);
                                            }
                                        }
                                        strSqlCost.Append(String.Format("insert into tMRP_InputCost{4} values ({0}, {1}, {2}, {3});", iCnt, issueElement.iProductId, issueElement.dQuantity, issueElement.dRate, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId)));
                                    }
                                }
                            }
                        }

                        #endregion
                    }

                    // Child cost rows of the node are written in one batch. Only then is the node
                    // list cleared, so nodes that wrote nothing stay in the list for the next
                    // node's input match.
                    if (strSqlCost.Length > 0)
                    {
                        cmdNode.CommandType = CommandType.Text;
                        cmdNode.CommandText = strSqlCost.ToString();
                        db.ExecuteNonQuery(cmdNode, Trans);

                        strNodes = string.Empty;
                    }
                    else
                    {
                        // When nothing was queued, a node that has routing outputs is remembered
                        // in strOldProcess, so its issues are left out of later input-cost
                        // queries.
                        strSql = string.Format("select count(1) from mMRP_RoutingOutput where iBodyId={0}",iNode);
                        cmdNode = db.GetSqlStringCommand(strSql);
                        cmdNode.CommandTimeout = 0;
                        var temp = Convert.ToInt32(db.ExecuteScalar(cmdNode));
                        if (temp > 0)
                            strOldProcess += iNode + ",";

                    }

                    // Capacity rows are written only when the node had capacity cost and a
                    // material cost row exists. Every non-empty row gathered so far in
                    // lstCapCosting is linked to the last cost id, and its identity is returned
                    // through strCapCostIds.
                    if (dHeaderCost > 0 && iCnt != 0)
                    {

                        for (j = 0; j < lstCapCosting.Count; j++)
                        {
                            if (lstCapCosting[j].fQty != 0 || lstCapCosting[j].dValue != 0)
                            {
                                strSql = String.Format("Insert Into tMRP_CapacityCost{8} (iProdOrder,iProcessNode,iWorkCenter,iCapacity,dCost,iCostId,dQty,bStaticValue) Values ({0},{1},{2},{3},{4},{5},{6},{7}); Select @@Identity", bd.ProductionOrderId, lstCapCosting[j].iProcessId, lstCapCosting[j].iWorkCenter, lstCapCosting[j].iCapacity, lstCapCosting[j].dValue, iCnt, lstCapCosting[j].fQty,lstCapCosting[j].bStaticValue ? 1 : 0, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                                cmdNode.CommandType = CommandType.Text;


                                cmdNode.CommandText = strSql;
                                int iCapCostId = Convert.ToInt32(db.ExecuteScalar(cmdNode, Trans));
                                strCapCostIds += iCapCostId.ToString() + ",";


                            }
                        }

                    }
                    // At the receipt node, a positive rate adds lines to arrCost: first the main
                    // product line with product id 0, the rate and the output quantity, then the
                    // costing account lines.
                    if (bd.iNode == iNode && dConstVal > 0)
                    {

                        //First One is For Main Product, rest are for Costing.
                        storageElement = new IdRateQtyReceipt();
                        storageElement.iProductId = 0;
                        storageElement.dRate = Convert.ToDecimal(dConstVal);
                        storageElement.dQuantity = dOutputQuantity;
                        storageElement.bMainProduct = true;
                        arrCost.Add(storageElement);

                        // A job order adds one line for the node's costing account at the in-house
                        // rate. This is also the only place where the returned total grows, so
                        // non-job orders return 0.
                        if (bJobOrder)
                        {
                            storageElement = new IdRateQtyReceipt();
                            storageElement.iProductId = iCostingAccount; //Costing Account of Node
                            storageElement.dRate = Convert.ToDecimal(dInhouseCost);
                            storageElement.dQuantity = dOutputQuantity;
                            storageElement.bMainProduct = false;
                            arrCost.Add(storageElement);

                            dTotalProductCost += dInhouseCost;
                        }
                        else
                        {
                            // Outside job orders, each capacity adds its cost account and value
                            // with quantity 1.
                            if (arrCapCost != null)
                            {
                                for (j = 0; j < arrCapCost.Length; j++)
                                {
                                    storageElement = new IdRateQtyReceipt();
                                    storageElement.iProductId = arrCapCost[j].iCostAccount; //Costing Account of Node
                                    storageElement.dRate = Convert.ToDecimal(arrCapCost[j].dValue);
                                    storageElement.dQuantity = 1;
                                    storageElement.bMainProduct = false;
                                    arrCost.Add(storageElement);
                                }
                            }
                        }
                    }
                }

                //After foreach node calculate 
                if (bDetailCosting)
                {
                    // Detail costing builds an overhead figure from input cost, rescales the
                    // capacity rows to the quantity done and sums both into the caller's costing
                    // categories.
                    double dOverHeadCost = 0.0;
                    isCapacitySingleWC = false;
                    decimal dQtyIssued = bd.dDone;
                    // With several nodes the input cost is the sum over all nodes. With one node
                    // it is whatever dInputsCost holds at this point.
                    if (arrNodeDetails.Count > 1)
                    {
                        dInputsCost = 0;
                        for (int iCnt1 = 0; iCnt1 < lstCost.Count; iCnt1++)
                        { 
                            dInputsCost += lstCost[iCnt1].dInputCost;
                        }
                    }
                    //If order is for whole quantity :
                    if ((dQtyIssued + bd.dAlreadyRecieved) > bd.dQuantity && bd.dAlreadyRecieved > 0)
                    {
                        if (bd.dAlreadyRecieved > bd.dQuantity)
                        {
                            dOverHeadCost = 0;
                        }
                        else
                        {
                            if (bd.iStatus == 4)
                            {
                                if (bd.dAlreadyRecieved > 0)
                                {
                                    // The divisor is the released quantity, or the planned total
                                    // when all of it is released. With input cost 1000, 40
                                    // received and 100 released, 400 is covered and the overhead
                                    // is 600.
                                    var temp8 = Convert.ToDouble(dInputsCost * Convert.ToDouble(bd.dAlreadyRecieved) / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                                    dOverHeadCost = dInputsCost - temp8;
                                }
                                else
                                {
                                    dOverHeadCost = dInputsCost;
                                }
                            }
                            else
                            {
                                if (bd.dAlreadyRecieved > 0)
                                {
                                    var temp8 = Convert.ToDouble(dInputsCost * Convert.ToDouble(bd.dAlreadyRecieved) / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                                    dOverHeadCost = dInputsCost - temp8;
                                }
                                else
                                {
                                    dOverHeadCost = dInputsCost;
                                }
                            }
                        }
                    }//If order is WIP
                    else if ((dQtyIssued + bd.dAlreadyRecieved) < (bd.dPartialReleasedQuantity == bd.dTotalPlanned ? bd.dTotalPlanned : bd.dPartialReleasedQuantity))
                    {
                        if (bd.iStatus == 4)
                        {
                            if (bd.dAlreadyRecieved > 0)
                            {
                                var temp8 = Convert.ToDouble(dInputsCost * Convert.ToDouble(bd.dAlreadyRecieved) / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));

                                dOverHeadCost = dInputsCost - temp8;

                            }
                            else
                            {
                                dOverHeadCost = dInputsCost;
                            }
                        }
                        else
                        {
                            dOverHeadCost = Convert.ToDouble(dInputsCost * Convert.ToDouble(dQtyIssued) / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                        }
                    }//If post part of a job order 
                    else
                    {
                        // In the remaining case the quantity done is capped at the released
                        // quantity before the proportional share is taken.
                        dQtyIssued = bd.dDone > bd.dPartialReleasedQuantity ? bd.dPartialReleasedQuantity : bd.dDone;
                        dOverHeadCost = Convert.ToDouble(dInputsCost * Convert.ToDouble(dQtyIssued) / (Convert.ToDouble(bd.dPartialReleasedQuantity) == Convert.ToDouble(bd.dTotalPlanned) ? Convert.ToDouble(bd.dTotalPlanned) : Convert.ToDouble(bd.dPartialReleasedQuantity)));
                    }
                    // The returned capacity list is the same object as lstCapCosting, so the
                    // rescaling below changes the rows the method gathered. A row with zero
                    // quantity yields infinity or NaN, because this is double division.
                    capacityCostingData = lstCapCosting;
                    if (capacityCostingData != null && capacityCostingData.Count > 0)
                    {
                        for (int j1 = 0; j1 < capacityCostingData.Count; j1++)
                        {
                            // A value of 200 over 80 units with 40 done becomes 100, and the
                            // quantity becomes 40.
                            capacityCostingData[j1].dValue = capacityCostingData[j1].dValue / capacityCostingData[j1].fQty * Convert.ToDouble(bd.dDone);
                            capacityCostingData[j1].fQty = Convert.ToDouble(bd.dDone);
                        }
                        // The overhead goes in at index 0 with category -1, so it is matched by
                        // costing type 0 in the category step below.
                        capacityCostingData.Insert(0, new CapacityCostingData { fQty = capacityCostingData[0].fQty, dValue = dOverHeadCost, iCapacityCatogeory = -1 });
                    }
                    List<DetailPricesMaster> lstDetailPrices = new List<DetailPricesMaster>();
                    for (int j1 = 0; j1 < lstDetailCosting.Count; j1++)
                    {
                        // Capacity rows are matched to a costing category when the capacity
                        // category plus 1 equals the category's costing type.
                        List<CapacityCostingData> lstDetCosting = capacityCostingData.Where(p => p.iCapacityCatogeory + 1 == lstDetailCosting[j1].CostingType).ToList();
                        DetailPricesMaster detPrice = new DetailPricesMaster();
                        double dValue = 0.0;

                        for (int j2 = 0; j2 < lstDetCosting.Count; j2++)
                        {
                            dValue += lstDetCosting[j2].dValue;
                            // The category fields are set only inside the loop. A category with no
                            // matching rows therefore keeps its IsCategoryCheck unset and is added
                            // only if that value is already true.
                            detPrice.MapField = (int)lstDetailCosting[j1].ColMap;
                            detPrice.CostingType = lstDetailCosting[j1].CostingType;
                            detPrice.CategoryID = lstDetailCosting[j1].SceenFieldId;
                            detPrice.CategoryName = lstDetailCosting[j1].CostingTypeName;
                            detPrice.IsCategoryCheck = lstDetailCosting[j1].bSelect;
                        }
                        detPrice.CategoryWiseCost = dValue;
                        if(detPrice.IsCategoryCheck)
                            lstDetailPrices.Add(detPrice);
                    }
                    if (bDetailCosting)
                    {
                        arrDetailPrices = lstDetailPrices.ToArray();
                    }
                }
            }
            catch (Exception)
            {

                // Any exception rolls back the caller's transaction, so every insert and delete
                // made here and by earlier work in the same transaction is lost. The exception is
                // then passed on to the caller; only the local arrCost parameter is set to null.
                Trans.Rollback();
                arrCost = null;
                throw;
            }
            // The result is the summed in-house cost of the job order's receipt node, or 0 when no
            // job order line was added.
            return dTotalProductCost;
        }

        /// <summary>
        /// Builds one SQL batch from the order and receipt fields. It fills a node table from the
        /// order's routing and returns it, filtered to the process hierarchy of the receipt node
        /// and product, followed by the issue lines.
        /// </summary>
        private string GetNodesQuery(Costing bd, int iJobOrderId, int iCompanyId)
        {
            string bodyQuery = string.Empty;      // time consumed and qty in the processes to calculate the rate of labour type           

            try
            {
                // @dQty is the job order's released quantity, or the summed order body quantity of
                // the product. Each node's rate is the released cost price divided by the larger
                // of done and issued quantity: a cost of 5000 with 40 done and 50 issued gives
                // 100. With no release row, the rate falls back to 1.
                bodyQuery = string.Format(@"declare @iPO INT = {1}, @JobOrderId INT = {2}, @iProductId INT = {3}, @OutputType int = {4}, @iProcessId int = {5}
                DECLARE @iBodyId INT;
                DECLARE @iWorkCenterId INT;
                DECLARE @iCostingAccount INT;
                DECLARE @dDuration DECIMAL(20,9);
                DECLARE @dQty DECIMAL(20,9);
                DECLARE @dSumQty DECIMAL(20,9);
                DECLARE @dIssueQty DECIMAL(20,9);
                DECLARE @dRate DECIMAL(20,9);
                DECLARE @iRowCount INT;
                DECLARE @index INT;
                DECLARE @iNodeSeq INT;
                declare @iNodeSeqFilter int = 0
                DECLARE @NodeTable TABLE(iNodeId INT, dDuration DECIMAL(20,9), dQty DECIMAL(20,9), dRate DECIMAL(20,9), dIssueQty DECIMAL(20,9), iWorkCenterId INT, iCostingAccount INT, iNodeSeq int);
                            DECLARE @bodyTable TABLE(id INT IDENTITY(1, 1), iBodyId INT, iWorkCenterId INT, iCostingAccount INT, iNodeSeq int)

                SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
                SET @dQty = 0.0
                SET @dIssueQty = 1.0;
                            if (@JobOrderId > 0)
                                Select @dQty = tMRP_PartialReleasedProdOrd{0}.fQuantity From tMRP_PartialReleasedProdOrd{0}
                            where iProdOrderId = @iPO And iJobOrderId = @JobOrderId   
                else  
                SELECT @dQty = SUM(fQuantity) FROM tMRP_prodorderbody{0}
                            WHERE iProdOrderId = @iPO AND iItem = @iProductId
                INSERT INTO @bodyTable SELECT node.iBodyId, node.iWorkCenterId,ISNULL(muMrp_WorkCenter_Capacity_Details.iCostingAccount, 0)iCostingAccount,iNodeSeq
                    from mMRP_RoutingNodes node join tMRP_prodorder{0}
                            po on node.iHeaderId = po.iRoutingID
                    JOIN mMrp_WorkCenter  ON node.iWorkCenterId = mMrp_WorkCenter.iMasterId
                inner join muMrp_WorkCenter on mMrp_WorkCenter.iMasterId = muMrp_WorkCenter.iMasterId
                inner join mMrp_WorkCenterTreeDetails on  mMrp_WorkCenterTreeDetails.iMasterId = muMrp_WorkCenter.iMasterId
                and mMrp_WorkCenterTreeDetails.iTreeId = 0 And iStatus < 5
                    JOIN muMrp_WorkCenter_Capacity_Details ON mMrp_WorkCenter.iMasterId = muMrp_WorkCenter_Capacity_Details.iMasterId
                    WHERE po.iProdOrderId = @iPO Group by node.iBodyId, node.iWorkCenterId,ISNULL(muMrp_WorkCenter_Capacity_Details.iCostingAccount, 0),node.iNodeSeq order by node.iNodeSeq
                SET @iRowCount = @@ROWCOUNT
                SET @index = 1
                WHILE @index <= @iRowCount
                BEGIN
                    SELECT @iBodyId = iBodyId, @iWorkCenterId = iWorkCenterId, @iCostingAccount = iCostingAccount,@iNodeSeq = iNodeSeq FROM @bodyTable WHERE id = @index
                    SELECT @dDuration = SUM(dDuration) FROM tMRP_wipbody{0}
                            WHERE iProdOrder = @iPO AND iProcessNode = @iBodyId AND iProductId = @iProductId
                    if (@JobOrderId > 0)
                                SELECT @dSumQty = ISNULL(SUM(dDoneNow), 0) FROM tMRP_wipbody{0}
                            inner join tMRP_WIPHeader{0}
                            on tMRP_WIPHeader{0}.iHeaderId = tMRP_wipbody{0}.iHeaderId WHERE iProdOrder = @iPO and iJobOrderId = @JobOrderId AND iProductId = @iProductId
                    Else
                    SELECT @dSumQty = ISNULL(SUM(dDoneNow), 0) FROM tMRP_wipbody{0}
                            WHERE iProdOrder = @iPO AND iProductId = @iProductId
                    SELECT @dRate = fCostPrice, @dIssueQty = fQuantity FROM tMRP_PartialReleasedProdOrd{0}
                            WHERE iProdOrderId = @iPO AND iJobOrderId = @JobOrderId
                    IF @dSumQty > @dIssueQty
                        SET @dRate = @dRate / @dSumQty
                    ELSE
                        SET @dRate = @dRate / @dIssueQty
                    INSERT INTO @NodeTable VALUES(@iBodyId, ISNULL(@dDuration, 0), ISNULL(@dQty, 0), ISNULL(@dRate, 1), @dIssueQty, @iWorkCenterId, @iCostingAccount,@iNodeSeq)        
                    SET @index = @index + 1
                END

                SELECT iNodeId, dDuration, dQty, dRate, isnull(@dIssueQty, 1)[dCapacityQty], iWorkCenterId, iCostingAccount,iNodeSeq FROM @NodeTable
                    where iNodeId in (select a.iBodyId from dbo.fMRP_GetProcessHeirachyForCosting(@iProcessId, @iProductId) as a)  

                IF @JobOrderId <= 0
                SELECT Issues.iProductID, isnull(fQuantity,0)[Issue Qty], isnull(fRate, 1)[Rate],Issues.iSubProcess FROM tMRP_Issues{0}
                            Issues WITH (READUNCOMMITTED)
                WHERE iProductionOrderiD = @iPO
                    and
                        iSubProcess in(select a.iBodyId from dbo.fMRP_GetProcessHeirachyForCosting(@iProcessId, @iProductId) as a )


		                --GROUP BY iProductID, fRate
                    ELSE
                    SELECT Issues.iProductID, isnull(fQuantity,0)[Issue Qty], isnull(IssueBatch.fRate, 1)[Rate],Issues.iSubProcess FROM tMRP_IssueBatch{0}
                                IssueBatch WITH (READUNCOMMITTED)
                INNER JOIN tMRP_Issues{0}
                                Issues WITH (READUNCOMMITTED)ON IssueBatch.iIssueId = Issues.iIssueId
                    WHERE iProductionOrderiD = @iPO and iJobOrderId = @JobOrderId --GROUP BY iProductID, IssueBatch.fRate  ", Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId), bd.ProductionOrderId, iJobOrderId, bd.ProductId, bd.iOutputType, bd.iNode);
                // The format arguments are the company table suffix, the order, the job order, the
                // product, the output type and the receipt node, in that order.
                return bodyQuery ;
            }
            catch (Exception)
            {
                // On any exception the text built so far is returned. That text is empty if
                // formatting failed.
                return bodyQuery;
            }
        }
    }
}
