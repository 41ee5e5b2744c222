/*
 * Turns a stored routing into the form the scheduler works on and works out how long each capacity
 * of a work center is used for a given quantity. LoadRoutingDetail reads the routing header and,
 * when process holding is allowed and a process-wise order id is set, reads that order's node
 * status. It then hands both to an overload of ConvertRoutingStructure, which copies nodes, work
 * centers and paths into a RoutingInfo and reverses the paths for backward scheduling.
 * EvalDuration reads product and profile field values from the database, binds them with the
 * node's standard values as formula variables, and evaluates setup, processing, teardown and
 * material-inclusive times for each capacity row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;



using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using DravaTra.DataStructs.Utilities;
using Focus.Transactions.BL;
using GeneralMethods = DravaTra.DataStructs.GeneralMethods;
using Focus.Common.BL;
using static DravaTra.BL.MRPBL;

namespace DravaTra.BL
{
   public partial class AdvanceScheduling
    {
        /// <summary>
        /// Allocation lists that start empty in the constructor, one general and one for molds.
        /// </summary>
        private List<Allocations> Allocations;
        private List<Allocations> AllocationsMold;
        private bool m_bInserting;
        /// <summary>
        /// Read together with m_bAllowUserToHoldProces in LoadRoutingDetail. When both are set, the
        /// node status for this id is read once and the id is reset to 0, so it affects only the
        /// next routing load.
        /// </summary>
        public long m_iProcessWisePO = 0;
        public bool m_bAllowUserToHoldProces = false;
        private List<FinishedDetails> FinishedList;
        private List<Pending> PendingList;
        private List<NodeCapacitiesData> arrCapacitiesAlloc;
       private RoutingInfo m_objRouting;
       private MRPPreference m_objMrpPref;

        private bool m_bStaticHrs;
       private double dPlannedQty;

        private bool bShiftPriority = true;
        private bool bUseContinuous = false;

       private List<IdNamePair> lstFieldAndValues = new List<IdNamePair>();
       private string strFormula = "";
       private string strRevFormula = "";


       /// <summary>
       /// Creates every working list empty so later code can add to them without null checks, and
       /// clears the insert flag, the static-hours flag and the planned quantity.
       /// </summary>
       public AdvanceScheduling()
       {
           if (m_objRouting != null)
               m_objRouting = null;

           m_bInserting = false;
           FinishedList = new List<FinishedDetails>();
           arrCapacitiesAlloc = new List<NodeCapacitiesData>();
            PendingList = new List<Pending>();

           // dtStart begins at the local-calendar minimum value, which stands for "no start set
           // yet".
           dtStart = new Focus.Common.DataStructs.FDateTime(CalendarType.Local).MinValue;
           Allocations = new List<Allocations>();
           AllocationsMold = new List<Allocations>();

           m_bStaticHrs = false;
           dPlannedQty = 0;
       }


       /// <summary>
       /// Builds a RoutingInfo from a RoutingHeader: lot sizes, code, BOM id and main product, then
       /// one RoutingDetail per routing node, then the path list. When bReverse is true the paths
       /// are flipped so the graph can be walked from the last node back to the first.
       /// </summary>
       private RoutingInfo ConvertRoutingStructure(RoutingHeader objRouting, bool bReverse)
        {
           RoutingInfo objRoutingNew = new RoutingInfo();
           List<Path> routingpath = new List<Path>();
            routingpath = new List<Path>();

           List<RoutingDetail> routingdetail = new List<RoutingDetail>();

           Routing BORef = new Routing();

            // Lot sizes are converted to double because the formulas in EvalDuration receive them
            // as the flot and tlot variables.
            objRoutingNew.dFromLotSize = Convert.ToDouble(objRouting.dFromLotSize);
            objRoutingNew.dToLotSize = Convert.ToDouble(objRouting.dToLotSize);
            objRoutingNew.strCode = objRouting.sCode;
            objRoutingNew.iVariantId = objRouting.iBomId;

            // Takes the first BOM product flagged as main. If none is flagged, iMainProduct keeps
            // its default value.
            for (int jj = 0; jj < objRouting.arrBomProduct.Length; jj++)
            {
                if (objRouting.arrBomProduct[jj].bMainProduct == true)
                {
                    objRoutingNew.iMainProduct = objRouting.arrBomProduct[jj].iProductId;
                    break;
                }
            }

            for (int i = 0; i < objRouting.arrRoutingNodes.Length; i++)
            {
                RoutingDetail ItemDet = new RoutingDetail();

                ItemDet.iNodeNo = objRouting.arrRoutingNodes[i].iNodeSeq;
                ItemDet.bDontSchedule = objRouting.arrRoutingNodes[i].bDoNotSchedule;
                ItemDet.iRBodyId = objRouting.arrRoutingNodes[i].iBodyId;
                ItemDet.enProcessType = objRouting.arrRoutingNodes[i].ProcessTypeFilter;
                // A node without group work centers gets a one-element work center array filled
                // from the node's own work center, base quantity, seven standard values and
                // capacity limits.
                if (objRouting.arrRoutingNodes[i].arrGroupWorkCenter.Length == 0)
                {
                    ItemDet.arrWorkCenters = new WCData[1];
                    ItemDet.arrWorkCenters[0] = new WCData();
                    ItemDet.arrWorkCenters[0].iWorkCenter = objRouting.arrRoutingNodes[i].iWorkCenterId;
                    ItemDet.arrWorkCenters[0].dBaseQty = objRouting.arrRoutingNodes[i].dBaseQty;
                    // The seven standard values are later bound to the formula variables sta
                    // through stg, in this order.
                    ItemDet.arrWorkCenters[0].arrStdVals = new decimal[7];
                    ItemDet.arrWorkCenters[0].arrStdVals[0] = objRouting.arrRoutingNodes[i].dStdVal0;
                    ItemDet.arrWorkCenters[0].arrStdVals[1] = objRouting.arrRoutingNodes[i].dStdVal1;
                    ItemDet.arrWorkCenters[0].arrStdVals[2] = objRouting.arrRoutingNodes[i].dStdVal2;
                    ItemDet.arrWorkCenters[0].arrStdVals[3] = objRouting.arrRoutingNodes[i].dStdVal3;
                    ItemDet.arrWorkCenters[0].arrStdVals[4] = objRouting.arrRoutingNodes[i].dStdVal4;
                    ItemDet.arrWorkCenters[0].arrStdVals[5] = objRouting.arrRoutingNodes[i].dStdVal5;
                    ItemDet.arrWorkCenters[0].arrStdVals[6] = objRouting.arrRoutingNodes[i].dStdVal6;

                    ItemDet.arrWorkCenters[0].MinCapacity = objRouting.arrRoutingNodes[i].MinCapacity;
                    ItemDet.arrWorkCenters[0].MaxCapacity = objRouting.arrRoutingNodes[i].MaxCapacity;
                }
                else
                {
                    // A node with group work centers gets one WCData per group entry. Only this
                    // branch sets dMinQty; the single work center branch leaves it at its default.
                    ItemDet.arrWorkCenters = new WCData[objRouting.arrRoutingNodes[i].arrGroupWorkCenter.Length];

                    for (int j = 0; j < objRouting.arrRoutingNodes[i].arrGroupWorkCenter.Length; j++)
                    {
                        ItemDet.arrWorkCenters[j] = new WCData();

                        ItemDet.arrWorkCenters[j].iWorkCenter = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].iWorkCenterId;
                        ItemDet.arrWorkCenters[j].dBaseQty = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dBaseQuantity;
                        ItemDet.arrWorkCenters[j].dMinQty = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dMinQuantity;
                        ItemDet.arrWorkCenters[j].arrStdVals = new decimal[7];
                        ItemDet.arrWorkCenters[j].arrStdVals[0] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal0;
                        ItemDet.arrWorkCenters[j].arrStdVals[1] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal1;
                        ItemDet.arrWorkCenters[j].arrStdVals[2] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal2;
                        ItemDet.arrWorkCenters[j].arrStdVals[3] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal3;
                        ItemDet.arrWorkCenters[j].arrStdVals[4] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal4;
                        ItemDet.arrWorkCenters[j].arrStdVals[5] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal5;
                        ItemDet.arrWorkCenters[j].arrStdVals[6] = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].dStdVal6;

                        ItemDet.arrWorkCenters[j].MinCapacity = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].MinCapacity;
                        ItemDet.arrWorkCenters[j].MaxCapacity = objRouting.arrRoutingNodes[i].arrGroupWorkCenter[j].MaxCapacity;
                    }
                }
                routingdetail.Add(ItemDet);
            }
            // When the routing has no paths, one default Path is added, so lstPath is never empty.
            if (objRouting.arrRoutingPath == null || objRouting.arrRoutingPath.Length == 0)
            {
                Path PathTemp1 = new Path();
                PathTemp1.iTo = (bReverse) ? 0 : 1;
                PathTemp1.iFrom = (bReverse) ? 1 : 1;
                routingpath.Add(PathTemp1);
            }

            else
            {
                // Each path is copied with dQtyAfter. When reversing, iFrom and iTo are swapped.
                for (int i = 0; i < objRouting.arrRoutingPath.Length; i++)
                {
                    // If copying a path throws, that path is left out and the remaining paths are
                    // still copied.
                    try
                    {
                    Path PathTemp1 = new Path();
                    PathTemp1.iTo = (bReverse) ? objRouting.arrRoutingPath[i].iFrom : objRouting.arrRoutingPath[i].iTo;
                    PathTemp1.iFrom = (bReverse) ? objRouting.arrRoutingPath[i].iTo : objRouting.arrRoutingPath[i].iFrom;
                    PathTemp1.dQtyAfter = Convert.ToDouble(objRouting.arrRoutingPath[i].dQtyAfter);
                    routingpath.Add(PathTemp1);
                    }
                    catch(Exception exc)
                    {
                        string sMessage = exc.Message;
                    }
                }
                // After the swap, the list order is reversed as well. For example, paths 1→2 and
                // 2→3 become 2→1 and 3→2, and the list becomes 3→2, 2→1, so the last step comes
                // first.
                if(bReverse)
                    routingpath.Reverse();
            }
            
            objRoutingNew.lstRoutingDet = routingdetail;
            objRoutingNew.lstPath = routingpath;
            return objRoutingNew;
        }

       /// <summary>
       /// Reads the routing through the Routing business object and converts it. If process-wise
       /// status yields finished processes, the status-aware overload of ConvertRoutingStructure is
       /// used; otherwise the plain conversion is used.
       /// </summary>
       private RoutingInfo LoadRoutingDetail(int iRoutingId, bool bReverse, int iCompanyId)
        {
            Routing BORef = new Routing();
            RoutingHeader objRouting = BORef.GetRoutingData(iRoutingId, iCompanyId);
            ScheduleNodes objSchNodes = null;

            // The status lookup happens only when holding is allowed and an order id is pending.
            // The id is cleared right after the lookup so a later load does not reuse it.
            if (m_bAllowUserToHoldProces && m_iProcessWisePO > 0)
            {
                objSchNodes = GetProcesWiseNodeStatus(m_iProcessWisePO, iCompanyId);
                m_iProcessWisePO = 0;
            }

            // A status with no finished processes is treated like no status, and the routing is
            // converted unchanged.
            if (objSchNodes != null && objSchNodes.lstFinishedProcess.Count > 0)
            {
                return ConvertRoutingStructure(objRouting, bReverse, objSchNodes);
            }
            else
                return ConvertRoutingStructure(objRouting, bReverse);
        }

       
       /// <summary>
       /// Returns one CapacitiesData per capacity linked to iWorkCenter, with setup, usage,
       /// teardown, single-unit and material-inclusive times worked out from formulas. iIndex must
       /// be a valid index into objVars.arrWorkCenters. It returns null when a SqlException is
       /// raised while the capacity rows are read.
       /// </summary>
       private List<CapacitiesData> EvalDuration(int iRouting, int iWorkCenter, RoutingDetail objVars, int iIndex, double dQty, double dFromLot, double dToLot, Microsoft.Practices.EnterpriseLibrary.Data.Database objDB, int iCompanyId, int iCavity = 0, decimal dCycleTime = 0, int iMold = 0, int iProfileId = 0)
       {
           List<CapacitiesData> lstCapacities = new List<CapacitiesData>();
           Double dTemp = 0;
           String sQuery = string.Empty;

           IDataReader idr = null;

           String sPro = string.Empty;
           List<string> Variants = new List<string>();
           List<double> Values = new List<double>();
           int ilTemp = 0, iColumnId = 0;

           // Lists every column of vmCore_Product. Each column name goes into a comma-separated
           // select list, and each column id becomes a formula variable name.
           sQuery = "Select name,column_id " +
                     " From sys.columns where object_id = (Select object_id from sys.objects where name = 'vmCore_Product')";
           idr = objDB.ExecuteReader(CommandType.Text, sQuery);

           while (idr.Read())
           {
               ilTemp = ilTemp + 1;
               sPro = sPro + idr[0].ToString() + ",";
               iColumnId = Convert.ToInt32(idr[1]);
               // Variants[k] holds the variable name for the k-th column. Later Values[k] holds
               // its value, so both lists must keep the same order.
               Variants.Add(GeneralMethods.GenerateProductVariable(iColumnId));
           }
           if (!idr.IsClosed) idr.Close();
           // Product values are fetched only when product columns were found and a routing was
           // given. Otherwise Values stays empty and no product variables are bound.
           if (ilTemp > 0 && iRouting > 0)
           {
               // Removes the trailing comma left by the loop above. For example, "a,b," becomes
               // "a,b".
               sPro = sPro.Remove(sPro.Length - 1);
               // Selects the product columns for the first non-input (bInput=0) BOM product of the
               // routing's BOM variant, limited to rows with iTreeId 0.
               sQuery = string.Format(@"select {0} from vmCore_Product a  where iMasterId = 
							        ( 
							        select top 1 iProductId from mMRP_BOMBody
										inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iVariantId=mMRP_BOMBody.iVariantId
										and bInput=0
										inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iBomId=mMRP_BomVariantHeader.iVariantId
										where mMRP_RoutingHeader.iRoutingId = {1} 
							        ) And a.iTreeId = 0", sPro, iRouting);
               idr = objDB.ExecuteReader(CommandType.Text, sQuery);


               // Only the first matching row is read. If no row matches, Values stays empty and
               // the formulas get no product variables.
               if (idr.Read())
               {

                   for (int i = 0; i < ilTemp; i++)
                   {
                       // A null column gives 0. A value TryParse cannot read also gives 0, because
                       // dTempValues keeps its initial value.
                       if (idr[i] == DBNull.Value)
                           Values.Add(0);
                       else
                           try
                           {
                               double dTempValues = 0;
                               double.TryParse(Convert.ToString(idr[i]), out dTempValues);
                               Values.Add(dTempValues);
                           }
                           catch (Exception exc)
                           {
                              
                                   Values.Add(Convert.ToDouble(0));
                           }
                   }
               }
               if (!idr.IsClosed) idr.Close();
           }
           List<IdNamePair> lstFieldValue = new List<IdNamePair>();
           // Profile field values are added only when a profile id is given. The master table name
           // is built as 'vm' + module + '_' + master name for the master type set in the MRP
           // preferences.
           if (iProfileId > 0)
           {
               sQuery = "Select 'vm'+sModule +'_' +sMasterName From cCore_MasterDef where iMasterTypeId = (Select ISNULL(iClubbingOfProductBasedOnTag,0) From cMRP_Preferences)";
               string sTableName = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, sQuery));
               string sFieldName = "";

               // An empty table name, meaning no master matched the preference, skips the profile
               // fields altogether.
               if (sTableName.Length > 0)
               {
                   sQuery = @"Select sFieldName,sVariableName From cCore_MasterFields
                                join cCore_Fields on cCore_Fields.iFieldId = cCore_MasterFields.iFieldId
                                join cCore_MasterTables on cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                                join cCore_MasterTabs on cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                                join cCore_MasterDef on cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                                where iMasterTypeId = (Select iClubbingOfProductBasedOnTag From cMRP_Preferences) 
                                And cCore_MasterFields.bInternalStdField = 0 And iDataTypeId in (6,1,13,15,16)";
                   // For each user field of the preferred master with a listed data type, the
                   // value for iProfileId is read with its own scalar query and stored under the
                   // field's variable name.
                   idr = objDB.ExecuteReader(CommandType.Text, sQuery);
                   while (idr.Read())
                   {
                       IdNamePair objValue = new IdNamePair();
                       objValue.Name = Convert.ToString(idr["sVariableName"]);
                       sFieldName = Convert.ToString(idr["sFieldName"]);
                       sQuery = string.Format("Select {0} From {1} where iMasterId = {2}", sFieldName, sTableName, iProfileId);
                       objValue.Tag = objDB.ExecuteScalar(CommandType.Text, sQuery);
                       if (objValue.Tag == DBNull.Value) objValue.Tag = 0;

                       lstFieldValue.Add(objValue);
                   }
                   idr.Close();
               }
           }

           // For each capacity of the work center, null or empty setup, teardown and processing
           // formulas are replaced with '0'. Formula adds the three in brackets as
           // (setup)+(processing)+(teardown). FormulaMat adds the cooldown formula as a fourth
           // term. The capacity id, its category and its calendar are returned too.
           sQuery = String.Format("select case isnull(sSetupFormula, 0) when '' then '0' else isnull(sSetupFormula, 0) end SetupFor, " +
                                            "case isnull(sTeardownFormula, 0) when '' then '0' else isnull(sTeardownFormula, 0) end TearFor," +
                                            "case isnull(sProcessingFormula, 0) when '' then '0' else isnull(sProcessingFormula, 0) end ProcFor," +
                                            "'('+ case isnull(sSetupFormula, 0) when '' then '0' else isnull(sSetupFormula, 0) end + ')+(' + case isnull(sProcessingFormula, 0) when '' then '0' else isnull(sProcessingFormula, 0) end + ')+(' + case isnull(sTeardownFormula, 0) when '' then '0' else isnull(sTeardownFormula, 0) end+')' Formula, " +
                                             "'('+ case isnull(sSetupFormula, 0) when '' then '0' else isnull(sSetupFormula, 0) end + ')+(' + case isnull(sProcessingFormula, 0) when '' then '0' else isnull(sProcessingFormula, 0) end + ')+(' + case isnull(sTeardownFormula, 0) when '' then '0' else isnull(sTeardownFormula, 0) end+')+(' + case isnull(sCooldownFormula, 0) when '' then '0' else isnull(sCooldownFormula, 0) end + ')' FormulaMat, " +
                                            "muMrp_WorkCenter_Capacity_Details.iCapcity , iCapacityCategory, muMrp_Capacity.iCalender " +
                                             "from muMrp_WorkCenter_Capacity_Details join muMrp_Capacity on muMrp_WorkCenter_Capacity_Details.iCapcity = muMrp_Capacity.iMasterId " +
                                             "where muMrp_WorkCenter_Capacity_Details.iMasterId =  {0}", iWorkCenter);

           // Only the capacity query and its evaluation are inside this try. Errors from the
           // earlier product and profile queries propagate to the caller.
           try
           {
               idr = objDB.ExecuteReader(CommandType.Text, sQuery);

               // Each capacity row gets fresh Formula objects, so variables from one evaluation
               // never carry over into the next.
               while (idr.Read())
               {
                   CapacitiesData objUsage = new CapacitiesData();
                   DravaTra.DataStructs.Utilities.Formula ObjTestForm = new DravaTra.DataStructs.Utilities.Formula();
                   String sTemp = idr["SetupFor"].ToString();

                   // Standard values, base quantity, quantity and lot bounds are bound under fixed
                   // names, and the database formulas can refer to these names.
                   ObjTestForm.AddVar("sta", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[0]));
                   ObjTestForm.AddVar("stb", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[1]));
                   ObjTestForm.AddVar("stc", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[2]));
                   ObjTestForm.AddVar("std", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[3]));
                   ObjTestForm.AddVar("ste", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[4]));
                   ObjTestForm.AddVar("stf", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[5]));
                   ObjTestForm.AddVar("stg", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[6]));
                   ObjTestForm.AddVar("bqty", Convert.ToDouble(objVars.arrWorkCenters[iIndex].dBaseQty));
                   ObjTestForm.AddVar("qty", dQty);
                   ObjTestForm.AddVar("flot", dFromLot);
                   ObjTestForm.AddVar("tlot", dToLot);
                   // Product column values are bound only for a real routing and only when the
                   // product row was found.
                   if (iRouting > 0)
                   {
                       if (Values.Count > 0)
                       {
                           for (int i = 0; i < ilTemp; i++)
                               ObjTestForm.AddVar(Variants[i].ToString(), Values[i]);
                       }
                   }
                   if (lstFieldValue.Count > 0)
                   {
                       for (int i = 0; i < lstFieldValue.Count; i++)
                       {
                           ObjTestForm.AddVar(lstFieldValue[i].Name, Convert.ToDouble(lstFieldValue[i].Tag));
                       }
                   }
                   String[] result = ObjTestForm.Result(sTemp);
                   dTemp = Convert.ToDouble(result[1]);
                   objUsage.dSetupTime = dTemp;

                   ObjTestForm = new DravaTra.DataStructs.Utilities.Formula();
                   sTemp = idr["Formula"].ToString();

                   ObjTestForm.AddVar("sta", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[0]));
                   ObjTestForm.AddVar("stb", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[1]));
                   ObjTestForm.AddVar("stc", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[2]));
                   ObjTestForm.AddVar("std", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[3]));
                   ObjTestForm.AddVar("ste", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[4]));
                   ObjTestForm.AddVar("stf", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[5]));
                   ObjTestForm.AddVar("stg", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[6]));
                   ObjTestForm.AddVar("bqty", Convert.ToDouble(objVars.arrWorkCenters[iIndex].dBaseQty));
                   ObjTestForm.AddVar("qty", dQty);
                   ObjTestForm.AddVar("flot", dFromLot);
                   ObjTestForm.AddVar("tlot", dToLot);
                   if (iRouting > 0)
                   {
                       if (Values.Count > 0)
                       {
                           for (int i = 0; i < ilTemp; i++)
                               ObjTestForm.AddVar(Variants[i].ToString(), Values[i]);
                       }
                   }
                   // moldcap is worked out as (60 / cycle time) × cavities × 60. For a cycle time
                   // of 30 and 2 cavities this gives 2 × 2 × 60 = 240. It is bound only when a
                   // cavity count is given.
                   if (iCavity > 0)
                       ObjTestForm.AddVar("moldcap", Convert.ToDouble((60 / (Convert.ToDouble(dCycleTime))) * (Convert.ToDouble(iCavity)) * 60));
                   if (lstFieldValue.Count > 0)
                   {
                       for (int i = 0; i < lstFieldValue.Count; i++)
                       {
                           ObjTestForm.AddVar(lstFieldValue[i].Name, Convert.ToDouble(lstFieldValue[i].Tag));
                       }
                   }
                   result = ObjTestForm.Result(sTemp);
                   dTemp = Convert.ToDouble(result[1]);
                   // A positive overload shortens the usage by the fraction 1/dOverload. For
                   // example, a usage of 120 with overload 4 becomes 120 − 30 = 90.
                   if (objVars.arrWorkCenters[iIndex].dOverload > 0) dTemp -= dTemp / objVars.arrWorkCenters[iIndex].dOverload;
                   objUsage.dUsage = dTemp;



                   ObjTestForm = new DravaTra.DataStructs.Utilities.Formula();
                   sTemp = idr["TearFor"].ToString();

                   ObjTestForm.AddVar("sta", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[0]));
                   ObjTestForm.AddVar("stb", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[1]));
                   ObjTestForm.AddVar("stc", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[2]));
                   ObjTestForm.AddVar("std", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[3]));
                   ObjTestForm.AddVar("ste", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[4]));
                   ObjTestForm.AddVar("stf", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[5]));
                   ObjTestForm.AddVar("stg", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[6]));
                   ObjTestForm.AddVar("bqty", Convert.ToDouble(objVars.arrWorkCenters[iIndex].dBaseQty));
                   ObjTestForm.AddVar("qty", dQty);
                   ObjTestForm.AddVar("flot", dFromLot);
                   ObjTestForm.AddVar("tlot", dToLot);
                   if (iRouting > 0)
                   {
                       if (Values.Count > 0)
                       {
                           for (int i = 0; i < ilTemp; i++)
                               ObjTestForm.AddVar(Variants[i].ToString(), Values[i]);
                       }
                   }
                   if (lstFieldValue.Count > 0)
                   {
                       for (int i = 0; i < lstFieldValue.Count; i++)
                       {
                           ObjTestForm.AddVar(lstFieldValue[i].Name, Convert.ToDouble(lstFieldValue[i].Tag));
                       }
                   }
                   result = ObjTestForm.Result(sTemp);
                   dTemp = Convert.ToDouble(result[1]);
                   objUsage.dTeardownTime = dTemp;

                   // The processing formula alone is evaluated with qty fixed at 1, which gives
                   // the time per unit stored in dSingleTime.
                   sTemp = idr["ProcFor"].ToString();
                   ObjTestForm = new DravaTra.DataStructs.Utilities.Formula();
                   ObjTestForm.AddVar("sta", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[0]));
                   ObjTestForm.AddVar("stb", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[1]));
                   ObjTestForm.AddVar("stc", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[2]));
                   ObjTestForm.AddVar("std", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[3]));
                   ObjTestForm.AddVar("ste", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[4]));
                   ObjTestForm.AddVar("stf", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[5]));
                   ObjTestForm.AddVar("stg", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[6]));
                   ObjTestForm.AddVar("bqty", Convert.ToDouble(objVars.arrWorkCenters[iIndex].dBaseQty));
                   ObjTestForm.AddVar("qty", 1);
                   ObjTestForm.AddVar("flot", dFromLot);
                   ObjTestForm.AddVar("tlot", dToLot);
                   if (iCavity > 0)
                       ObjTestForm.AddVar("moldcap", Convert.ToDouble((60 / (Convert.ToDouble(dCycleTime))) * (Convert.ToDouble(iCavity)) * 60));
                   if (iRouting > 0)
                   {
                       if (Values.Count > 0)
                       {
                           for (int i = 0; i < ilTemp; i++)
                               ObjTestForm.AddVar(Variants[i].ToString(), Values[i]);
                       }
                   }
                   if (lstFieldValue.Count > 0)
                   {
                       for (int i = 0; i < lstFieldValue.Count; i++)
                       {
                           ObjTestForm.AddVar(lstFieldValue[i].Name, Convert.ToDouble(lstFieldValue[i].Tag));
                       }
                   }
                   result = ObjTestForm.Result(sTemp);
                   objUsage.dSingleTime = Convert.ToDouble(result[1]);

                   // Material-inclusive usage uses FormulaMat, which adds cooldown to the total.
                   // It gets the same overload reduction as dUsage but is never given moldcap.
                   sTemp = idr["FormulaMat"].ToString();
                   DravaTra.DataStructs.Utilities.Formula objFormula = new DravaTra.DataStructs.Utilities.Formula();
                   objFormula.AddVar("sta", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[0]));
                   objFormula.AddVar("stb", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[1]));
                   objFormula.AddVar("stc", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[2]));
                   objFormula.AddVar("std", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[3]));
                   objFormula.AddVar("ste", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[4]));
                   objFormula.AddVar("stf", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[5]));
                   objFormula.AddVar("stg", Convert.ToDouble(objVars.arrWorkCenters[iIndex].arrStdVals[6]));
                   objFormula.AddVar("bqty", Convert.ToDouble(objVars.arrWorkCenters[iIndex].dBaseQty));
                   objFormula.AddVar("qty", dQty);
                   objFormula.AddVar("flot", dFromLot);
                   objFormula.AddVar("tlot", dToLot);
                   if (iRouting > 0)
                   {
                       if (Values.Count > 0)
                       {
                           for (int i = 0; i < ilTemp; i++)
                               objFormula.AddVar(Variants[i].ToString(), Values[i]);
                       }
                   }
                   if (lstFieldValue.Count > 0)
                   {
                       for (int i = 0; i < lstFieldValue.Count; i++)
                       {
                           objFormula.AddVar(lstFieldValue[i].Name, Convert.ToDouble(lstFieldValue[i].Tag));
                       }
                   }
                   String[] resultM = objFormula.Result(sTemp);
                   dTemp = Convert.ToDouble(resultM[1]);
                   if (objVars.arrWorkCenters[iIndex].dOverload > 0) dTemp -= dTemp / objVars.arrWorkCenters[iIndex].dOverload;
                   objUsage.dUsageMat = dTemp;

                   // The capacity id, calendar and category come from the row. The work center and
                   // mold ids are copied from the arguments so each result can be traced to its
                   // source.
                   objUsage.iCapacity = Convert.ToInt32(idr["iCapcity"]);
                   objUsage.iCalendar = Convert.ToInt32(idr["iCalender"]);
                   objUsage.iWorkCenter = iWorkCenter;
                   objUsage.iMold = iMold;
                   objUsage.iCategory = Convert.ToInt32(idr["iCapacityCategory"]);

                   lstCapacities.Add(objUsage);
               }
               idr.Close();
           }
           catch (SqlException excp)
           {
               LOGClass.LogMessage(0, this.GetType().FullName, excp.Message, excp.Source);

               return null;
           }
           finally
           {

           }
           // The list is empty when the work center has no capacity rows.
           return lstCapacities;
       }
    }
}
