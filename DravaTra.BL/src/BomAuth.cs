/*
 * Reads and changes the authorization state of bill-of-materials variants in one company's
 * database, which each call gets from DatabaseWrapper.GetDatabase with the company id.
 * GetBomAuthorization and GetBOMDetails select variants by authorization status. They join the
 * variant header, its BOM header, the main-output body row and the product view, and map each row
 * to a BomAuthorization; GetBOMDetails adds paging, single-record Previous/Next navigation and
 * audit columns. UpdateAllBomAuthorize takes a list of such items, updates them all inside one
 * transaction, and commits only when some statement reported changed rows. CheckIsBomUsed and
 * loadBomDetails answer questions about one BOM, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Focus.Common;
using Focus.DatabaseFactory;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.RD.DataStructs;
using Focus.QC.DataStructs;
using DravaTra.BL;
using System.Globalization;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;


namespace DravaTra.BL
{
    /// <summary>
    /// Holds no fields; every method works only from its arguments and the database it obtains from
    /// the company id passed to it.
    /// </summary>
    public class BomAuth
    {

        #region BomAuthorization

        /// <summary>
        /// This method  is used to get all the BOM against for Authorization
        /// </summary>
        /// <param name="iAuthStatus"></param>
        /// <returns></returns>
        public List<BomAuthorization> GetBomAuthorization(int iAuthStatus, int iCompanyID)
        {
            Database dbMRPWrapper;
            IDataReader dr = null;
            DbCommand cmd = null;
            String strQuery = string.Empty;

            // The list starts empty, so no matching rows give an empty list, while any exception
            // gives null instead.
            List<BomAuthorization> lstBomAuthorization = new List<BomAuthorization>();

            try
            {

                dbMRPWrapper = DatabaseWrapper.GetDatabase(iCompanyID);

                string strWhere = string.Empty;
                // A NULL status is read as 0, so asking for status 0 also returns variants that
                // never had a status written.
                strWhere = "and isnull(BVH.iAuthStatus, 0) =" + iAuthStatus.ToString();

                // Only body rows with bInput = 0 and bMainOutPut = 1 are joined, and variant and
                // header status must be below 5. The product must have iTreeId 0. The name comes
                // from the BOM header when bDefault is 0 and from the variant otherwise. iType 0
                // to 5 becomes a text label, and any other value becomes an empty string.
                strQuery = string.Format(@"Select BVH.iVariantId,Case When BVH.bDefault = 0 then BH.sName Else BVH.sName End sBOMName,BH.sCode sBomCode,iProductId,PR.sName ProductName,PR.sCode ProductCode,
                iUnit,isnull(BVH.iAuthStatus,0) iAuthStatus,case when  BH.iType=0 then 'Production' 
			    when  BH.iType=1 then 'Assembly'  when  BH.iType=2 then 'Engineering' 
			    when  BH.iType=3 then 'Univarsal' when BH.iType=4 then 'Plant Maintance' 
			    when BH.iType=5 then 'Sales Destribution' else '' end as sType From mMRP_BomVariantHeader BVH  
                Inner Join mMRP_BomHeader BH On BH.iBomId = BVH.iBomId  
                Inner Join mMRP_BOMBody BB On BB.iVariantId = BVH.iVariantId And BB.bInput = 0 And bMainOutPut = 1 and BVH.iStatus<5 and BH.iStatus<5 
                inner join vMCore_Product PR on BB.iProductId=PR.iMasterId And PR.iTreeId = 0
                where 1=1 {0}", strWhere);

                cmd = dbMRPWrapper.GetSqlStringCommand(strQuery);
                cmd.CommandType = CommandType.Text;
                dr = dbMRPWrapper.ExecuteReader(cmd);

                while (dr.Read())
                {

                    // One item per row; iBomId is neither selected nor set by this query.
                    BomAuthorization objBomvo = new BomAuthorization();
                    objBomvo.sBomName = dr["sBOMName"].ToString();
                    objBomvo.sProductCode = dr["ProductCode"].ToString();
                    objBomvo.sProductName = dr["ProductName"].ToString();
                    objBomvo.sBomCode = dr["sBomCode"].ToString();
                    objBomvo.iUnit = Convert.ToInt32(dr["iUnit"]);
                    objBomvo.iAuthStatus = Convert.ToInt32(dr["iAuthStatus"]);
                    objBomvo.ivariantId = Convert.ToInt32(dr["iVariantId"]);
                    objBomvo.sType = dr["sType"].ToString();
                    objBomvo.iProductId = Convert.ToInt32(dr["iProductId"]);
                    lstBomAuthorization.Add(objBomvo);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                // Closes the reader only if it was opened before the failure, so a failure in
                // GetDatabase or the command setup still reaches the null return.
                if (dr != null && !dr.IsClosed)
                    dr.Close();
                return null;
            }
            return lstBomAuthorization;
        }

        /// <summary>
        /// This method is used to update the boms for authorization
        /// </summary>
        /// <param name="lstBomAuthorize"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public string UpdateAllBomAuthorize(List<BomAuthorization> lstBomAuthorize, int status, int iCompanyID)
        {
            DbTransaction tran = null;
            DbConnection con = null;
            Database dbMRPWrapper;
            int iRecordsUpdated = 0;
            int iTotalUpdated = 0;
            DbCommand cmd = null;
            string sqlCmd = string.Empty;
            string results = "";
            dbMRPWrapper = DatabaseWrapper.GetDatabase(iCompanyID);
            // One connection and one transaction serve the whole list, so the changes for every
            // item commit or roll back together.
            using (con = dbMRPWrapper.CreateConnection())
            {
                try
                {
                    con.Open();
                    // ReadUncommitted lets the product lookups below also see rows that other
                    // transactions have not committed yet.
                    tran = con.BeginTransaction(IsolationLevel.ReadUncommitted);


                    // status picks one of three branches. Update approves each variant and links
                    // it as its product's replenishment BOM. RejectUpdate only relinks variants
                    // whose stored status is already 1. Any other value is written into
                    // iAuthStatus as given.
                    if (status == (int)BomAuthorizeStatus.Update)
                    {
                        // Items are processed in list order, all on the same transaction tran.
                        for (int iCounter = 0; iCounter < lstBomAuthorize.Count(); iCounter++)
                        {
                            // When an item carries product id 0, the id is read from the variant's
                            // main-output body row and stored back on the caller's item, so this
                            // call changes the list passed in; no matching row converts to 0.
                            if (lstBomAuthorize[iCounter].iProductId == 0)
                            {
                                sqlCmd = string.Format(string.Format(@"select iProductId from mMRP_BOMBody where bMainOutPut=1 and iVariantId={0}", lstBomAuthorize[iCounter].ivariantId));
                                cmd = dbMRPWrapper.GetSqlStringCommand(sqlCmd);
                                cmd.CommandType = CommandType.Text;
                                lstBomAuthorize[iCounter].iProductId = Convert.ToInt32(dbMRPWrapper.ExecuteScalar(cmd, tran));
                            }
                            // The variant's status is set to BOMProposeStatus.Approved, not to the
                            // value of status. The product's replenishment row gets the variant
                            // id, not the BOM id, in iBOM.
                            sqlCmd = string.Format(@"UPDATE mMRP_BomVariantHeader SET iAuthStatus={3}
                            WHERE iVariantId={0};
                            Update muCore_Product_Replenishment set iBOM={0} where iMasterId={2}", lstBomAuthorize[iCounter].ivariantId, lstBomAuthorize[iCounter].iBomId, lstBomAuthorize[iCounter].iProductId, (int)BOMProposeStatus.Approved);

                            cmd = dbMRPWrapper.GetSqlStringCommand(sqlCmd);
                            cmd.CommandType = CommandType.Text;
                            iRecordsUpdated = dbMRPWrapper.ExecuteNonQuery(cmd, tran);
                            iTotalUpdated += iRecordsUpdated;
                            // Only items whose batch reported changed rows raise the alert, with
                            // code 1011 and the item's iBomId. The alert is raised before the
                            // commit or rollback decision below.
                            if (iRecordsUpdated > 0)
                            {
                                ResourceAlerts objResourceAlerts = new ResourceAlerts();
                                objResourceAlerts.SaveBOMAlert(lstBomAuthorize[iCounter].iBomId, iCompanyID, 1011);                               
                            }
                        }
                       

                    }
                    else if (status == (int)BomAuthorizeStatus.RejectUpdate)
                    {
                        // The same product lookup runs first, so the conditional relink below has
                        // a product id to target.
                        for (int iCounter = 0; iCounter < lstBomAuthorize.Count(); iCounter++)
                        {
                            if (lstBomAuthorize[iCounter].iProductId == 0)
                            {
                                sqlCmd = string.Format(string.Format(@"select iProductId from mMRP_BOMBody where bMainOutPut=1 and iVariantId={0}", lstBomAuthorize[iCounter].ivariantId));
                                cmd = dbMRPWrapper.GetSqlStringCommand(sqlCmd);
                                cmd.CommandType = CommandType.Text;
                                lstBomAuthorize[iCounter].iProductId = Convert.ToInt32(dbMRPWrapper.ExecuteScalar(cmd, tran));
                            }
                            // Reads the variant's stored status inside the batch and relinks the
                            // product only when it equals 1. The variant's own status is left
                            // unchanged, and this branch raises no alert.
                            sqlCmd = string.Format(@"declare @iAuthStatus int
                            select @iAuthStatus=iAuthStatus from mMRP_BomVariantHeader  WHERE iVariantId={0}
                            if(@iAuthStatus=1)
                            begin
                            Update muCore_Product_Replenishment set iBOM={0} where iMasterId={1}
                            end
                            ", lstBomAuthorize[iCounter].ivariantId, lstBomAuthorize[iCounter].iProductId);

                            cmd = dbMRPWrapper.GetSqlStringCommand(sqlCmd);
                            cmd.CommandType = CommandType.Text;
                            // iRecordsUpdated is overwritten on every pass; the running total
                            // decides commit or rollback further down.
                            iRecordsUpdated = dbMRPWrapper.ExecuteNonQuery(cmd, tran);
                            iTotalUpdated += iRecordsUpdated;
                        }
                    }
                    else
                    {
                        // Every remaining status value, including Reject, is stored in iAuthStatus
                        // exactly as passed.
                        for (int iCounter = 0; iCounter < lstBomAuthorize.Count(); iCounter++)
                        {
                            if (lstBomAuthorize[iCounter].iProductId == 0)
                            {
                                sqlCmd = string.Format(string.Format(@"select iProductId from mMRP_BOMBody where bMainOutPut=1 and iVariantId={0}", lstBomAuthorize[iCounter].ivariantId));
                                cmd = dbMRPWrapper.GetSqlStringCommand(sqlCmd);
                                cmd.CommandType = CommandType.Text;
                                lstBomAuthorize[iCounter].iProductId = Convert.ToInt32(dbMRPWrapper.ExecuteScalar(cmd, tran));
                            }
                            // Reject also clears the product's replenishment link by setting iBOM
                            // to 0; any other value changes only the variant header.
                            if (status == (int)BomAuthorizeStatus.Reject)
                                sqlCmd = string.Format(@"UPDATE mMRP_BomVariantHeader SET iAuthStatus={1}
                            WHERE iVariantId={0};
                            Update muCore_Product_Replenishment set iBOM=0 where iMasterId={2}", lstBomAuthorize[iCounter].ivariantId, status, lstBomAuthorize[iCounter].iProductId);
                            else
                                sqlCmd = string.Format(@"UPDATE mMRP_BomVariantHeader SET iAuthStatus={1}
                            WHERE iVariantId={0};", lstBomAuthorize[iCounter].ivariantId, status);

                            cmd = dbMRPWrapper.GetSqlStringCommand(sqlCmd);
                            cmd.CommandType = CommandType.Text;
                            iRecordsUpdated = dbMRPWrapper.ExecuteNonQuery(cmd, tran);
                            iTotalUpdated += iRecordsUpdated;

                            // The alert code depends on status matching
                            // AlertType.AlertTypes.Propose (code 1009) or Reject (code 1010). Any
                            // other status raises no alert even when rows changed.
                            if (iRecordsUpdated > 0)
                            {
                                ResourceAlerts objResourceAlerts = new ResourceAlerts();
                                if (status == (int)AlertType.AlertTypes.Propose)
                                {
                                    objResourceAlerts.SaveBOMAlert(lstBomAuthorize[iCounter].iBomId, iCompanyID, 1009);
                                }
                                else if (status == (int)AlertType.AlertTypes.Reject)
                                {
                                    objResourceAlerts.SaveBOMAlert(lstBomAuthorize[iCounter].iBomId, iCompanyID, 1010);
                                }
                            }
                        }
                    }
                    // The decision rests on the rows touched across all items, and an
                    // empty list always gives "Not Updated".
                    if (iTotalUpdated > 0)
                    {
                        // Example: with two items, where the first batch reports 2 rows and the
                        // second 0, iTotalUpdated is 2 and the changes for both items commit
                        // together.
                        tran.Commit();
                        results = "Updated Successfully";
                    }
                    else
                    {
                        tran.Rollback();
                        results = "Not Updated";
                    }
                }
                catch (Exception ex)
                {
                    // Any exception rolls back the changes for every item and leaves results at
                    // its initial value, so neither status message is returned.
                    tran.Rollback();
                }
                finally
                {
                    // Closes the connection before the using block disposes it. The check after it
                    // closes the last command's connection only if that connection is still open.
                    con.Close();
                    if (cmd != null && cmd.Connection != null && cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
                }

            }
            return results;
        }

        /// <summary>
        /// Function Name : GetBOMDetails
        /// This Function is used to get the BOM. 
        /// </summary>
        /// <param name="iBOMID">Integer. To Hold the BOM Id. New Mode Pass as 0.Edit/View Mode Pass its BOMID</param>
        /// <param name="strErrorMsg">String. To Hold the Error Message</param>
        /// <returns></returns>
        public List<BomAuthorization> GetBOMDetails(int iBOMID, int iAuthStatus, ref string strErrorMsg,
            RecordOrderBom eOrder, int PageId, ref int iTotalRecords, int iCompanyId, bool bFromBOMProcess = false)
        {
            Database dbMRPWrapper;
            IDataReader dr = null;
            dbMRPWrapper = DatabaseWrapper.GetDatabase(iCompanyId);

            List<BomAuthorization> lstBomAuthorization = new List<BomAuthorization>();
            String strQuery = String.Empty;
            string strWhere = string.Empty;
            strWhere = "  and isnull(BVH.iAuthStatus, 0) =" + iAuthStatus.ToString();
            using (DbConnection con = dbMRPWrapper.CreateConnection())
            {
                try
                {

                    #region SQL Command to Get the BOM Data
                    StringBuilder sb = new StringBuilder();
                    // Previous and Next fetch a single neighbouring row with a constant sequence
                    // of 0. Every other order wraps the query in a CTE that numbers rows by
                    // descending iVariantId, so a page can be cut from it.
                    if (eOrder == RecordOrderBom.Previous || eOrder == RecordOrderBom.Next)
                    {
                        sb.Append("select top 1 0 sequence,");
                    }
                    else
                    {
                        sb.Append(" ;with temp as(select ROW_NUMBER() over(order by  BVH.iVariantId desc)sequence, ");
                    }
                    // bFromBOMProcess changes only where the audit columns come from: the BOM
                    // header's dates and users when false, or the routing header joined on iBomId
                    // = variant id when true.
                    if (!bFromBOMProcess)
                    {
                        // The name falls back to the BOM header's name when the variant is named
                        // 'Default'. The text ends with an open equality whose right side is
                        // appended after this if/else.
                        sb.Append(@"  BH.iBomId, BVH.iVariantId,Case When BVH.sName = 'Default' then BH.sName Else BVH.sName End sBOMName,
                    BH.sCode sBomCode,iProductId,PR.sName ProductName,PR.sCode ProductCode,
                    iUnit, isnull(BVH.iAuthStatus, 0) iAuthStatus,case when  BH.iType = 0 then 'Production'
                    when  BH.iType = 1 then 'Assembly'  when  BH.iType = 2 then 'Engineering'
                    when  BH.iType = 3 then 'Univarsal' when BH.iType = 4 then 'Plant Maintance'
                    when BH.iType = 5 then 'Sales Destribution' else '' end as sType,
                    dbo.fCore_IntToDateTime(BH.iCreatedDate) iCreatedDate,	dbo.fCore_IntToDateTime(bh.iModifiedDate) iModifiedDate,isnull( Created.sLoginName,'') CreatedBy,isnull( Modified.sLoginName,'') ModifiedBy,isnull(BH.iVersion,0) iVersion 
                    
                    From mMRP_BomVariantHeader BVH  
                    inner Join mMRP_BomHeader BH On BH.iBomId = BVH.iBomId  
                    Inner Join mMRP_BOMBody BB On BB.iVariantId = BVH.iVariantId And BB.bInput = 0 And bMainOutPut = 1 and BVH.iStatus<5 and BH.iStatus<5 
                    inner join vmCore_Product PR on BB.iProductId=PR.iMasterId And PR.iTreeId = 0
                    left join mSec_Users Created on Created.iUserId=BH.iCreatedBy
					left join mSec_Users Modified on Modified.iUserId=BH.iModifiedBy
                    where  1=1 and isnull(BVH.iAuthStatus,0)= ");
                    }
                    else
                    {
                        // Dates are rebuilt from the routing header's separate date and time
                        // integers. When iModifiedDate is 0 or NULL, the created date and time
                        // stand in for the modified one. A variant without a routing row gets
                        // dates built from 0 values.
                        sb.Append(@"  BH.iBomId, BVH.iVariantId,Case When BVH.sName = 'Default' then BH.sName Else BVH.sName End sBOMName,
                    BH.sCode sBomCode,iProductId,PR.sName ProductName,PR.sCode ProductCode,
                    iUnit, isnull(BVH.iAuthStatus, 0) iAuthStatus,case when  BH.iType = 0 then 'Production'
                    when  BH.iType = 1 then 'Assembly'  when  BH.iType = 2 then 'Engineering'
                    when  BH.iType = 3 then 'Univarsal' when BH.iType = 4 then 'Plant Maintance'
                    when BH.iType = 5 then 'Sales Destribution' else '' end as sType,
                    dbo.fCore_IntToDateTime(dbo.fCore_DateTimeToInt( dbo.IntToDate(isnull(mMRP_RoutingHeader.iCreatedDate,0))+' '+ dbo.fCore_IntToTime(isnull(mMRP_RoutingHeader.iCreatedTime,0)))) iCreatedDate,
                    case when isnull(mMRP_RoutingHeader.iModifiedDate,0) >0 then
                    dbo.fCore_IntToDateTime(dbo.fCore_DateTimeToInt( dbo.IntToDate(isnull(mMRP_RoutingHeader.iModifiedDate,0))+' '+ dbo.fCore_IntToTime(isnull(mMRP_RoutingHeader.iModifiedTime,0))))
                    else 
                    dbo.fCore_IntToDateTime(dbo.fCore_DateTimeToInt( dbo.IntToDate(isnull(mMRP_RoutingHeader.iCreatedDate,0))+' '+ dbo.fCore_IntToTime(isnull(mMRP_RoutingHeader.iCreatedTime,0)))) end
                    iModifiedDate,
                    
                   -- dbo.IntToDate(isnull(mMRP_RoutingHeader.iCreatedDate,0)) iCreatedDate,	dbo.IntToDate(isnull(mMRP_RoutingHeader.iModifiedDate,0)) iModifiedDate,
                    isnull( Created.sLoginName,'') CreatedBy,isnull( Modified.sLoginName,'') ModifiedBy,isnull(BH.iVersion,0) iVersion
                    From mMRP_BomVariantHeader BVH  
                    inner Join mMRP_BomHeader BH On BH.iBomId = BVH.iBomId  
                    Inner Join mMRP_BOMBody BB On BB.iVariantId = BVH.iVariantId And BB.bInput = 0 And bMainOutPut = 1 and BVH.iStatus<5 and BH.iStatus<5 
                    inner join vmCore_Product PR on BB.iProductId=PR.iMasterId And PR.iTreeId = 0
                    left join mMRP_RoutingHeader on mMRP_RoutingHeader.iBomId=BVH.iVariantId
                    left join mSec_Users Created on Created.iUserId=mMRP_RoutingHeader.iCreatedBy
					left join mSec_Users Modified on Modified.iUserId=mMRP_RoutingHeader.iModifiedBy
                    where  1=1 and isnull(BVH.iAuthStatus,0)= ");
                    }

                    // -1 makes the column equal to itself, which holds for every status, and
                    // limits rows to variants named 'Default'. Any other value matches that exact
                    // status, with NULL read as 0.
                    if (iAuthStatus == -1)
                        sb.Append("isnull(BVH.iAuthStatus,0) and BVH.sName='Default'");
                    else sb.Append(iAuthStatus.ToString());
                    // Closes the CTE and opens the outer WHERE, which the paging or id condition
                    // below completes.
                    if (!(eOrder == RecordOrderBom.Previous || eOrder == RecordOrderBom.Next))
                    {
                        sb.Append(" ) select  * from temp  where ");

                    }

                    // PageId works as a zero-based page number and iTotalRecords as the page size:
                    // PageId 2 with iTotalRecords 10 gives sequence > 20 and <= 2*10+10, so rows
                    // 21 to 30.
                    if (!(eOrder == RecordOrderBom.Previous || eOrder == RecordOrderBom.Next) && iBOMID <= 0)
                    {
                        sb.Append(" sequence>(" + PageId + "*" + iTotalRecords + ") and sequence<=(" + PageId + ")*" + iTotalRecords + "+" + iTotalRecords);
                        // A second statement returns a count over the same joins as a second
                        // result set, read below through NextResult. Its filter is the -1 form
                        // above, and it ignores the page bounds.
                        sb.Append(" order by iVariantId desc;" +
                                                "select Count(BVH.iVariantId) as iCount From mMRP_BomVariantHeader BVH   \r\n" +
                                                "                                                inner Join mMRP_BomHeader BH On BH.iBomId = BVH.iBomId Inner Join mMRP_BOMBody BB On BB.iVariantId = BVH.iVariantId \r\n" +
                                                "                                                And BB.bInput = 0 And bMainOutPut = 1 and BVH.iStatus<5 and BH.iStatus<5  \r\n" +
                                                "                                                inner join vmCore_Product PR on BB.iProductId=PR.iMasterId And PR.iTreeId = 0 \r\n" +
                                                "                                                where  1=1 and isnull(BVH.iAuthStatus,0)= isnull(BVH.iAuthStatus,0) and BVH.sName='Default' ");

                    }
                    else if (eOrder == RecordOrderBom.Next)
                    {
                        sb.Append(System.Environment.NewLine);
                        sb.Append(" and 1=1 ");
                        // With iBOMID 0 no bound is added, so Next returns the row with the
                        // highest iVariantId. Otherwise it returns the highest-variant row whose
                        // BOM id is below iBOMID.
                        if (iBOMID != 0)
                        {
                            // In Next mode the appended text follows a select that already has a
                            // WHERE clause, so the condition is joined to it with AND.
                            sb.Append("and BH.iBomId<" + iBOMID + " ");
                        }
                        sb.Append(" order by iVariantId desc");
                    }
                    else if (eOrder == RecordOrderBom.Previous)
                    {
                        sb.Append(System.Environment.NewLine);
                        sb.Append(" and 1=1 ");
                        // Previous returns the lowest-variant row whose BOM id is above iBOMID;
                        // with iBOMID 0 neither the bound nor an order is added.
                        if (iBOMID != 0)
                        {
                            sb.Append(" and BH.iBomId >'" + iBOMID + "' order by iVariantId asc");
                        }
                    }
                    else if (iBOMID > 0)
                        sb.Append(" iBomId = " + iBOMID);
                    else
                    {
                        sb.Append(" order by iTestDefHeaderId desc");
                    }
                    #endregion
                    String strDateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

                    DbCommand cmd = dbMRPWrapper.GetSqlStringCommand(sb.ToString());
                    // A timeout of 0 lets the command run without any time limit.
                    cmd.CommandTimeout = 0;
                    dr = dbMRPWrapper.ExecuteReader(cmd);

                    // Each row becomes one item. The date columns go through Convert.ToDateTime,
                    // so a NULL date throws and sends the method to the catch below.
                    while (dr.Read())
                    {
                        DravaTra.DataStructs.BomAuthorization objBomvo = new DravaTra.DataStructs.BomAuthorization();
                        // The column "sequence" is numbered only in the CTE form; in Previous/Next
                        // mode it is the constant 0.
                        objBomvo.sequence = Convert.ToInt32(dr["sequence"]);
                        objBomvo.iBomId = Convert.ToInt32(dr["iBomId"]);
                        objBomvo.ivariantId = Convert.ToInt32(dr["iVariantId"]);
                        objBomvo.sBomName = Convert.ToString(dr["sBOMName"]);
                        objBomvo.sProductCode = Convert.ToString(dr["ProductCode"]);
                        objBomvo.sProductName = Convert.ToString(dr["ProductName"]);
                        objBomvo.sBomCode = Convert.ToString(dr["sBomCode"]);
                        objBomvo.iUnit = Convert.ToInt32(dr["iUnit"]);
                        objBomvo.iAuthStatus = Convert.ToInt32(dr["iAuthStatus"]);
                        objBomvo.sType = Convert.ToString(dr["sType"]);
                        objBomvo.iProductId = Convert.ToInt32(dr["iProductId"]);
                        objBomvo.iCreatedDate = Convert.ToDateTime(dr["iCreatedDate"]);
                        objBomvo.iModifiedDate = Convert.ToDateTime(dr["iModifiedDate"]);
                        objBomvo.CreatedBy = Convert.ToString(dr["CreatedBy"]);
                        objBomvo.ModifiedBy = Convert.ToString(dr["ModifiedBy"]);
                        objBomvo.iVersion = Convert.ToInt32(dr["iVersion"]);
                        lstBomAuthorization.Add(objBomvo);
                    }

                    // The total is stored on the first item only, so it is skipped when the
                    // page came back empty.
                    if (dr.NextResult() && lstBomAuthorization.Count > 0)
                    {
                        // A COUNT without grouping yields exactly one row, so this loop sets the
                        // total once.
                        while (dr.Read())
                            lstBomAuthorization[0].iTotalRecord = Convert.ToInt32(dr["iCount"]);
                    }

                    dr.Close();
                    return lstBomAuthorization;

                }
                catch (Exception ex)
                {
                    // A null result means strErrorMsg holds the exception message. On success
                    // strErrorMsg is left as the caller passed it.
                    strErrorMsg = ex.Message;
                    return null;
                }
                finally
                {
                    // This runs after either return and closes the connection if it is open,
                    // before the using block disposes it.
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to check whether BOM Linked with Any iBOM ids
        /// </summary>
        /// <param name="iBomid"></param>
        /// <returns></returns>
        public bool CheckIsBomUsed(int iBomid, int iCompanyID)
        {
            Database dbMRPWrapper;
            DbDataReader dr = null;
            DbCommand cmd = null;
            bool bStatus = false;
            String strQuery = string.Empty;
            try
            {

                dbMRPWrapper = DatabaseWrapper.GetDatabase(iCompanyID);
                // iModulesImplemented is read for the year id that FConvert.GetYearId returns for
                // the company. Each module flag below is tested with a bitwise AND, so any set bit
                // of the flag gives a result above 0.
                int moduleData = Convert.ToInt32(dbMRPWrapper.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyID)));
                bool isRoutingApplied = (moduleData & (int)IntegrationSettingsKey.ResourceProdOrderSchedulingWithoutLevelOverlap) > 0;
                bool isOperationApplied = (moduleData & (int)IntegrationSettingsKey.OperationProdOrderSchedulingWithoutLevelOverlap) > 0;

                // With the operation flag set, a BOM counts as used when any of its variants has a
                // routing header. Otherwise it counts as used when any of its variants has a
                // production order.
                if (isOperationApplied)
                {
                    strQuery = string.Format(@"select COUNT(iroutingid) from mMRP_RoutingHeader where iBomId in(select iVariantId from mMRP_BomVariantHeader where iBomId={0})", iBomid);
                }
                else
                {
                    strQuery = string.Format(@"select COUNT(iProdOrderId)from tMrp_ProdOrder_0 where iVaraintId in(select iVariantId from mMRP_BomVariantHeader where iBomId ={0})", iBomid);
                }

                cmd = dbMRPWrapper.GetSqlStringCommand(strQuery);
                cmd.CommandType = CommandType.Text;
                // The scalar is unboxed directly to int, and any count above 0 reports the BOM as
                // used.
                int iCount = (int)dbMRPWrapper.ExecuteScalar(cmd);
                if (iCount > 0)
                {
                    bStatus = true;
                }
                else
                {
                    bStatus = false;
                }

            }
            catch (Exception ex)
            {
            }
            // Any exception leaves bStatus false, so a failed check returns the same answer as an
            // unused BOM.
            return bStatus;
        }
        #endregion

        public BomDetails loadBomDetails(int iBomid, string strHeaderExtraFields, string strBodyExtraFields, int iLanguageId, int iCompanyID)
        {
            // Starting with a new BomDetails means an exception in LoadBom returns that empty
            // object rather than null. Otherwise LoadBom's result is returned unchanged.
            BomDetails brBomDetails = new BomDetails();
            try
            {
                BOMDefinition obj = new BOMDefinition();
                brBomDetails = obj.LoadBom(iBomid, strHeaderExtraFields, strBodyExtraFields, iLanguageId, iCompanyID);
            }
            catch (Exception ex)
            {
            }
            return brBomDetails;
        }
    }
}
