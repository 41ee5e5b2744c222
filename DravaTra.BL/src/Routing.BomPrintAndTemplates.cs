/*
 * Reads and writes manufacturing routing data in one company's database, obtained through
 * DatabaseWrapper.GetDatabase. One method builds a print model for the BOM-process routing of a
 * BOM from five result sets returned by a single batch. Three others save, delete and load routing
 * templates, and the save and delete each run inside a transaction on their own connection. The
 * remaining methods check, per routing, whether its processes are outsourced, and pick a routing
 * for a BOM by lot size, falling back to the default routing. Each method catches its own
 * exceptions and reports failure through null, false, 0 or a partial array instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

using Focus.DatabaseFactory;
using DravaTra.DataStructs;

using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace DravaTra.BL
{
    public partial class Routing
    {
        /// <summary>
        /// Builds the print model for the routing flagged as the BOM process of iBomId, or returns
        /// null when there is no such routing or any step throws. The caller's iHeaderId is
        /// replaced by the routing id found, so the result depends only on iBomId and iCompanyId.
        /// </summary>
        public BOMProcessPrint GetBomProcessDataForPrint(int iHeaderId, int iBomId, int iCompanyId)
        {
            try
            {
                Database oDb = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                IDataReader oDataReader = null;
                string sQry = string.Empty;
                // Convert.ToInt32 turns a missing row (a null scalar) into 0, which sends control
                // to the null branch below; if several routings carry the flag for one BOM, the
                // first row returned is used.
                sQry = string.Format(@"select iRoutingId from mMRP_RoutingHeader with (readuncommitted) where iBomId={0} and bBOMProcess=1"
                                    , iBomId);
                DbCommand objCommand = oDb.GetSqlStringCommand(sQry);
                int iRoutingId = Convert.ToInt32(oDb.ExecuteScalar(objCommand));

                if (iRoutingId > 0)
                {
                    iHeaderId = iRoutingId;

                    // One batch returns five result sets in a fixed order: the header with a usage
                    // count from the company's production order table (its name ends with
                    // FConvert.GetSuffix), the process nodes sorted by iNodeSeq, the input
                    // products per node, the outputs per node, and the raw lines of the routing's
                    // BOM variant. The reader loop maps each set by position, so adding, removing
                    // or reordering a SELECT here shifts every later mapping.
                    sQry = string.Format(@"select mMRP_RoutingHeader.iRoutingId,sCode,sDesc,iBomId,bSetAsDefault,fFromLotSize,fToLotSize,iChangeNo,iChange,sChangeDesc,iAuditId,binDocument,sDocumentName,
                            bActive,fSize,fQtyPlan,iVersion,bMRP,bTemplate,iValidFrom,iValidTo,iChangeDate,isnull(RoutCount,0) as iUsed From mMRP_RoutingHeader 
                            Left Join (select COUNT(iRoutingID) RoutCount,iRoutingId from tMrp_ProdOrder{1} with (ReadUnCommitted) Group By iRoutingID  ) 
                            Rout On mMRP_RoutingHeader.iRoutingId = Rout.iRoutingId where mMRP_RoutingHeader.iRoutingId = {0}; 
                            --Changed for Getting of Updated Process Names From Process Master
                            select mMRP_RoutingNodes.iBodyId,iProcessId,iHeaderId,mMrp_Process.sName sProcessName,iNodeSeq,vmMrp_WorkCenter.sName as WorkCenter from mMRP_RoutingNodes with (readuncommitted)
                            inner join vmMrp_WorkCenter with (readuncommitted) ON vmMrp_WorkCenter.iMasterId = mMRP_RoutingNodes.iWorkCenterId 
	                        inner join mMrp_Process with (readuncommitted) on mMrp_Process.iMasterId=mMRP_RoutingNodes.iProcessId
                            where iHeaderId  = {0} order by iNodeSeq;                             
                                    
                            select iId,mMRP_RoutingBOMProduct.iProductId,fQuantity,BomBody.fQty fActualQty,fTrailQuantity,bRoundOffToNextNumber,mMRP_RoutingBOMProduct.iScrapType,mMRP_RoutingBOMProduct.iBodyId,mMRP_RoutingBOMProduct.iBaseProcessId,
                            case when  BomBody.iAlternateOf=0 then -1 else BomBody.iAlternateOf end iAlternateOf ,case when BomBody.bInput=0 then 1 else 0 end BiProduct
                           ,vmCore_Product.sName,vmCore_Product.sCode,BomBody.iUnit
                            from mMRP_RoutingBOMProduct with (readuncommitted)
                            Inner join mMRP_RoutingNodes with (readuncommitted) on mMRP_RoutingNodes.iBodyId=mMRP_RoutingBOMProduct.iBodyId
                            inner join mMRP_RoutingHeader with (readuncommitted) on mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                            Inner join mMRP_BomVariantHeader with (readuncommitted) on mMRP_BomVariantHeader.iVariantId=mMRP_RoutingHeader.iBomId
                            Inner join mMrp_bombody BomBody with (readuncommitted) on  mMRP_RoutingBOMProduct.iProductId =BomBody.iProductId and BomBody.iVariantId=mMRP_BomVariantHeader.iVariantId
                            inner join  vmCore_Product with (readuncommitted) on BomBody.iProductId=vmCore_Product.iMasterId
                            where  mMRP_RoutingBOMProduct.iBodyId in( select iBodyId from mMRP_RoutingNodes with (readuncommitted) where iHeaderId = {0}) and fQuantity > 0
                            Union
                            select  iId,mMRP_RoutingBOMProduct.iProductId,fQuantity,0 fActualQty,fTrailQuantity,bRoundOffToNextNumber,mMRP_RoutingBOMProduct.iScrapType,mMRP_RoutingBOMProduct.iBodyId,mMRP_RoutingBOMProduct.iBaseProcessId,-1 iAlternateOf,1 BiProduct 
                            ,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iDefaultBaseUnit iUnit
                            from mMRP_RoutingBOMProduct with (readuncommitted)
                            inner join  vmCore_Product with (readuncommitted) on mMRP_RoutingBOMProduct.iProductId=vmCore_Product.iMasterId 
                            where iBodyId in( select iBodyId from mMRP_RoutingNodes with (readuncommitted) where iHeaderId = {0}) and fQuantity > 0
                            And iProductId Not in (select mMRP_RoutingBOMProduct.iProductId from mMRP_RoutingBOMProduct  with (readuncommitted)
                            Inner join mMRP_RoutingNodes with (readuncommitted) on mMRP_RoutingNodes.iBodyId=mMRP_RoutingBOMProduct.iBodyId
                            inner join mMRP_RoutingHeader with (readuncommitted) on mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                            Inner join mMRP_BomVariantHeader with (readuncommitted) on mMRP_BomVariantHeader.iVariantId=mMRP_RoutingHeader.iBomId                            
                            Inner join mMRP_Bombody BomBody with (readuncommitted) on  mMRP_RoutingBOMProduct.iProductId =BomBody.iProductId and BomBody.iVariantId=mMRP_BomVariantHeader.iVariantId
                            where  mMRP_RoutingBOMProduct.iBodyId in( select iBodyId from mMRP_RoutingNodes with (readuncommitted) where iHeaderId = {0}) and fQuantity > 0); 
                            --
                            --End
                            select iId,iProductId,fQuantity,fTrailQuantity,iType,iBodyId,bInventory,iCostingType,ISNULL( sValue,0) sValue,
							ISNULL( bUpdateProductionQty,0) bUpdateProductionQty,isnull(iCostingOptions,0) iCostingOptions ,case when iType=0 then 1 else 0 end bMainOutput,mMRP_RoutingOutput.iProcessId                            
						    ,vmCore_Product.sCode,vmCore_Product.iDefaultBaseUnit iUnit            
                            from mMRP_RoutingOutput with (readuncommitted) 
                           join vmCore_Product with (readuncommitted) on mMRP_RoutingOutput.iProductId = vmCore_Product.iMasterId  And vmCore_Product.iTreeId = 0 
                            where iBodyId in( select iBodyId from mMRP_RoutingNodes with (readuncommitted) where iHeaderId = {0}); 
							
							select iProductId,vmCore_Product.sName sName,vmCore_Product.sCode sCode, fQty, bInput,dScrapPerc,dTrailScrapPerc,isnull(bMainOutPut,0) bMainOutPut,isnull(iScrapType,0) iScrapType , isnull(iAlternateOf,0) iAlternateOf from mMrp_bombody  with (readuncommitted)
							join vmCore_Product with (readuncommitted) on mmrp_bombody.iProductId = vmCore_Product.iMasterId  And vmCore_Product.iTreeId = 0 
							where mMRP_Bombody.iVariantId = ( select iBomId From mMRP_RoutingHeader with (readuncommitted) where iRoutingId = {0});
                    ", iHeaderId, FConvert.GetSuffix(iCompanyId));

                    objCommand = oDb.GetSqlStringCommand(sQry);
                    // The reader stays open across all five sets and is closed after the loop,
                    // once NextResult reports no further set.
                    oDataReader = oDb.ExecuteReader(objCommand);

                    BOMProcessPrint oBOMProcessPrint = new BOMProcessPrint();
                    List<BOMProcessData> lstBomProcessData = new List<BOMProcessData>();
                    List<BOMProcessPath> lstProcessPath = new List<BOMProcessPath>();
                    List<BOMInputProcessData> lstBOMInputProcessData = new List<BOMInputProcessData>();
                    List<BOMOutputProcessData> lstBOMOutputProcessData = new List<BOMOutputProcessData>();
                    List<BomProduct> lstBomProduct = new List<BomProduct>();
                    List<GroupWorkCenter> lstGroupWorkCenter = new List<GroupWorkCenter>();

                    // iCount is the index of the current result set; each branch handles exactly
                    // one set and then advances it, and any set past the fifth matches no branch
                    // and is skipped.
                    int iCount = 0;
                    
                    do
                    {
                        if (iCount == 0)
                        {
                            // The header query filters on one routing id, so normally one row
                            // arrives; if more do, the last row's values remain. Only the id,
                            // code, BOM id and default flag are copied into the model.
                            while (oDataReader.Read())
                            {
                                oBOMProcessPrint.iHeaderId = Convert.ToInt32(oDataReader["iRoutingId"]);
                                oBOMProcessPrint.sProcessCode = oDataReader["sCode"].ToString();
                                oBOMProcessPrint.iBomId = Convert.ToInt32(oDataReader["iBomId"]);
                                oBOMProcessPrint.bSetAsDefault = Convert.ToBoolean(oDataReader["bSetAsDefault"]);
                            }
                            iCount = iCount + 1;
                        }
                        else if (iCount == 1)
                        {
                            // Nodes arrive sorted by iNodeSeq, so the list keeps process order;
                            // iBodyId becomes iNodeId, the key that input and output rows use to
                            // refer to their node.
                            while (oDataReader.Read())
                            {
                                BOMProcessData oBomProcessData = new BOMProcessData();
                                oBomProcessData.iNodeId = Convert.ToInt32(oDataReader["iBodyId"]);
                                oBomProcessData.iProcessId = Convert.ToInt32(oDataReader["iProcessId"]);
                                oBomProcessData.iHeaderId = Convert.ToInt32(oDataReader["iHeaderId"]);
                                oBomProcessData.sProcessName = Convert.ToString(oDataReader["sProcessName"]);
                                oBomProcessData.iProcessSeq = Convert.ToInt32(oDataReader["iNodeSeq"]);
                                lstBomProcessData.Add(oBomProcessData);
                            }
                            iCount = iCount + 1;
                        }
                        else if (iCount == 2)
                        {
                            // Rows here come from a UNION. Products that also appear in the
                            // routing's BOM variant carry the BOM quantity as fActualQty, with
                            // iAlternateOf 0 mapped to -1, and BiProduct is 1 when the BOM line is
                            // not an input. Routing products absent from that BOM get fActualQty
                            // 0, iAlternateOf -1, BiProduct 1 and the product's default base unit.
                            // Both halves drop rows with fQuantity of 0 or less, and UNION removes
                            // duplicate rows.
                            while (oDataReader.Read())
                            {
                                BOMInputProcessData oBOMInputProcessData = new BOMInputProcessData();
                                oBOMInputProcessData.Id = Convert.ToInt32(oDataReader["iId"]);
                                oBOMInputProcessData.iProductId = Convert.ToInt32(oDataReader["iProductId"]);
                                oBOMInputProcessData.iNodeId = Convert.ToInt32(oDataReader["iBodyId"]);
                                // The process id for an input comes from iBaseProcessId, whereas
                                // output rows below take iProcessId from mMRP_RoutingOutput.
                                oBOMInputProcessData.iProcessId = Convert.ToInt32(oDataReader["iBaseProcessId"]);
                                oBOMInputProcessData.dProcessQuantity = Convert.ToDecimal(oDataReader["fQuantity"]);
                                oBOMInputProcessData.dActualQuantity = Convert.ToDecimal(oDataReader["fActualQty"]);
                                oBOMInputProcessData.bBiProduct =Convert.ToBoolean(oDataReader["BiProduct"]);
                                oBOMInputProcessData.iAlternateOf= Convert.ToInt32(oDataReader["iAlternateOf"]);
                                oBOMInputProcessData.sProductCode = Convert.ToString(oDataReader["sCode"]);
                                oBOMInputProcessData.iUnit = Convert.ToInt32(oDataReader["iUnit"]);
                                lstBOMInputProcessData.Add(oBOMInputProcessData);
                            }
                            iCount = iCount + 1;
                        }
                        else if (iCount == 3)
                        {
                            // Outputs are limited to products with iTreeId 0 in vmCore_Product.
                            // bMainOutput is computed in SQL as 1 exactly when iType is 0, and a
                            // missing sValue arrives as 0.
                            while (oDataReader.Read())
                            {
                                BOMOutputProcessData oBOMOutputProcessData = new BOMOutputProcessData();
                                oBOMOutputProcessData.Id = Convert.ToInt32(oDataReader["iId"]);
                                oBOMOutputProcessData.iProductId = Convert.ToInt32(oDataReader["iProductId"]);
                                oBOMOutputProcessData.iNodeId = Convert.ToInt32(oDataReader["iBodyId"]);
                                oBOMOutputProcessData.dQuantity = Convert.ToDecimal(oDataReader["fQuantity"]);
                                oBOMOutputProcessData.dTotalTrailQuantity = Convert.ToDecimal(oDataReader["fTrailQuantity"]);
                                oBOMOutputProcessData.bMainOutput =Convert.ToBoolean(oDataReader["bMainOutput"]);
                                oBOMOutputProcessData.iProcessId = Convert.ToInt32(oDataReader["iProcessId"]);
                                // Any sValue that Convert.ToDecimal cannot convert throws here,
                                // which ends the whole method in the catch with null.
                                oBOMOutputProcessData.dCostPercentage = Convert.ToDecimal(oDataReader["sValue"]);
                                oBOMOutputProcessData.sProductCode = Convert.ToString(oDataReader["sCode"]);
                                oBOMOutputProcessData.iUnit = Convert.ToInt32(oDataReader["iUnit"]);
                                lstBOMOutputProcessData.Add(oBOMOutputProcessData);
                            }
                            iCount = iCount + 1;
                        }
                        else if (iCount == 4)
                        {
                            // These are the BOM variant's lines as stored, independent of the
                            // routing nodes; null bMainOutPut, iScrapType and iAlternateOf come
                            // back as 0. bInput is converted to an integer, so iInput is 1 for an
                            // input line and 0 otherwise.
                            while (oDataReader.Read())
                            {
                                BomProduct oBomProduct = new BomProduct();
                                oBomProduct.iProductId = Convert.ToInt32(oDataReader["iProductId"]);
                                oBomProduct.sProductName = Convert.ToString(oDataReader["sName"]);
                                oBomProduct.sProductCode = Convert.ToString(oDataReader["sCode"]);                               
                                oBomProduct.iInput = Convert.ToInt32(oDataReader["bInput"]);
                                oBomProduct.iAlternateOf = Convert.ToInt32(oDataReader["iAlternateOf"]);
                                oBomProduct.bMainProduct =Convert.ToBoolean(oDataReader["bMainOutPut"]);
                                oBomProduct.dQuantity= Convert.ToDecimal(Convert.ToDecimal( oDataReader["fQty"]));                              
                                lstBomProduct.Add(oBomProduct);
                            }
                            iCount = iCount + 1;
                        }
                    }
                    while (oDataReader.NextResult());

                    //Close DataReader
                    if (!oDataReader.IsClosed) oDataReader.Close();

                    // Only the four filled lists are attached here; the header fields were already
                    // set while the first set was read.
                    oBOMProcessPrint.lstProcessData = lstBomProcessData;
                    oBOMProcessPrint.lstBomProduct = lstBomProduct;
                    oBOMProcessPrint.lstBOMOutputProcessData = lstBOMOutputProcessData;
                    oBOMProcessPrint.lstBOMInputProcessData = lstBOMInputProcessData;
                    return oBOMProcessPrint;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception objException)
            {
                // A missing routing and an exception both yield null, so callers cannot tell them
                // apart; only the exception path writes to the log.
                WriteLog(objException);
                return null;
            }
        }
        /// <summary>
        /// Stores a routing as a reusable template: one mMRP_RoutingTemplate row, then its path
        /// edges and its nodes, all under one transaction. Either everything is committed and true
        /// is returned, or the transaction is rolled back and false is returned. The template name
        /// comes from objRoutingHeader.sCode, and a null name becomes an empty string.
        /// </summary>
        public bool SaveRoutingTemplate(RoutingHeader objRoutingHeader, int iCompanyId)
        {
            Database oDb = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection con = null;
            DbTransaction tran = null;
            DbCommand cmd = null;
            string sQry = string.Empty;
            using (con = oDb.CreateConnection())
            {
                try
                {
                    con.Open();

                    string sSql="";

                    // Every ExecuteScalar and ExecuteNonQuery call below receives this
                    // transaction; a command run without it would execute outside the rollback
                    // scope.
                    tran = con.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    sSql = "";
                    // The header row goes in first because the new identity, read back in the same
                    // batch with SELECT @@IDENTITY, is the iTemplateId that every path and node
                    // row must carry. The lot sizes are written into the SQL text, while the name
                    // travels as the @sTemplateName parameter.
                    sSql = string.Format(@"insert into mMRP_RoutingTemplate 
                                                (sTemplateName,dFromLotSize,dToLotSize)
                                                values( @sTemplateName,{0},{1});Select @@IDENTITY", objRoutingHeader.dFromLotSize,
                                                objRoutingHeader.dToLotSize);

                    cmd = oDb.GetSqlStringCommand(sSql);
                    cmd.CommandTimeout = 0;
                    oDb.AddInParameter(cmd, "@sTemplateName", DbType.String, objRoutingHeader.sCode ?? string.Empty);
                    int iHeaderId = Convert.ToInt32(oDb.ExecuteScalar(cmd, tran));

                    // A null or empty path array inserts no edges; each edge keeps its iFrom, iTo
                    // and dQtyAfter exactly as supplied, with no check against the nodes.
                    if (objRoutingHeader.arrRoutingPath != null && objRoutingHeader.arrRoutingPath.Length != 0)
                    {
                        for (int i = 0; i < objRoutingHeader.arrRoutingPath.Length; i++)
                        {
                            sSql = "";
                            sSql = string.Format(@"insert into mMRP_RoutingTemplatePath (iFrom,iTo,dQtyAfter,iTemplateId)
                                                values( {0},{1},{2},{3})",
                                                                                        objRoutingHeader.arrRoutingPath[i].iFrom,
                                                                                        objRoutingHeader.arrRoutingPath[i].iTo,
                                                                                        objRoutingHeader.arrRoutingPath[i].dQtyAfter,
                                                                                        iHeaderId);

                            // A fresh command is created for each row, and CommandTimeout 0
                            // removes the time limit on each insert.
                            cmd = oDb.GetSqlStringCommand(sSql);
                            cmd.CommandTimeout = 0;

                            oDb.ExecuteNonQuery(cmd, tran);
                        }
                    }

                    // Nodes are stored with their layout position, sequence, work center and
                    // process. Name and description go in as parameters with null turned into an
                    // empty string, while the numeric fields are placed in the SQL text.
                    if (objRoutingHeader.arrRoutingNodes != null && objRoutingHeader.arrRoutingNodes.Length != 0)
                    {
                        for (int i = 0; i < objRoutingHeader.arrRoutingNodes.Length; i++)
                        {
                            sSql = "";
                            sSql = string.Format(@"insert into mMRP_RoutingTemplateNodes(iTemplateId,sProcessName,iWorkCenterId,
                                                        dBaseQty,iXPos,iYPos,iNodeSeq,sDesc,iProcessId) Values
                                                        ({0},@sProcessName,{1},{2},{3},{4},{5},@sDesc,{6})",
                                                                iHeaderId,
                                                                objRoutingHeader.arrRoutingNodes[i].iWorkCenterId,
                                                                objRoutingHeader.arrRoutingNodes[i].dBaseQty,
                                                                objRoutingHeader.arrRoutingNodes[i].iXPos,
                                                                objRoutingHeader.arrRoutingNodes[i].iYPos,
                                                                objRoutingHeader.arrRoutingNodes[i].iNodeSeq,
                                                                objRoutingHeader.arrRoutingNodes[i].iProcessId);

                            cmd = oDb.GetSqlStringCommand(sSql);
                            cmd.CommandTimeout = 0;
                            oDb.AddInParameter(cmd, "@sProcessName", DbType.String, objRoutingHeader.arrRoutingNodes[i].sProcessName ?? string.Empty);
                            oDb.AddInParameter(cmd, "@sDesc", DbType.String, objRoutingHeader.arrRoutingNodes[i].sDescription ?? string.Empty);
                            oDb.ExecuteNonQuery(cmd, tran);
                        }
                    }
                    // The commit happens only after every insert has succeeded, so a failure at,
                    // say, the third node leaves no header, edge or node from this call.
                    tran.Commit();
                    return true;
                }
                catch (Exception)
                {
                    // Any exception, including one from an insert, triggers a rollback and is
                    // reported only as false; nothing is logged here.
                    tran.Rollback();
                    return false;
                }
                finally
                {
                    // The connection is closed explicitly here, and the using block disposes of it
                    // again on exit.
                    con.Close();
                    if (con.State != System.Data.ConnectionState.Closed) con.Close();
                    if (cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
                }
            }
        }
        /// <summary>
        /// Removes a template together with its nodes and path edges in one batch inside a
        /// transaction. It returns true once the batch runs, even when no row matched iTemplateId,
        /// and false after a rollback on any exception.
        /// </summary>
        public bool DeleteRoutingTemplate(int iTemplateId, int iCompanyId)
        {
            Database oDb = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = null;
            DbConnection con = null;
            DbTransaction tran = null;
            string sQry = string.Empty;

            using (con = oDb.CreateConnection())
            {
                try
                {
                    con.Open();
                    string sSql = "";
                    tran = con.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    sSql = "";
                    // Child rows are deleted before the template row itself; the three statements
                    // share one command and one transaction, so they succeed or roll back
                    // together.
                    sSql = string.Format(@"delete from mMRP_RoutingTemplateNodes where itemplateid ={0}
                                               delete from mMRP_RoutingTemplatePath where itemplateid ={0}
                                               delete from mMRP_RoutingTemplate where itemplateid ={0}"
                                               , iTemplateId);
                    cmd = oDb.GetSqlStringCommand(sSql);
                    cmd.CommandTimeout = 0;
                    oDb.ExecuteNonQuery(cmd, tran);
                    tran.Commit();
                    return true;
                }
                catch (Exception)
                {
                    tran.Rollback();
                    return false;
                }
                finally
                {
                    con.Close();
                    if (con.State != System.Data.ConnectionState.Closed) con.Close();
                    if (cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
                }
            }
        }
        /// <summary>
        /// Loads a saved template back into a RoutingHeader with its lot sizes, nodes and path
        /// edges. An unknown id yields a header with empty arrays rather than null; null is
        /// returned only when an exception occurs, and that exception is not logged.
        /// </summary>
        public RoutingHeader GetTemplateData(int iTemplateId, int iCompanyId)
        {
            try
            {
                Database oDb = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                IDataReader oDataReader = null;
                DbCommand cmd = null;
                string sSql = string.Empty;

                // Three result sets come back in order: the template row, its nodes joined to the
                // work center and its routing values, and its path edges. The inner joins drop any
                // node whose work center has no row in mMrp_WorkCenter or in
                // muMrp_WorkCenter_RoutingValues, so fewer nodes than were saved can come back.
                sSql = string.Format(@"select * from mMRP_RoutingTemplate where iTemplateId = {0}
                select iTemplateId,sProcessName,sDesc,iWorkCenterId,dBaseQty,iXPos,iYPos,iNodeSeq,isnull(iProcessId,0) iProcessId
                ,mMrp_WorkCenter.sName  as Workcenter,staDefaultValue,stbDefaultValue,stcDefaultValue,stdDefaultValue,steDefaultValue,stfDefaultValue,stgDefaultValue
                 from mMRP_RoutingTemplateNodes 
                inner join mMrp_WorkCenter on mMrp_WorkCenter.iMasterId = mmrp_RoutingTemplateNodes.iWorkCenterId
                inner join muMrp_WorkCenter_RoutingValues Vals on Vals.iMasterId=mMrp_WorkCenter.iMasterId 
                where iTemplateId = {0}
                 select * from mMRP_RoutingTemplatePath  where iTemplateId = {0} "
                                    , iTemplateId);
                cmd = oDb.GetSqlStringCommand(sSql);
                oDataReader = oDb.ExecuteReader(cmd);

                RoutingHeader objRoutingHeader = new RoutingHeader();
                List<RoutingNodes> lstRoutingNodes = new List<RoutingNodes>();
                List<RoutingPath> lstRoutingPath = new List<RoutingPath>();
                // iCount maps each result set to its branch by position, matching the order of the
                // three SELECTs above.
                int iCount = 0;
                do
                {
                    if (iCount == 0)
                    {
                        while (oDataReader.Read())
                        {
                            // Only the lot sizes are copied from the template row; if the id
                            // matched no row, they keep whatever the new RoutingHeader holds.
                            objRoutingHeader.dFromLotSize = Convert.ToDecimal(oDataReader["dFromLotSize"]);
                            objRoutingHeader.dToLotSize = Convert.ToDecimal(oDataReader["dToLotSize"]);
                        }
                        iCount = iCount + 1;
                    }
                    else if (iCount == 1)
                    {
                        while (oDataReader.Read())
                        {
                            RoutingNodes oRoutingNodes = new RoutingNodes();
                            oRoutingNodes.sProcessName = Convert.ToString(oDataReader["sProcessName"]);
                            oRoutingNodes.sDescription = Convert.ToString(oDataReader["sDesc"]);
                            oRoutingNodes.dBaseQty = Convert.ToDecimal(oDataReader["dBaseQty"]);
                            oRoutingNodes.iWorkCenterId = Convert.ToInt32(oDataReader["iWorkCenterId"]);                            
                            oRoutingNodes.iXPos =Convert.ToInt32(oDataReader["iXPos"]);
                            oRoutingNodes.iYPos= Convert.ToInt32(oDataReader["iYPos"]); 
                            oRoutingNodes.iNodeSeq = Convert.ToInt32(oDataReader["iNodeSeq"]);
                            oRoutingNodes.iWorkCenterId =(int) Convert.ToInt32(oDataReader["iWorkCenterId"].ToString()); 
                            // A node stored without a process arrives with iProcessId 0, because
                            // the query wraps the column in isnull.
                            oRoutingNodes.iProcessId = (int)Convert.ToInt32(oDataReader["iProcessId"].ToString());
                            oRoutingNodes.sWorkCenter = (string)Convert.ToString(oDataReader["Workcenter"].ToString());
                            lstRoutingNodes.Add(oRoutingNodes);
                        }
                        iCount = iCount + 1;
                    }
                    else if (iCount == 2)
                    {
                        while (oDataReader.Read())
                        {
                            RoutingPath oRoutingPath = new RoutingPath();
                            oRoutingPath.iFrom = Convert.ToInt32(oDataReader["iFrom"]);
                            oRoutingPath.iTo = Convert.ToInt32(oDataReader["iTo"]);
                            oRoutingPath.dQtyAfter = Convert.ToDecimal(oDataReader["dQtyAfter"]);
                            lstRoutingPath.Add(oRoutingPath);
                        }
                        iCount = iCount + 1;
                    }
                }
                while (oDataReader.NextResult());

                //Close DataReader
                if (!oDataReader.IsClosed) oDataReader.Close();

                // The lists become arrays, the same shape SaveRoutingTemplate reads, and a
                // template with no nodes or edges yields empty arrays rather than null.
                objRoutingHeader.arrRoutingNodes = lstRoutingNodes.ToArray();
                objRoutingHeader.arrRoutingPath = lstRoutingPath.ToArray();
                return objRoutingHeader;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Reports, for each routing id, whether that routing counts as outsourced, returning one
        /// pair per id with the id in ID and a boolean in Tag, in input order.
        /// </summary>
        public IdNamePair[] VerifyOutSource(int[] arrRoutingId, int iCompanyId)
        {
            Database oDb = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand objCommand = null;
            List<IdNamePair> lst = new List<IdNamePair>();
            bool bResult = false;
            try
            {
                for (int i = 0; i < arrRoutingId.Length; i++)
                {
                    // Sorting bOutSourceProcess ascending and taking the top row picks the
                    // smallest flag, so the result is true only when every node's process is
                    // flagged. For example, with flags 1, 0 and 1 the top row is 0 and Tag becomes
                    // false. A routing without nodes returns no row, and Convert.ToBoolean(null)
                    // turns that into false.
                    objCommand = oDb.GetSqlStringCommand(string.Format(@"select top 1 bOutSourceProcess from mMRP_RoutingNodes
                    inner join mMRP_RoutingHeader  mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=mMRP_RoutingNodes.iHeaderId
                    inner join vMrp_Process on vMrp_Process.iMasterId=mMRP_RoutingNodes.iProcessId
                    where iRoutingId={0} order by bOutSourceProcess", arrRoutingId[i]));

                    objCommand.CommandTimeout = 0;
                    bResult = Convert.ToBoolean(oDb.ExecuteScalar(objCommand));
                    lst.Add(new IdNamePair { ID = arrRoutingId[i], Tag = bResult });
                }
                
                return lst.ToArray();
            }
            catch (Exception)
            {
                // On an exception the loop stops and the pairs built so far are returned, so the
                // array can be shorter than arrRoutingId; a null arrRoutingId gives an empty
                // array.
                return lst.ToArray();
            }
        }
        /// <summary>
        /// Chooses a routing for a BOM and quantity: the lot-size match with the highest
        /// iRoutingId, otherwise the routing marked as default, otherwise 0. An exception also
        /// returns 0, so 0 means either no routing or a failure.
        /// </summary>
        public int GetRoutingIdDefualtOrBasedOnLotSize(int iBOMId, decimal dQuantity, int iCompanyId)
        {
            Database oDb = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            int iRoutingId = 0;
            try
            {
                // BETWEEN includes both ends. For example, if routing 5 covers 1 to 100 and
                // routing 8 covers 50 to 200, a quantity of 75 matches both and the descending
                // order picks 8, and so does 100. A quantity of 300 matches neither, leaves
                // @iRoutingId at 0 and falls back to the default routing. If several routings are
                // marked default, the assigning SELECT keeps one of them in no defined order.
                // Neither query filters on bBOMProcess.
                string sSql = string.Format(@"declare @iRoutingId int = 0
                            select top 1 @iRoutingId= iRoutingId from mMRP_RoutingHeader Header where iBomId = {0} and ({1} between  fFromLotSize and fToLotSize )
                            order by Header.iRoutingId desc
                            If(@iRoutingId = 0)
                            Begin
                            select @iRoutingId =iRoutingId from mMRP_RoutingHeader Header where iBomId = {2} and bSetAsDefault =1
                            End
                            select @iRoutingId", iBOMId,dQuantity, iBOMId);
                iRoutingId = Convert.ToInt32(oDb.ExecuteScalar(CommandType.Text, sSql));
                return iRoutingId;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
