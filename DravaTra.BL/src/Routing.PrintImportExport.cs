/*
 * Loads, exports and imports manufacturing routings in the company database chosen by iCompanyId.
 * The print loader reads a header, the input and output products of each process, and work-centre
 * details from one batched query, and packs them into a RoutingHeaderPrint. The export method
 * returns the selected routings as a DataSet of six named tables. Import passes each RoutingHeader
 * to SaveRoutingCheck, which rejects a code that already exists and otherwise saves it, reporting
 * messages through the shared m_strError property. The other lookups turn codes or names from
 * imported data into master ids or existence flags.
 */
using System.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using Focus.Masters.DataStructs;
using Focus.Security.BL;


namespace DravaTra.BL
{
    public partial class Routing
    {
        /// <summary>
        /// property to strore the Error messege
        /// </summary>
        public string m_strError { get; set; }

        /// <summary>
        /// Function to retrieve all Routing Details
        /// </summary>
        /// <param name="iRoutingId"></param>
        /// <returns></returns>
        public RoutingHeaderPrint GetRoutingDataForPrint(int iRoutingId, int iCompanyId)
        {
            // Any exception from the query or from a column conversion is logged and returns null,
            // so callers must check the result for null.
            try
            {
                // Each call resolves the database for the given company through DatabaseWrapper.
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                IDataReader DataReader = null;
                string sSelectCommand = string.Empty;

                // The batch returns three result sets in a fixed order: one header row, then
                // process product rows, then work-centre detail rows. The loop below relies on
                // that order. In the second set, BOM input rows carry bInput 0 and output rows
                // carry 1. The inner joins mean a routing whose BOM variant or BOM header is
                // missing returns no header row.
                sSelectCommand = string.Format(@"select mMRP_RoutingHeader.iRoutingId,mMRP_RoutingHeader.sCode sCode,mMRP_RoutingHeader.sDesc sDesc,Case When BVH.sName = 'Default' then BH.sName Else BVH.sName End sBOMName,
                                        BH.sCode sBomCode,bSetAsDefault,fFromLotSize,fToLotSize,mMRP_RoutingHeader.iVersion iVersion,iValidFrom,iValidTo,                                
                                        mMRP_RoutingHeader.iCreatedDate,mMRP_RoutingHeader.iCreatedTime,createdUser.sLoginName iCreatedBy,mMRP_RoutingHeader.iModifiedDate,
                                        mMRP_RoutingHeader.iModifiedTime,ModifiedUser.sLoginName iModifiedBy From mMRP_RoutingHeader 
                                        inner join mMRP_BomVariantHeader BVH on BVH.iVariantId = mMRP_RoutingHeader.iBomId   
                                        inner join mMRP_BomHeader BH on BH.iBomId = bvh.iBomId                                                                                                              
                                        left join mSec_Users createdUser on createdUser.iUserId=mMRP_RoutingHeader.iCreatedBy
                                        left join mSec_Users ModifiedUser on ModifiedUser.iUserId=mMRP_RoutingHeader.iModifiedBy where mMRP_RoutingHeader.iRoutingId = {0}; 

                                        select mMRP_RoutingNodes.sProcessName,mMRP_RoutingNodes.iProcessId,mMRP_RoutingNodes.iWorkCenterId,mMRP_RoutingNodes.sDesc,
                                        mMRP_RoutingBOMProduct.iProductId,0 bInput,mMRP_RoutingBOMProduct.fQuantity from mMRP_RoutingNodes
                                        inner join mMRP_RoutingBOMProduct on mMRP_RoutingBOMProduct.iBodyId=mMRP_RoutingNodes.iBodyId
                                        where mMRP_RoutingNodes.iHeaderId={0}
                                        union all
                                        select mMRP_RoutingNodes.sProcessName,mMRP_RoutingNodes.iProcessId,mMRP_RoutingNodes.iWorkCenterId,mMRP_RoutingNodes.sDesc,
                                        mMRP_RoutingOutput.iProductId,1 bInput,mMRP_RoutingOutput.fQuantity from mMRP_RoutingNodes
                                        inner join mMRP_RoutingOutput on mMRP_RoutingNodes.iBodyId=mMRP_RoutingOutput.iBodyId
                                        where mMRP_RoutingNodes.iHeaderId={0}

                                        select mMRP_RoutingNodesDetails.ibodyid,mMRP_RoutingNodesDetails.iWorkCenterId,mMrp_WorkCenter.sName sWorkCenterName,mMRP_RoutingNodesDetails.fStdVal0,mMRP_RoutingNodesDetails.fStdVal1,mMRP_RoutingNodesDetails.fStdVal2,
                                        mMRP_RoutingNodesDetails.fStdVal3,mMRP_RoutingNodesDetails.fStdVal4,mMRP_RoutingNodesDetails.fStdVal5,mMRP_RoutingNodesDetails.fStdVal6,
                                        mMRP_RoutingNodesDetails.fMinQty,mMRP_RoutingNodesDetails.fBaseQty from mMRP_RoutingNodesDetails 
                                        inner join mMrp_WorkCenter on mMrp_WorkCenter.iMasterId = mMRP_RoutingNodesDetails.iWorkCenterId
                                        where ibodyid in (select iBodyid from  mMRP_RoutingNodes where iHeaderId = {0}) ", iRoutingId,
                    FConvert.GetSuffix(iCompanyId));

                DbCommand cmd = db.GetSqlStringCommand(sSelectCommand);

                // One reader serves all three result sets, and NextResult moves between them at
                // the bottom of the loop.
                DataReader = db.ExecuteReader(cmd);
                RoutingHeaderPrint ObjRoutingHeader = new RoutingHeaderPrint();
                List<GroupWorkCenter> lstNonDependWC = new List<GroupWorkCenter>();
                List<ProcessDetails> lstProcessDetails = new List<ProcessDetails>();
                // i records which result set the reader is on: 0 for the header, 1 for process
                // products and 2 for work centres.
                int i = 0;
                do
                {

                    // RoutingDetails
                    if (i == 0)
                    {
                        // Only the first header row is read. If no row comes back, the returned
                        // object keeps its default field values instead of being null.
                        if (DataReader.Read())
                        {
                            ObjRoutingHeader.iRoutingId = Convert.ToInt32(DataReader["iRoutingId"]);
                            ObjRoutingHeader.sCode = DataReader["sCode"].ToString();
                            ObjRoutingHeader.sDesc = DataReader["sDesc"].ToString();
                            ObjRoutingHeader.sBOMCode = DataReader["sBomCode"].ToString();
                            // The query already chose the name: a variant named Default shows the
                            // BOM header name, and any other variant shows its own name.
                            ObjRoutingHeader.sBOMName = DataReader["sBOMName"].ToString();
                            ObjRoutingHeader.bSetAsDefault = Convert.ToBoolean(DataReader["bSetAsDefault"]);
                            ObjRoutingHeader.dFromLotSize = Convert.ToDecimal(DataReader["fFromLotSize"]);
                            ObjRoutingHeader.dToLotSize = Convert.ToDecimal(DataReader["fToLotSize"]);
                            ObjRoutingHeader.iValidFrom = Convert.ToInt32(DataReader["iValidFrom"]);
                            ObjRoutingHeader.iValidTo = Convert.ToInt32(DataReader["iValidTo"]);
                            ObjRoutingHeader.iVersion = Convert.ToInt32(DataReader["iVersion"]);
                            // A DBNull in any numeric column throws here, so the whole call ends
                            // in the catch and returns null.
                            ObjRoutingHeader.iCreatedDate = Convert.ToInt32(DataReader["iCreatedDate"]);
                            ObjRoutingHeader.iCreatedTime = Convert.ToInt32(DataReader["iCreatedTime"]);
                            // iCreatedBy and iModifiedBy receive login names, not ids. When the
                            // left join finds no user, the value is DBNull, and Convert.ToString
                            // turns it into an empty string.
                            ObjRoutingHeader.iCreatedBy = Convert.ToString(DataReader["iCreatedBy"]);
                            ObjRoutingHeader.iModifiedDate = Convert.ToInt32(DataReader["iModifiedDate"]);
                            ObjRoutingHeader.iModifiedTime = Convert.ToInt32(DataReader["iModifiedTime"]);
                            ObjRoutingHeader.iModifiedBy = Convert.ToString(DataReader["iModifiedBy"]);
                        }
                        i++;

                    }

                    else if (i == 1)
                    {
                        // Each row becomes one ProcessDetails. A process with two inputs and one
                        // output therefore yields three entries that share the same process
                        // fields.
                        while (DataReader.Read())
                        {

                            ProcessDetails objProcessDetails = new ProcessDetails();
                            objProcessDetails.sProcessName = Convert.ToString(DataReader["sProcessName"]);
                            objProcessDetails.iWorkCenterId = Convert.ToInt32(DataReader["iWorkCenterId"]);
                            objProcessDetails.iProcessId = Convert.ToInt32(DataReader["iProcessId"]);
                            objProcessDetails.sDescription = Convert.ToString(DataReader["sDesc"]);
                            objProcessDetails.iProduct = Convert.ToInt32(DataReader["iProductId"]);
                            // The query tags output rows with 1, so 1 becomes the label OutPut and
                            // 0 becomes Input. For example, a row that came from
                            // mMRP_RoutingOutput is shown as OutPut.
                            objProcessDetails.bInput = Convert.ToInt32(DataReader["bInput"]) == 1 ? "OutPut":"Input";
                            objProcessDetails.dQuantity = Convert.ToDecimal(DataReader["fQuantity"]);
                            lstProcessDetails.Add(objProcessDetails);
                        }
                        i++;
                    }

                    //RoutingBodyDetails
                    else if (i == 2)
                    {
                        while (DataReader.Read())
                        {
                            // There is one entry per node-detail row, and iBodyId links it to the
                            // routing node it belongs to.
                            GroupWorkCenter objWC = new GroupWorkCenter();
                            objWC.iBodyId = Convert.ToInt32(DataReader["ibodyid"]);
                            objWC.iWorkCenterId = Convert.ToInt32(DataReader["iWorkCenterId"]);
                            objWC.sWorkCenter = Convert.ToString(DataReader["sWorkCenterName"]);
                            objWC.dStdVal0 = Convert.ToDecimal(DataReader["fStdVal0"]);
                            objWC.dStdVal1 = Convert.ToDecimal(DataReader["fStdVal1"]);
                            objWC.dStdVal2 = Convert.ToDecimal(DataReader["fStdVal2"]);
                            objWC.dStdVal3 = Convert.ToDecimal(DataReader["fStdVal3"]);
                            objWC.dStdVal4 = Convert.ToDecimal(DataReader["fStdVal4"]);
                            objWC.dStdVal5 = Convert.ToDecimal(DataReader["fStdVal5"]);
                            objWC.dStdVal6 = Convert.ToDecimal(DataReader["fStdVal6"]);
                            objWC.dBaseQuantity = Convert.ToDecimal(DataReader["fBaseQty"]);
                            objWC.dMinQuantity = Convert.ToDecimal(DataReader["fMinQty"]);
                            lstNonDependWC.Add(objWC);
                        }
                    }
                    
                }
                while (DataReader.NextResult());
                if (!DataReader.IsClosed)
                    DataReader.Close();
                // The arrays are built only after every set is read, so an empty set gives an
                // empty array, not null.
                ObjRoutingHeader.arrProcessDetails = lstProcessDetails.ToArray();
                ObjRoutingHeader.arrGroupWorkCenter = lstNonDependWC.ToArray();
                return ObjRoutingHeader;


            }
            catch (Exception ex)
            {
                WriteLog(ex);
                return null;
            }
        }

