/*
 * Reads and maintains manufacturing routing data for one company database. The work covers BOM
 * lines with scrap-adjusted quantities, paged routing lists, work-centre defaults, choosing a
 * routing by lot size, and deleting a routing or making it the default. Every method gets its
 * Database from DatabaseWrapper.GetDatabase using the company id, builds SQL text with
 * string.Format, and maps the rows onto plain data objects. Production order tables are named by
 * adding FConvert.GetSuffix(iCompanyId) to tMrp_ProdOrder. On failure, methods log through
 * WriteLog, return a sentinel such as -1, 0, false or null, or return what they had already built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq.Expressions;
using DravaTra.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;


namespace DravaTra.BL
{
    public partial class Routing
    {
        #region Exceptionhandling
        /// <summary>
        /// Builds a log entry from the first frame of the exception's stack trace and passes it to
        /// FConvert.LogFile along with strLogFile.
        /// </summary>
        private void WriteLog(SqlException ex)
        {
            // Passing true asks for file and line information, which is only filled in when debug
            // symbols are available; otherwise the line and column come back as 0.
            StackTrace oStackTrace = new StackTrace(ex, true);
            StackFrame oStackFrame = oStackTrace.GetFrame(0);
            String strFileName = oStackFrame.GetFileName();
            string strMethodName = oStackFrame.GetMethod().Name;
            int iLineNumber = oStackFrame.GetFileLineNumber();
            int iColNumber = oStackFrame.GetFileColumnNumber();
            FConvert.LogFile(strLogFile, " File Name :" + strFileName.ToString() + " \n Method Name :" + strMethodName.ToString() + " \n  Exception Line Number: " + iLineNumber.ToString() + "  \n Column Number :" + iColNumber.ToString() + "  \n Exception :" + ex.Message);
        }

        /// <summary>
        /// Does the same as the SqlException overload for any exception; every catch block in this
        /// file that logs passes a variable typed Exception, so it binds here.
        /// </summary>
        private void WriteLog(Exception ex)
        {
            StackTrace oStackTrace = new StackTrace(ex, true);
            StackFrame oStackFrame = oStackTrace.GetFrame(0);
            String strFileName = oStackFrame.GetFileName();
            string strMethodName = oStackFrame.GetMethod().Name;
            int iLineNumber = oStackFrame.GetFileLineNumber();
            int iColNumber = oStackFrame.GetFileColumnNumber();
            // Convert.ToString turns a null file name, which occurs when no symbols are available,
            // into an empty string instead of throwing.
            FConvert.LogFile(strLogFile, " File Name :" + Convert.ToString(strFileName) + " \n Method Name :" + Convert.ToString(strMethodName).ToString() + " \n  Exception Line Number: " + Convert.ToString(iLineNumber) + "  \n Column Number :" + Convert.ToString(iColNumber) + "  \n Exception :" + ex.Message);
        }
        #endregion

        /// <summary>
        /// Loads the BOM body lines of a variant with scrap-adjusted quantities, then stores two
        /// routing flags on the first element of the result; an empty array means the variant has
        /// no lines or the first query failed.
        /// </summary>
        public BomProduct[] GetRoutingBomData(int iVariantId, int iCompanyId)
        {
            List<BomProduct> lstBomProduct = new List<BomProduct>();
            DbCommand cmd = null;
            Microsoft.Practices.EnterpriseLibrary.Data.Database db = null;
            IDataReader dr;
            string SQl;
            try
            {

                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                dr = null;
                SQl = String.Empty;
                // The join is limited to iTreeId 0, and ISNULL maps a missing scrap type,
                // main-output flag or alternate to 0, so those columns never arrive as DBNull.
                SQl = string.Format(@"select isnull(iScrapType,0) iScrapType, iProductId,vmCore_Product.sName szName,  fQty dQty, bInput,dScrapPerc,dTrailScrapPerc,
                                    isnull(bMainOutPut,0) bMainOutPut ,ISNULL(iAlternateOf,0) iAlternateOf from mMRP_BOMBody BomBody
                                    join vmCore_Product on BomBody.iProductId = vmCore_Product.iMasterId  And vmCore_Product.iTreeId = 0
                                    where BomBody.iVariantId={0}", iVariantId);
                cmd = db.GetSqlStringCommand(SQl);
                dr = db.ExecuteReader(cmd);
                while (dr.Read())
                {
                    BomProduct oBomProduct = new BomProduct();
                    oBomProduct.iProductId = Convert.ToInt32(dr["iProductId"]);
                    oBomProduct.sProductName = Convert.ToString(dr["szName"]);
                    // bInput is read as an integer, so a bit column becomes 1 for input lines and
                    // 0 for output lines.
                    oBomProduct.iInput = Convert.ToInt32(dr["bInput"]);
                    oBomProduct.bMainProduct = Convert.ToBoolean(dr["bMainOutPut"]);
                    // A scrap type of 1 adds dScrapPerc as an absolute amount, and any other type
                    // adds it as a percentage: with qty 10 and scrap 5, type 1 gives 15 and type 0
                    // gives 10 + 10*5/100 = 10.5.
                    oBomProduct.dQuantity = Convert.ToInt32(dr["iScrapType"]) == 1 ? Convert.ToDecimal(Convert.ToDecimal(dr["dQty"]) + Convert.ToDecimal(dr["dScrapPerc"])) : Convert.ToDecimal(Convert.ToDecimal(dr["dQty"]) + Convert.ToDecimal(dr["dQty"]) * Convert.ToDecimal(dr["dScrapPerc"]) / 100);

                    // For type 1 the trail quantity is qty plus dTrailScrapPerc (10 + 5 = 15);
                    // otherwise it is only the percentage share, 10*5/100 = 0.5, with nothing
                    // added to qty.
                    oBomProduct.dTrailQuantity = Convert.ToInt32(dr["iScrapType"]) == 1 ? Convert.ToDecimal(Convert.ToDecimal(dr["dQty"]) + Convert.ToDecimal(dr["dTrailScrapPerc"])) : Convert.ToDecimal(dr["dQty"]) * Convert.ToDecimal(dr["dTrailScrapPerc"]) / 100;

                    oBomProduct.iAlternateOf = Convert.ToInt32(dr["iAlternateOf"]);

                    lstBomProduct.Add(oBomProduct);
                }

                // The reader is closed before the count queries run on the same Database.
                if (!dr.IsClosed) dr.Close();
                if (lstBomProduct.Count > 0)
                {
                    // The routing-output check runs only when some line is flagged as the main
                    // output, and the first such line's product id is used.
                    if ((from p in lstBomProduct where p.bMainProduct select p.iProductId).Count() > 0)
                    {
                        int iMainOutPut = Convert.ToInt32(
                            (from p in lstBomProduct where p.bMainProduct select p.iProductId).First());
                        // Counts routing outputs of node type 0 for that product whose routing
                        // header is marked as the default.
                        SQl = string.Format(@"Select count(*) iCount From mMRP_RoutingOutput 
                                              Inner Join mMRP_RoutingNodes On mMRP_RoutingOutput.iBodyId =mMRP_RoutingNodes.iBodyId
                                              Inner Join mMRP_RoutingHeader On mMRP_RoutingNodes.iHeaderId	= mMRP_RoutingHeader.iRoutingId
                                              where iProductId = {0} And iType = 0 And bSetAsDefault=1", iMainOutPut);
                        cmd = db.GetSqlStringCommand(SQl);
                        // A count above zero becomes true; the flag is stored only on
                        // lstBomProduct[0], so callers must read it from the first element.
                        lstBomProduct[0].bRoutingWithMainOutputAlreadyExists = Convert.ToBoolean(db.ExecuteScalar(cmd));
                    }
                    // mMRP_RoutingHeader.iBomId is compared with the variant id here, which
                    // matches the join RH.iBomId = VH.iVariantId in GetRoutingLanding.
                    SQl = string.Format(@"select count(*) icount from mMRP_RoutingHeader where iBomId = {0} and bSetAsDefault = 1", iVariantId);
                    cmd = db.GetSqlStringCommand(SQl);
                    lstBomProduct[0].bBomAlreadyUsedInRouting = Convert.ToBoolean(db.ExecuteScalar(cmd));
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
            }
            // Because the catch block is empty, a failure partway through returns whatever lines
            // were read before the error.
            return lstBomProduct.ToArray();
        }

        /// <summary>
        /// Returns one page of routing list rows; on input iTotalRecords is the page size, and on
        /// output it is overwritten with the total count.
        /// </summary>
        public List<RoutingLanding> GetRoutingLanding(int PageId, ref int iTotalRecords, ref string strErrorMsg, int iCompanyId)
        {
            List<RoutingLanding> lstRouting = new List<RoutingLanding>();
            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            IDataReader dr = null;
            DbCommand cmd = null;
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                string strQuery = string.Empty;
                // The rows are numbered newest routing first, and a page holds sequences
                // PageId*size+1 through PageId*size+size: PageId 2 with size 10 returns rows 21 to
                // 30, so PageId counts from 0.
                strQuery = string.Format(
                    @"with temp as(select ROW_NUMBER() over(order by   RH.iRoutingId desc)sequence,  RH.iRoutingId,RH.sCode sRoutingCode,RH.sDesc,RH.bSetAsDefault,RH.iValidFrom,RH.iValidTo,VH.iBomId,VH.iVariantId,
                                         BH.sCode  sBOMName ,BH.sCode sBOMCode, vh.sName sVarientName,RH.iVersion,
                                        --case when VH.bdefault=0 then BH.sCode else vh.sName end BOMName ,
										Product.sName sProductName,Product.sCode sProductCode,ISNULL( RoutingCount.iCount,0) iroutingcount
										from mMRP_RoutingHeader RH
                                        inner join mMRP_BomVariantHeader VH on RH.iBomId=vh.iVariantId  
                                        inner join mMRP_BomHeader BH on BH.iBomId=VH.iBomId
										inner join mMRP_BOMBody BB  on BB.iVariantId=VH.iVariantId
                                        left join (select count( iRoutingId) iCount,iRoutingId from tMrp_ProdOrder{0} where ISNULL( iRoutingId,0)>0 group by iRoutingId ) RoutingCount 
										on RH.iRoutingId=RoutingCount.iRoutingId 
										inner join mCore_Product Product on Product.iMasterId=BB.iProductId and bInput=0 and bMainOutput=1 where RH.bBOMProcess<>1 and RH.iBomId>0 )
                                        select  * from temp  where sequence>({1}*{2})and sequence<=(({1})*{2}+{2}) select count(*) iCount from  mMRP_RoutingHeader  ",
                    FConvert.GetSuffix(iCompanyId), PageId, iTotalRecords);
                cmd = db.GetSqlStringCommand(strQuery);

                cmd.CommandType = CommandType.Text;

                dr = db.ExecuteReader(cmd);
                while (dr.Read())
                {
                    RoutingLanding oRouting = new RoutingLanding();
                    oRouting.iRoutingId = Convert.ToInt32(dr["iRoutingId"]);
                    oRouting.sRoutingCode = Convert.ToString(dr["sRoutingCode"]);
                    oRouting.sDesc = Convert.ToString(dr["sDesc"]);
                    oRouting.bSetAsDefault = Convert.ToBoolean(dr["bSetAsDefault"]);
                    oRouting.iBomId = Convert.ToInt32(dr["iBomId"]);
                    oRouting.iVersion = Convert.ToInt32(dr["iVersion"]);
                    oRouting.iValidFrom = Convert.ToInt32(dr["iValidFrom"]);
                    oRouting.iValidTo = Convert.ToInt32(dr["iValidTo"]);
                    oRouting.sBomName = Convert.ToString(dr["sBOMName"]);
                    oRouting.sBOMCode = Convert.ToString(dr["sBOMName"]);
                    oRouting.svariantName = Convert.ToString(dr["sVarientName"]);

                    oRouting.sProductName = Convert.ToString(dr["sProductName"]);
                    oRouting.sProductCode = Convert.ToString(dr["sProductCode"]);

                    oRouting.iVariantId = Convert.ToInt32(dr["iVariantId"]);
                    oRouting.iRoutingCount = Convert.ToInt32(dr["iroutingcount"]);
                    lstRouting.Add(oRouting);
                }
                // The batch returns two result sets: the page rows first, then the single count
                // row.
                if (dr.NextResult())
                {
                    while (dr.Read())
                    {
                        // The count is stored only when the page has rows, so for an empty page
                        // iTotalRecords keeps the page size that was passed in.
                        if (lstRouting.Count > 0)
                        {
                            lstRouting[0].iTotalRecords = Convert.ToInt32(dr["iCount"]);
                            iTotalRecords = Convert.ToInt32(dr["iCount"]);
                        }
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                WriteLog(ex);
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
            }
            return lstRouting;
        }

        /// <summary>
        /// Returns how many production orders of the company refer to the routing; 0 means the
        /// routing is unused, and -1 means the query failed.
        /// </summary>
        public int CheckRoutingUsedOrNot(int iRoutingId, int iCompanyId)
        {
            DbCommand cmd1 = null;
            Microsoft.Practices.EnterpriseLibrary.Data.Database db1 = null;
            DbConnection oDbConnection1 = null;
            DbTransaction oDbTransaction = null;
            db1 = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            using (oDbConnection1 = db1.CreateConnection())
            {
                try
                {
                    oDbConnection1.Open();
                    string SQL = "";
                    oDbTransaction = oDbConnection1.BeginTransaction(IsolationLevel.ReadUncommitted);
                    int iCount = 0;
                    // The production order table name is formed by adding the company suffix as
                    // {1}, while {0} holds the routing id.
                    SQL = string.Format(@"select count( iRoutingId) iCount from tMrp_ProdOrder{1} where iRoutingId = {0}",
                        iRoutingId, FConvert.GetSuffix(iCompanyId));
                    cmd1 = db1.GetSqlStringCommand(SQL);
                    // A CommandTimeout of 0 means ADO.NET waits for the query without a time
                    // limit.
                    cmd1.CommandTimeout = 0;
                    iCount = Convert.ToInt32(db1.ExecuteScalar(cmd1));

                    return iCount;
                }
                catch (Exception ex)
                {
                    oDbTransaction.Rollback();
                    WriteLog(ex);
                    // -1 stays apart from any real count, so callers can tell a failure from the
                    // routing being unused.
                    return -1;
                }
            }

        }

        /// <summary>
        /// Deletes a routing and all of its child rows within one transaction, first passing the
        /// default flag to another routing of the same BOM when needed; it returns false after a
        /// rollback if anything throws.
        /// </summary>
        public bool DeleteRouting(int iRoutingId, int iCompanyId)
        {
            DbCommand cmd = null;
            Microsoft.Practices.EnterpriseLibrary.Data.Database db = null;
            DbConnection oDbConnection = null;
            DbTransaction oDbTransaction = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);


            using (oDbConnection = db.CreateConnection())
            {
                try
                {
                    oDbConnection.Open();
                    string SQL = "";
                    oDbTransaction = oDbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    int iCount = 0;

                    // The count includes the routing being deleted, so a value above 1 means at
                    // least one other routing shares its BOM.
                    SQL = string.Format(
                        @"select Count(*) from mMRP_RoutingHeader where iBomId = (select iBomId from mMRP_RoutingHeader where iRoutingId = {0})",
                        iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    iCount = Convert.ToInt32(db.ExecuteScalar(cmd));


                    SQL = string.Format(@"select sCode from mMRP_RoutingHeader  where iRoutingId = {0}",
                       iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    string strRoutingCode = Convert.ToString(db.ExecuteScalar(cmd));
                    //if iCount greter than 1 then set as default routing is removed from BOM
                    if (iCount > 1)
                    {
                        // The hand-over applies only when the routing being deleted is the
                        // default; otherwise the other routings keep their flags.
                        bool bDefaultRouting = false;
                        //need to set another routing as default.
                        SQL = string.Format(
                            @"select bSetAsDefault from mMRP_RoutingHeader where iRoutingId = {0}",
                            iRoutingId);
                        cmd = db.GetSqlStringCommand(SQL);
                        cmd.CommandTimeout = 0;
                        bDefaultRouting = Convert.ToBoolean(db.ExecuteScalar(cmd));
                        if (bDefaultRouting)
                        {
                            // The routing with the highest id among the others becomes the
                            // default: deleting default routing 7 with siblings 5 and 9 marks 9.
                            SQL = string.Format(
                                @"update mMRP_RoutingHeader set bSetAsDefault = 1 where iRoutingId = (select max(iRoutingId) from mMRP_RoutingHeader where iBomId = (select iBomId from mMRP_RoutingHeader where iRoutingId = {0}) and iRoutingId != {0})",
                                iRoutingId);
                            cmd = db.GetSqlStringCommand(SQL);
                            cmd.CommandTimeout = 0;
                            db.ExecuteNonQuery(cmd, oDbTransaction);
                        }

                    }
                    // Child tables are deleted before mMRP_RoutingNodes because their subqueries
                    // find rows through the nodes' iBodyId; removing the nodes first would leave
                    // those rows unmatched.
                    SQL = string.Format(@"delete mMRP_RoutingPRT where iBodyId in( select iBodyId from mMRP_RoutingHeader where iRoutingId = {0})", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);

                    SQL = string.Format(@"delete mMRP_RoutingBOMProduct where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId = {0})", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);


                    SQL = string.Format(@"delete mMRP_RoutingOutput where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId = {0})", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);

                    SQL = string.Format(@"delete mMRP_RoutingQC where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId = {0})", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);

                    SQL = string.Format(@"delete mMRP_RoutingNodesDetails where iBodyId in( select iBodyId from mMRP_RoutingNodes where iHeaderId = {0})", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);

                    // Nodes and paths go only after every table keyed through the nodes has been
                    // cleared.
                    SQL = string.Format(@"delete mMRP_RoutingNodes where iHeaderId = {0}", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);

                    SQL = string.Format(@"delete mMRP_RoutingPath where iHeaderId = {0}", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);

                    // The header is deleted last because every earlier statement locates its rows
                    // through this routing id or its nodes.
                    SQL = string.Format(@"delete mMRP_RoutingHeader where iRoutingId = {0}", iRoutingId);
                    cmd = db.GetSqlStringCommand(SQL);
                    cmd.CommandTimeout = 0;
                    db.ExecuteNonQuery(cmd, oDbTransaction);

                    // The default hand-over and all deletes become permanent only at this point.
                    oDbTransaction.Commit();


                    return true;
                }
                catch (Exception ex)
                {
                    // The rollback undoes the default hand-over and any deletes already run in the
                    // transaction.
                    oDbTransaction.Rollback();
                    WriteLog(ex);
                    return false;
                }
                finally
                {
                    oDbConnection.Close();
                    if (oDbConnection.State != ConnectionState.Closed)
                        oDbConnection.Close();
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
                }
            }
        }
      /// <summary>
      /// Returns work centres with their seven standard default values; it returns an empty array
      /// when nothing matches and null when the query fails.
      /// </summary>
      public GroupWorkCenter[] GetGroupWorkCenterData(int iGroupWorkCenterId, int iCompanyId, bool bGroup = true)
        {


            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            DbCommand cmd = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                // To Get Default Values of GroupWorkCenter
                string SQL = "";
                List<GroupWorkCenter> lstGroupWorkCenter = new List<GroupWorkCenter>();

                string strLike = string.Empty;

                // With bGroup set, the filter selects the children of the given group through
                // iParentId; otherwise it selects the single work centre whose master id is given.
                if (bGroup)
                {
                    strLike = "iParentId =" + Convert.ToString(iGroupWorkCenterId);
                }
                else
                {
                    // To Get Data Like Search For Editing
                    strLike = "mMrp_WorkCenterTreeDetails.iMasterId =" + Convert.ToString(iGroupWorkCenterId);
                }


                // Only tree 0 is searched and only work centres with iStatus below 5 are returned.
                SQL = string.Format(@"select mMrp_WorkCenter.iMasterId iWorkCenterId,sName , sStandardvalue1sta,sStandardvalue2stb,sStandardvalue3stc,sStandardvalue4std,sStandardvalue5ste,sStandardvalue6stf,sStandardValue7stg,bInspectionRequired,
                                        staDefaultValue,stbDefaultValue,stcDefaultValue,stdDefaultValue,steDefaultValue,stfDefaultValue,stgDefaultValue
                                        --,sCode ,iLevel ,iSequence , bOutsource bOutsourced,iVendor ,iCategory ,bGroup ,iIssueingWarehouse ,  
                                        -- iReceivingWarehouse ,fCapacity ,fTemperature , iFixedAsset ,iSupplyarea ,iParentId ,iLocationId,iEditingLocation,iCreatedDate,iModifiedDate,bEditedFrom,iSyncReceivedDate,iStatus,iLocation iLocation  
                                        from mMrp_WorkCenter   
                                        inner join muMrp_WorkCenter on mMrp_WorkCenter.iMasterId=muMrp_WorkCenter.iMasterId  
                                        inner join mMrp_WorkCenterTreeDetails on  mMrp_WorkCenterTreeDetails.iMasterId=muMrp_WorkCenter.iMasterId  
                                        left join muMrp_WorkCenter_RoutingValues on muMrp_WorkCenter_RoutingValues.iMasterId= mMrp_WorkCenter.iMasterId
                                        Where {0}
                                        and mMrp_WorkCenterTreeDetails.iTreeId=0 And iStatus < 5", strLike);

                cmd = db.GetSqlStringCommand(SQL);
                cmd.CommandTimeout = 0;
                IDataReader dataReader = db.ExecuteReader(cmd);
                while (dataReader.Read())
                {
                    GroupWorkCenter oGroupWorkCenter = new GroupWorkCenter();
                    oGroupWorkCenter.iWorkCenterId = Convert.ToInt32(dataReader["iWorkCenterId"]);
                    oGroupWorkCenter.sWorkCenter = Convert.ToString(dataReader["sName"]);
                    // The default values come from a left join, so a work centre with no
                    // RoutingValues row yields DBNull, which is read as 0.
                    oGroupWorkCenter.dStdDefVal0 = ParameterizedSql.ToDec(dataReader["staDefaultValue"]);
                    oGroupWorkCenter.dStdDefVal1 = ParameterizedSql.ToDec(dataReader["stbDefaultValue"]);
                    oGroupWorkCenter.dStdDefVal2 = ParameterizedSql.ToDec(dataReader["stcDefaultValue"]);
                    oGroupWorkCenter.dStdDefVal3 = ParameterizedSql.ToDec(dataReader["stdDefaultValue"]);
                    oGroupWorkCenter.dStdDefVal4 = ParameterizedSql.ToDec(dataReader["steDefaultValue"]);
                    oGroupWorkCenter.dStdDefVal5 = ParameterizedSql.ToDec(dataReader["stfDefaultValue"]);
                    oGroupWorkCenter.dStdDefVal6 = ParameterizedSql.ToDec(dataReader["stgDefaultValue"]);
                    lstGroupWorkCenter.Add(oGroupWorkCenter);
                }
                dataReader.Close();
                return lstGroupWorkCenter.ToArray();

            }
            catch (Exception ex)
            {
                // Callers need to handle null here as a failure, since no rows yields an empty
                // array.
                return null;
            }
        }
      /// <summary>
      /// Chooses a routing for a BOM variant and quantity: first one whose lot-size range contains
      /// the quantity, otherwise any routing of that variant, and 0 when there is none or the query
      /// fails.
      /// </summary>
      public int GetRoutingBasedOnSize(int iVarientId, double dQuantity, int iCompanyId)
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            DbCommand cmd = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                // With ranges 1–100 on routing 4 and 101–500 on routing 6, a quantity of 250
                // returns 6, while 1000 falls through to the second SELECT, whose TOP 1 has no
                // ORDER BY, so which routing of the variant it picks is left to the server.
                string SQL = string.Format(@"declare @iRoutingId int =0
                                    Select top 1 @iRoutingId = iRoutingId from mMRP_RoutingHeader where iBomId = {0} and {1} >= fFromLotSize and {2} <= fToLotSize
                                    if @iRoutingId = 0
                                    Select top 1 @iRoutingId = iRoutingId from mMRP_RoutingHeader where iBomId = {3} --And bSetAsDefault = 1
                                    select @iRoutingId ", iVarientId, dQuantity, dQuantity, iVarientId);
                cmd = db.GetSqlStringCommand(SQL);
                int iRoutingId = Convert.ToInt32(db.ExecuteScalar(cmd));
                return iRoutingId;
            }
            catch (Exception ex)
            {
                // 0 is returned both on failure and when no routing exists, so callers cannot tell
                // the two cases apart.
                return 0;
            }
        }    
      #region GetBOMProcess


        /// <summary>
        /// Counts the routing headers attached to the variant of a production order; 0 means none,
        /// and -1 means the query failed.
        /// </summary>
        public int CheckBOMProcessExists(long iProductionOrderId, int iCompanyId)
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            try
            {

                int iCount = 0;
                // The subquery reads the variant id from the company-suffixed production order
                // table, and the comparison matches nothing if the order does not exist.
                string SQL = string.Format(@" select count( *) iCount from mMRP_RoutingHeader where iBomId=(select iVaraintId from tMrp_ProdOrder{0} where iProdOrderId={1} )",
                  FConvert.GetSuffix(iCompanyId), iProductionOrderId);

                iCount = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, SQL));

                if (iCount > 0)
                    return iCount;
                return iCount;


            }
            catch (Exception ex)
            {
                return -1;
            }

        }
        #endregion




      #region Update Routing As Default

        /// <summary>
        /// Marks one routing as the default for its BOM after clearing the flag on every routing of
        /// that BOM; it returns true when the batch reports affected rows.
        /// </summary>
        public bool UpdateRoutingAsDefault(int iRoutingId, int iCompanyId)
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            try
            {
                int iCount = 0;
                // The clear runs before the set, because reversing them would also clear the
                // routing just marked; when the id matches no header, @iBOMId stays 0, so the
                // first update affects only headers whose iBomId is 0.
                string SQL = string.Format(@"declare @iBOMId int=0
                            select @iBOMId=iBOMId from mMRP_RoutingHeader where iRoutingId={0}
                            update mMRP_RoutingHeader set bSetAsDefault= 0 where iBomId=@iBOMId
                            update mMRP_RoutingHeader set bSetAsDefault= 1 where iRoutingId={1}", iRoutingId, iRoutingId);

                // ExecuteNonQuery returns the rows affected by the batch, and any positive value
                // is treated as success.
                iCount = Convert.ToInt32(db.ExecuteNonQuery(CommandType.Text, SQL));

                if (iCount > 0)
                    return true;
                return false;


            }
            catch (Exception ex)
            {
                return false;
            }

        }
        #endregion
    }
}