        public bool ImportSaveRouting(List<RoutingHeader> lstRoutingHeader, ref int iNewRoutingId, ref string strError, bool bFromExternal, int iCompanyId, DbTransaction Trans = null)
        {
            // Routings are saved in list order, and the loop stops at the first one that fails.
            // iNewRoutingId ends up holding the value from the last call that ran. An empty list
            // returns true without touching the database.
            for (int j = 0; j < lstRoutingHeader.Count; j++)
            {
                bFromExternal = true;
                strError = string.Empty;

                // The transaction argument is handed to the save check, so each routing is
                // saved inside the caller transaction when one is given.
                if (!SaveRoutingCheck(lstRoutingHeader[j], ref iNewRoutingId, iCompanyId, ref strError, null, Trans))
                {
                    // On failure, strError and iNewRoutingId hold what SaveRoutingCheck reported
                    // for the failing routing, such as -1 for a duplicate code.
                    return false;
                }
            }
          
            return true;
        }

       public DataSet GetExportRoutingData(int iCompanyId, int[] arrRoutingId = null)
        {
            // The ids are joined with commas into each IN list, so {5, 9} becomes in( 5,9). A null
            // array makes string.Join throw, and an empty array leaves in( ), which SQL rejects.
            // Both cases reach the catch and return null.
            try
            {
                Database DbMetaData = DatabaseWrapper.GetDatabase(iCompanyId);
                DbCommand dbCmd = null;
                DataSet dsResult = null;
                string strSqlQuery = string.Empty;
                // Six result sets come back in this order: header, nodes ordered by iNodeSeq, node
                // work-centre details, BOM products, outputs and paths. {1} is the company suffix
                // appended to the production order table name. Nodes, details and products are
                // exported with their codes, not master ids, through the process, work-centre and
                // product joins.
                strSqlQuery = string.Format(@"select mMRP_RoutingHeader.iRoutingId,sCode,sDesc,iBomId,bSetAsDefault,fFromLotSize,fToLotSize
                                        --,iChangeNo,iChange,sChangeDesc,iAuditId,binDocument,sDocumentName, bActive,fSize,fQtyPlan,iVersion,bMRP,bTemplate,iValidFrom,iValidTo,iChangeDate,isnull(RoutCount,0) as iUsed
                                        From mMRP_RoutingHeader
                        Left Join (select COUNT(iRoutingID) RoutCount,iRoutingId from tMrp_ProdOrder{1} with (ReadUnCommitted) Group By iRoutingID  ) 
                        Rout On mMRP_RoutingHeader.iRoutingId = Rout.iRoutingId where mMRP_RoutingHeader.iRoutingId in( {0}); 
                           
                        --select mMRP_RoutingNodes.*,vmMrp_WorkCenter.sName as WorkCenter from mMRP_RoutingNodes   
                        --inner join vmMrp_WorkCenter ON vmMrp_WorkCenter.iMasterId = mMRP_RoutingNodes.iWorkCenterId where iHeaderId  in( {0}) order by iNodeSeq; 
                          
                        select mMRP_RoutingNodes.iBodyId,iHeaderId,sProcessName,vmMrp_Process.sCode,mMRP_RoutingNodes.sDesc,fStdVal0,iUnit0,fStdVal1,iUnit1,fStdVal2,iUnit2,
                        fStdVal3,iUnit3,fStdVal4,iUnit4,fStdVal5,iUnit5,fStdVal6,iUnit6,vmMrp_WorkCenter.sCode sWorkCenterCode,fBaseQty,iBaseQtyUnit,fSCrapPer,iXPos,iYPos,iNodeSeq,bStartNext,fTimeLimit,iTimeUnit,
                        --binDocument,sDocumentName,bDoNotSchedule,
                        bQuickQC,fMinQty,iMultiplesOf
                        --,iProcessId,vmMrp_WorkCenter.sName as WorkCenter,case when  vmMrp_Process.bOutSourceProcess=1 then 1 when vmMrp_Process.bApplyMoldFilter=1 then 2 when vmMrp_Process.bApplyCapacityFilter=1 then 3 else 0 end as iFilter,fMinCapacity,fMaxCapacity
                        from mMRP_RoutingNodes   
                        inner join vmMrp_Process on vmMrp_Process.iMasterId=mMRP_RoutingNodes.iProcessId
                        inner join vmMrp_WorkCenter ON vmMrp_WorkCenter.iMasterId = mMRP_RoutingNodes.iWorkCenterId
                        where iHeaderId  in( {0}) order by iNodeSeq; 

                        --select * from mMRP_RoutingPath where iHeaderId in( {0});                             
                        --select * From mMRP_RoutingPRT where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId in( {0}));
                            
                        Select  RND.* ,WC.sCode
                        --,WC.sName,isnull(WC.iParentID,0) ParentID,fMinCapacity,fMaxCapacity
                        From mMRP_RoutingNodesDetails RND Inner Join mMRP_RoutingNodes RN On  RND.iBodyId=RN.iBodyId  
						inner join vmMrp_WorkCenter WC On RND.iWorkCenterId = WC.iMasterId
                        Where RND.iBodyId in (Select iBodyId From mMRP_RoutingNodes
                        Where  iHeaderId in( {0})) 
        
                        select iId,mCore_Product.sCode,fQuantity,fTrailQuantity,bRoundOffToNextNumber,mMRP_RoutingBOMProduct.iScrapType,mMRP_RoutingBOMProduct.iBodyId,
                        case when  BomBody.iAlternateOf=0 then -1 else BomBody.iAlternateOf end iAlternateOf 
                        from mMRP_RoutingBOMProduct 
                        Inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iBodyId=mMRP_RoutingBOMProduct.iBodyId
                        inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                        Inner join mMRP_BomVariantHeader  with (readuncommitted)  on mMRP_BomVariantHeader.iVariantId=mMRP_RoutingHeader.iBomId
                        Inner join mCore_Product on mCore_Product.iMasterId=mMRP_RoutingBOMProduct.iProductId
                        Inner join mMrp_bombody BomBody  with (readuncommitted) on  mMRP_RoutingBOMProduct.iProductId =BomBody.iProductId and BomBody.iVariantId=mMRP_BomVariantHeader.iVariantId
                        where  mMRP_RoutingBOMProduct.iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId in( {0})) and fQuantity > 0
                        Union
                        select iId,mCore_Product.sCode,fQuantity,fTrailQuantity,bRoundOffToNextNumber,mMRP_RoutingBOMProduct.iScrapType,mMRP_RoutingBOMProduct.iBodyId,-1 from mMRP_RoutingBOMProduct Inner join mCore_Product on mCore_Product.iMasterId=mMRP_RoutingBOMProduct.iProductId where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId in( {0})) and fQuantity > 0
                        And iProductId Not in (select mMRP_RoutingBOMProduct.iProductId from mMRP_RoutingBOMProduct 
                        Inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iBodyId=mMRP_RoutingBOMProduct.iBodyId
                        inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                        Inner join mMRP_BomVariantHeader  with (readuncommitted) on mMRP_BomVariantHeader.iVariantId=mMRP_RoutingHeader.iBomId                            
                        Inner join mMRP_bombody BomBody  with (readuncommitted) on  mMRP_RoutingBOMProduct.iProductId =BomBody.iProductId and BomBody.iVariantId=mMRP_BomVariantHeader.iVariantId
                        where  mMRP_RoutingBOMProduct.iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId in( {0})) and fQuantity > 0); 
                        --
                        --End
                        select iId,mCore_Product.sCode,fQuantity,
                        --fTrailQuantity
                        iType,iBodyId,bInventory,iCostingType,ISNULL( sValue,0) sValue,
						--ISNULL( bUpdateProductionQty,0) bUpdateProductionQty,
                        isnull(iCostingOptions,0) iCostingOptions 
						from mMRP_RoutingOutput Inner join mCore_Product on mCore_Product.iMasterId=mMRP_RoutingOutput.iProductId where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId in( {0})); 
							
                        --select * from mMRP_RoutingQC where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId in( {0}))
						--select iProductId,vmCore_Product.sName sName, fQty, bInput,dScrapPerc,dTrailScrapPerc,isnull(bMainOutPut,0) bMainOutPut,isnull(iScrapType,0) iScrapType , isnull(iAlternateOf,0) iAlternateOf from mMrp_bombody  with (readuncommitted)
						--join vmCore_Product on mMRP_bombody.iProductId = vmCore_Product.iMasterId  And vmCore_Product.iTreeId = 0
						--where mMRP_Bombody.iVariantId in ( select iBomId From mMRP_RoutingHeader where iRoutingId in( {0}));
							
                        select * from mMRP_RoutingPath where iHeaderId in( {0});", string.Join(",", arrRoutingId), FConvert.GetSuffix(iCompanyId));

                // The BOM product set is a UNION of two queries. Products found in the routing's
                // BOM variant body carry their iAlternateOf, with 0 turned into -1. Products not
                // in that body get -1. Only rows with fQuantity above zero are included, and UNION
                // drops rows that are exact duplicates.
                dbCmd = DbMetaData.GetSqlStringCommand(strSqlQuery);
                // A timeout of 0 lets the command run with no time limit.
                dbCmd.CommandTimeout = 0;
                dsResult = DbMetaData.ExecuteDataSet(dbCmd);
                // The tables are named by position, so the names are correct only while the select
                // order above stays the same. A result with fewer than six sets would throw here
                // and the method would return null.
                dsResult.Tables[0].TableName = "Routing Header";
                dsResult.Tables[1].TableName = "Routing Nodes";
                dsResult.Tables[2].TableName = "Routing Nodes Details";
                dsResult.Tables[3].TableName = "Routing BOM Product";
                dsResult.Tables[4].TableName = "Routing Output";
                dsResult.Tables[5].TableName = "Routing Path";

                return dsResult;
            }
            catch (Exception)
            {
                // Unlike the print loader, this path does not log the exception; the caller only
                // receives null.
                return null;
            }
        }

        public bool VerifyVarientExistance(int ivarientId, int iCompanyId)
        {
            // The batch returns 1 or 0, and Convert.ToBoolean maps these to true or false.
            string strFrom = string.Format(@"if Exists ( select * from mMRP_BomVariantHeader where iVariantId ={0})
                                            begin
                                            select 1
                                            end
                                            else
                                            select 0 
                                            ", ivarientId);
            var db = DatabaseWrapper.GetDatabase(iCompanyId);
            bool bResult = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strFrom));

            return bResult;

        }

        public int GetVatientIdFromProduct(int iProductId, int iCompanyId)
        {
            // fMRP_Product(0) supplies the iBomId for each product. If the product is absent,
            // ExecuteScalar returns null and Convert.ToInt32 gives 0. A DBNull iBomId throws
            // instead.
            string strFrom = string.Format(@"select iBomId from fMRP_Product(0) where iMasterId={0}", iProductId);
            var db = DatabaseWrapper.GetDatabase(iCompanyId);
            return Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strFrom));
        }

        public bool[] GetProcessNameExistance(string[] arrProcessCode, int iCompanyId)
        {
            // Only arrProcessCode[0] is looked up, so the returned array holds exactly one flag.
            // An empty array throws IndexOutOfRangeException, and a null first entry is sent as an
            // empty string.
            List<Boolean> lstReturnProNameAvailable = new List<bool>();

            string strFrom = @"if Exists ( select iMasterId from mMrp_Process where sCode=@sCode)
                                            begin
                                            select 1
                                            end
                                            else
                                            select 0 
                                            ";
            var db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = db.GetSqlStringCommand(strFrom);
            db.AddInParameter(cmd, "@sCode", DbType.String, arrProcessCode[0] ?? string.Empty);
            bool bResult = Convert.ToBoolean(db.ExecuteScalar(cmd));
            lstReturnProNameAvailable.Add(bResult);
            return lstReturnProNameAvailable.ToArray();

        }

        public int GetProcessIdFromProcessName(string sProcessName, string sProcessCode, int iCompanyId)
        {
            // A process matches on either its code or its name. If several rows match,
            // ExecuteScalar returns the first row's id, and no match gives 0.
            string strFrom = @"select iMasterId from mMrp_Process where sCode=@sCode or sName=@sName";
            var db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = db.GetSqlStringCommand(strFrom);
            db.AddInParameter(cmd, "@sCode", DbType.String, sProcessCode ?? string.Empty);
            db.AddInParameter(cmd, "@sName", DbType.String, sProcessName ?? string.Empty);
            return Convert.ToInt32(db.ExecuteScalar(cmd));
        }

        public int GetProductIdFromProductName(string sPCode, int iCompanyId)
        {
            // Doubling single quotes keeps the code a single SQL literal, so AB'1 is sent as
            // 'AB''1'. A null code throws NullReferenceException at this line.
            sPCode = sPCode.Replace("'", "''").ToString();
            string strFrom = string.Format(@"select iMasterId from mCore_Product where sCode='{0}'", sPCode);
            var db = DatabaseWrapper.GetDatabase(iCompanyId);
            // No matching product gives 0, because Convert.ToInt32 maps the null scalar to 0.
            return Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strFrom));
        }

        public int GetWCIdFormWCCode(string WCCode, int iCompanyId)
        {
            // The work centre is matched by code through vmMrp_WorkCenter. A null code is sent as
            // an empty string, and no match returns 0.
            string strFrom = @"select iMasterId from vmMrp_WorkCenter where sCode=@sCode";
            var db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = db.GetSqlStringCommand(strFrom);
            db.AddInParameter(cmd, "@sCode", DbType.String, WCCode ?? string.Empty);
            return Convert.ToInt32(db.ExecuteScalar(cmd));
        }

        public bool SaveRoutingCheck(RoutingHeader objRoutingHeader, ref int iNewRoutingId, int iCompanyId, ref string strError, Database db = null, DbTransaction dbTran = null)
        {
            // The existence check on the routing code always runs first, and the import save runs
            // only when that check reports the code as new.
            try
            {
                //Check RoutingExistance                                
                bool bResult = true;
                strError = string.Empty;

                // db is passed by reference to the existence check. The same variable is then
                // handed to SaveRoutingImport, together with the caller's transaction.
                bResult = CheckRoutingExternal(objRoutingHeader.sCode, ref db, iCompanyId, dbTran);
                                              
                //Save Routing 
                if (!bResult)
                {
                    return SaveRoutingImport(objRoutingHeader, ref iNewRoutingId, iCompanyId, ref strError, db, dbTran);
                }
                else
                {
                    // -1 marks a rejected duplicate. The message is appended to m_strError, so
                    // messages from earlier calls on the same instance build up in it.
                    iNewRoutingId = -1;
                    m_strError += "Routing already Exists with Same Name";
                    return false;
                }
            }
            catch (Exception )
            {                
                // Any exception becomes a false result without adding a message of its own.
                return false;
            }
            finally
            {
                // The finally block copies m_strError into strError whether the call succeeded,
                // hit a duplicate or threw. Any text SaveRoutingImport wrote to strError is
                // therefore replaced by the property's value.
                strError = m_strError;
            }           
        }
    }
}
