/*
 * Reads the production orders a user works on, and saves and reloads that user's employee activity
 * records, each against the company database chosen by the company id. Every SQL text is built
 * with string.Format: the FConvert.GetSuffix result is appended to the per-company table names,
 * and the ids are placed directly into the text. Each method first maps the user to an employee
 * through the iLinkId column of mSec_Users. User id 1 sees rows of every employee, a user linked
 * to a positive id sees only that employee's rows, and any other user sees none.
 * SaveEmployeeActivityDetails stores the employee id in the header's iUserId column, which is why
 * both read methods compare iUserId with the mapped employee id.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.DatabaseFactory;
using Focus.Security.BL;
using System.Data;

namespace DravaTra.BL
{
    /// <summary>
    /// Holds no shared state between calls apart from the two log fields. Each public method gets
    /// its own Database and command and releases the connection in its finally block.
    /// </summary>
    public class ProductionOrderInHand
    {
        /// <summary>
        /// Evaluated once per instance, when the object is constructed, not once per call.
        /// </summary>
        private bool bWriteLog = FConvert.ContainsLog();
        /// <summary>
        /// The file name is also fixed when the instance is created, so a long-lived instance keeps
        /// the day it was built. For day 5 and month 3 the name begins "MRP10503" and then has the
        /// full year, because d2 only pads to at least two digits.
        /// </summary>
        private string strLogFile = string.Format("MRP1{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// Gets the production orders in hand allocated to the user's employee.
        /// </summary>
        public List<ProductionOrderInHandData> GetProductionOrderInHandData(int iUserId, int iCompanyId)
        {
            // Stays empty when the query finds no rows, so callers get an empty list rather than
            // null in that case.
            List<ProductionOrderInHandData> lstAllocProduction = new List<ProductionOrderInHandData>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCommand = null;

            try
            {

                // In the format below, {0} is the company suffix and {1} is the user id.
                string strCmd = "";

                // The CASE limits details.iEmployee. For user 1 it compares the column with
                // itself, which passes every row whose iEmployee is not NULL. A link of 0 gives
                // NULL, and a missing link gives -1 through isnull, or NULL when no user row
                // exists; both fall outside every branch, so the CASE yields NULL and no row
                // matches. For example, a user linked to employee 7 gets only rows where iEmployee
                // is 7.
                strCmd = string.Format(@"declare @iUserId int = {1} , @iEmployeeId int 

                                           
                                            select @iEmployeeId = isnull(iLinkId,-1) from mSec_Users where iUserType=1 and iUserId=@iUserId

                                            select ProductionOrders.iProdOrderId,ProductionOrders.sProdOrderNo,details.iSkillType,--ProductionOrders.iRoutingId
                                            mMRP_RoutingNodes.iProcessId,mMRP_RoutingNodes.sProcessName,vmCore_Product.iMasterId ProductId,vmCore_Product.sName ProductName,vmCore_Product.sCode ProductCode,
                                            ISNULL(PRPO.fReleasedQty,0)Quantity,
                                            dbo.DateToInt(dbo.fCore_IntToDateTime(ProductionOrders.iStartDate)) iStartDate,
                                            dbo.DateToInt(dbo.fCore_IntToDateTime(ProductionOrders.iEndDate)) iEndDate,ProductionOrders.iDueDate,
                                            ProductionOrders.sRefOrderNo,details.iEmployee
                                            from tMrp_ProdOrder{0} ProductionOrders
                                            --Inner Join tMrp_ProdOrderBody{0} with (ReadUnCommitted)  On ProductionOrders.iProdOrderId = tMrp_ProdOrderBody{0}.iProdOrderId and bMainProduct=1      
                                            inner join tMRP_AllocationSkillHeader{0} header on ProductionOrders.iProdOrderId = header.iRecordId and iScreenId = 1                                        
                                            inner join tMRP_AllocationSkillDetails{0} details on header.id =details.iSkillHeaderId and 
                                            details.iEmployee = case when @iUserId = 1 then details.iEmployee
                                            when @iEmployeeId = 0 then null
                                            when @iEmployeeId > 0 then @iEmployeeId
                                            end

                                            inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=ProductionOrders.iRoutingId and isnull(bBOMProcess,0) = 0 --and mMRP_RoutingHeader.bSetAsDefault=1
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                                            inner join mMRP_RoutingOutput on mMRP_RoutingOutput.iBodyId=mMRP_RoutingNodes.iBodyId
                                            inner join vmCore_Product on vmCore_Product.iMasterId=mMRP_RoutingOutput.iProductId
                                            Left Join (Select iProdOrderId,SUM(fQuantity) fReleasedQty From tMRP_PartialReleasedProdOrd{0} Group by iProdOrderId) as PRPO on PRPO.iProdOrderId = ProductionOrders.iProdOrderId
                                            order by iProdOrderId ", FConvert.GetSuffix(iCompanyId),iUserId);
                dbCommand = db.GetSqlStringCommand(strCmd.ToString());


                // Each row is one order combined with one allocated employee, one routing node and
                // one output product of a non-BOM routing. One order can therefore appear many
                // times, and the rows come back grouped by iProdOrderId.
                IDataReader dr = db.ExecuteReader(dbCommand);
                while (dr.Read())        // Reading Records
                {
                    ProductionOrderInHandData objAlloc = new ProductionOrderInHandData();
                    objAlloc.iProdOrderId = Convert.ToInt32(dr["iProdOrderId"]);
                    objAlloc.sProdOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    objAlloc.iSkillType = Convert.ToInt32(dr["iSkillType"]);
                    objAlloc.iProcessId = Convert.ToInt32(dr["iProcessId"]);
                    objAlloc.sProcessName = Convert.ToString(dr["sProcessName"]);
                    objAlloc.ProductId = Convert.ToInt32(dr["ProductId"]);
                    objAlloc.ProductName = Convert.ToString(dr["ProductName"]);
                    objAlloc.ProductCode = Convert.ToString(dr["ProductCode"]);
                    // Quantity is the sum of fQuantity over the order's partial releases, or 0
                    // when the left join finds none. For example, releases of 40 and 60 give 100.
                    objAlloc.dQuantity = Convert.ToDecimal(dr["Quantity"]);
                    // Both dates pass through dbo.fCore_IntToDateTime and then dbo.DateToInt in
                    // the query. The due date does not, so it is read exactly as stored.
                    objAlloc.iStartDate = Convert.ToInt32(dr["iStartDate"]);
                    objAlloc.iEndDate = Convert.ToInt32(dr["iEndDate"]);                    
                    objAlloc.iDueDate = Convert.ToInt32(dr["iDueDate"]);
                    objAlloc.sRefOrderNo = Convert.ToString(dr["sRefOrderNo"]);
                    // The allocated employee, not the calling user. Under user 1 the list mixes
                    // rows of different employees.
                    objAlloc.iEmployeeId = Convert.ToInt32(dr["iEmployee"]);
                    lstAllocProduction.Add(objAlloc);
                }
                // Closes the reader only on the success path. The connection itself is handled in
                // the finally block.
                dr.Close();
                return lstAllocProduction;
            }
            catch (Exception oException)
            {
                // Any failure returns null, not an empty list. This includes Convert.ToInt32
                // throwing on a NULL column value, so one bad row discards every row read before
                // it.
                return null;
            }
            finally
            {
                // Runs on every exit path and closes the connection only if the command still
                // holds it open.
                if (dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }

        }


        /// <summary>
        /// Saves The Employee Activity Details
        /// </summary>
        public bool SaveEmployeeActivityDetails(EmployeeActivityHeader objEmployeeActivityHeader, int iCompanyId)
        {
            // dbConnection belongs to the using block below. dbTransaction is declared here so the
            // catch block can roll it back.
            DbConnection dbConnection = null;
            DbTransaction dbTransaction = null;

            string strCommand = string.Empty;
            // The header statement calls GetSuffix again itself, while the detail statements use
            // this cached value; both give the same suffix.
            string suffix = FConvert.GetSuffix(iCompanyId);

            Database dbHandle = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            {
                DbCommand dbCommand = null;

                using (dbConnection = dbHandle.CreateConnection())
                {
                    try
                    {
                        dbConnection.Open();
                        // Every header and detail write below passes this transaction, so they
                        // commit or roll back as a single unit.
                        dbTransaction = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);

                        // Stays 0 when no user row is found. The header is then saved with 0 in
                        // its iUserId column, and the read methods never match that value.
                        int iEmployeeId = 0;                   
                        strCommand = string.Format("select iLinkId from mSec_Users where iUserId = {0}", objEmployeeActivityHeader.iUserId);
                        dbCommand = dbHandle.GetSqlStringCommand(strCommand);
                        // This lookup is called without the transaction, so it runs outside the
                        // unit of work begun above.
                        IDataReader dr = dbHandle.ExecuteReader(dbCommand);
                        if (dr.Read())
                        {                          
                            iEmployeeId = ParameterizedSql.ToInt(dr["iLinkId"]);                           
                        }
                        dr.Close();


                        strCommand = string.Empty;
                        // Acts as an insert-or-update decided by iHeaderId. With 0, a new header
                        // is inserted, holding the employee id in iUserId and the creation and
                        // modification stamps, and @@Identity is returned. With a non-zero id,
                        // only the modification date, time and user of that row change, and the
                        // same id is returned. Production order, process and skill are never
                        // changed on update.
                        strCommand = string.Format(@" declare @iHeaderId bigint = {1}
                                            if (@iHeaderId=0)
                                            begin
                                            insert into EmployeeActivityHeader{0}(iProductionOrderId,iProcessId,iSkillId,iUserId,iCreatedDate,iCreatedTime,iCreatedBy,iModifiedDate,iModifiedTime,iModifiedBy)
                                            values ({2},{3},{4},{5},{6},{7},{8},{9},{10},{11})
                                            select @@Identity
                                            end
                                            else
                                            begin
                                            update EmployeeActivityHeader{0} set iModifiedDate = {9},iModifiedTime = {10},iModifiedBy = {11} where id = @iHeaderId
                                            select @iHeaderId
                                            end", FConvert.GetSuffix(iCompanyId), objEmployeeActivityHeader.iHeaderId, objEmployeeActivityHeader.iProductionOrderId, objEmployeeActivityHeader.iProcessId, objEmployeeActivityHeader.iSkillId, iEmployeeId, new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, objEmployeeActivityHeader.iCreatedBy, new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, objEmployeeActivityHeader.iModifiedBy);

                        dbCommand = dbHandle.GetSqlStringCommand(strCommand);
                        // Written back onto the caller's object before any detail is saved,
                        // because each detail insert needs this id as its iHeaderId. The caller's
                        // object keeps the id even if a later step fails.
                        objEmployeeActivityHeader.iHeaderId = Convert.ToInt64(dbHandle.ExecuteScalar(dbCommand, dbTransaction));

                        // An empty detail list still saves or touches the header and then commits.
                        for (int i = 0; i < objEmployeeActivityHeader.lstEmployeeActivityDetails.Count; i++)
                        {
                            strCommand = "";
                            // Each detail follows the same rule keyed by iBodyId: 0 inserts a new
                            // row, and any other value updates it. An update changes the end time,
                            // quantity, remarks, modification stamps and status, but keeps the
                            // start time and creation stamps.
                            strCommand = string.Format(@"declare @iBodyId bigint = {1}
                                                if (@iBodyId=0)
                                                begin
                                                insert into EmployeeActivityDetails{0}(iHeaderId,iStartDateTime,iEndDateTime,dQuantity,sRemarks,iCreatedDate,iCreatedTime,iCreatedBy,iModifiedDate,iModifiedTime,iModifiedBy,iStatus)
                                                values ({2},{3},{4},{5},@sRemarks,{7},{8},{9},{10},{11},{12},{13})
                                                end
                                                else
                                                begin
                                                update EmployeeActivityDetails{0} set iEndDateTime = {4}, dQuantity = {5}, sRemarks = @sRemarks,iModifiedDate = {10} ,iModifiedTime = {11} ,iModifiedBy = {12},iStatus={13} where id = @iBodyId
                                                end
                                                ", suffix, objEmployeeActivityHeader.lstEmployeeActivityDetails[i].iBodyId,
                    objEmployeeActivityHeader.iHeaderId, objEmployeeActivityHeader.lstEmployeeActivityDetails[i].iStartDateTime,
                    objEmployeeActivityHeader.lstEmployeeActivityDetails[i].iEndDateTime,
                    objEmployeeActivityHeader.lstEmployeeActivityDetails[i].dQuantity, objEmployeeActivityHeader.lstEmployeeActivityDetails[i].sRemarks
                   , new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, objEmployeeActivityHeader.iCreatedBy, new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, objEmployeeActivityHeader.iModifiedBy, objEmployeeActivityHeader.lstEmployeeActivityDetails[i].iStatus);

                            dbCommand = dbHandle.GetSqlStringCommand(strCommand);
                            // Remarks are passed as a parameter, with null turned into an empty
                            // string, rather than placed into the SQL text.
                            dbHandle.AddInParameter(dbCommand, "@sRemarks", DbType.String, objEmployeeActivityHeader.lstEmployeeActivityDetails[i].sRemarks ?? string.Empty);
                            // In ADO.NET a timeout of 0 means the command waits without limit.
                            dbCommand.CommandTimeout = 0;
                            dbHandle.ExecuteNonQuery(dbCommand, dbTransaction);
                        }

                        // Reached only after the header and every detail succeed.
                        dbTransaction.Commit();
                    }
                    catch (Exception oException)
                    {
                        // Any exception undoes the header and all details written so far, and
                        // reports false instead of rethrowing.
                        dbTransaction.Rollback();
                        return false;
                    }
                    finally
                    {
                        if (dbCommand.Connection.State == ConnectionState.Open)
                            dbCommand.Connection.Close();
                    }

                    // Returned only when no exception occurred.
                    return true;
                }
            }
        }

        /// <summary>
        /// Gets the employee activity header and its details.
        /// </summary>
        public DravaTra.DataStructs.EmployeeActivityHeader GetEmployeeActivityDetails(long iProductionOrderId, int iProcessId, int iSkillId, int iUserId, int iCompanyId)
        {         
            Database dbHandle = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // On success this object is returned even when no header matches. In that case its
            // fields keep the values of a newly constructed EmployeeActivityHeader.
            EmployeeActivityHeader objEmployeeActivityHeader = new EmployeeActivityHeader();          
            {
                DbCommand dbCommand = null;

                try
                {
                    // The same user-to-employee rule as the order list applies, except that a
                    // missing link becomes 0 here. User id 1 matches a header of any employee. The
                    // detail query uses "in" against a subquery, so it returns the details of every
                    // matching header. When the subquery finds none, the
                    // detail result is empty.
                    string strCmd = string.Format(@"
                                                declare @iUserId int = {4} , @iEmployeeId int 
                                                select @iEmployeeId = isnull(iLinkId,0) from mSec_Users where iUserType=1 and iUserId=@iUserId
                                                select id,iProductionOrderId,iProcessId,iSkillId,iUserId from EmployeeActivityHeader{0} 
                                                where iProductionOrderId = {1} and iProcessId = {2} and iSkillId = {3} and iUserId = case when @iUserId = 1 then iUserId
																										                                                     when @iEmployeeId = 0 then null
																										                                                     when @iEmployeeId > 0 then @iEmployeeId
																										                                                    end

                                                select Details.id iBodyId,iHeaderId,iStartDateTime,iEndDateTime,dQuantity,sRemarks,Emp.sName EmployeeName,Details.iStatus from EmployeeActivityHeader{0} Header 
                                                inner join EmployeeActivityDetails{0} Details on Header.id = Details.iHeaderId 
                                                left join vmPay_Employee Emp on Emp.iMasterId=iUserId
                                                where iheaderid in (select id from EmployeeActivityHeader{0} 
                                                where iProductionOrderId = {1} and iProcessId = {2} and iSkillId = {3} and iUserId = case when @iUserId = 1 then iUserId
																										                                                     when @iEmployeeId = 0 then null
																										                                                     when @iEmployeeId > 0 then @iEmployeeId
																										                                                    end)", FConvert.GetSuffix(iCompanyId), iProductionOrderId, iProcessId, iSkillId, iUserId);

                    // The batch returns two result sets: the matching header rows first, then the
                    // details of those headers. The reader walks them in that order.
                    dbCommand = dbHandle.GetSqlStringCommand(strCmd.ToString());
                    IDataReader dr = dbHandle.ExecuteReader(dbCommand);
                    while (dr.Read())        // Reading Records
                    {
                       
                        // Every header row overwrites the same object, so when several headers
                        // match, as can happen for user 1, the last row read wins. The statement
                        // has no ORDER BY, so the database decides which row that is.
                        objEmployeeActivityHeader.iHeaderId = Convert.ToInt64(dr["id"]);
                        objEmployeeActivityHeader.iProductionOrderId = Convert.ToInt64(dr["iProductionOrderId"]);
                        objEmployeeActivityHeader.iProcessId = Convert.ToInt32(dr["iProcessId"]);
                        objEmployeeActivityHeader.iSkillId = Convert.ToInt32(dr["iSkillId"]);
                        objEmployeeActivityHeader.iUserId = Convert.ToInt32(dr["iUserId"]);             
                    }

                    // Always set before the details are read, so a successful call never returns a
                    // null list.
                    objEmployeeActivityHeader.lstEmployeeActivityDetails = new List<EmployeeActivityDetails>();
                    // Moves to the second result set. The details come from every matching header,
                    // not only the one kept above.
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            DravaTra.DataStructs.EmployeeActivityDetails objEmployeeActivityDetails = new EmployeeActivityDetails();
                            objEmployeeActivityDetails.iBodyId = Convert.ToInt64(dr["iBodyId"]);
                            objEmployeeActivityDetails.iHeaderId = Convert.ToInt64(dr["iHeaderId"]);
                            objEmployeeActivityDetails.iStartDateTime = Convert.ToInt64(dr["iStartDateTime"]);
                            objEmployeeActivityDetails.iEndDateTime = Convert.ToInt64(dr["iEndDateTime"]);
                            objEmployeeActivityDetails.dQuantity = Convert.ToDecimal(dr["dQuantity"]);
                            objEmployeeActivityDetails.sRemarks = Convert.ToString(dr["sRemarks"]);
                            // The left join on vmPay_Employee uses the header's iUserId as the
                            // employee id. When no employee row matches, the name comes back NULL
                            // and Convert.ToString turns it into an empty string.
                            objEmployeeActivityDetails.sEmployeeName = Convert.ToString(dr["EmployeeName"]);
                            objEmployeeActivityDetails.iStatus = Convert.ToInt32(dr["iStatus"]);
                            objEmployeeActivityHeader.lstEmployeeActivityDetails.Add(objEmployeeActivityDetails);
                        }
                    }
                    dr.Close();
                   
                }
                catch (Exception oException)
                {
                    // Any failure returns a fresh, unfilled header. This method does not set its
                    // detail list on this path.
                    return new EmployeeActivityHeader();
                }
                finally
                {
                    if (dbCommand.Connection.State == ConnectionState.Open)
                        dbCommand.Connection.Close();
                }

                return objEmployeeActivityHeader;
            }
        }

        /// <summary>
        /// Gets the production order and employee activity details for printing.
        /// </summary>
        public DravaTra.DataStructs.EmployeeActivityPrint GetEmployeeActivityDetailsForPrint(long iProductionOrderId, int iProcessId ,int iSkillId,int iUserId, int iCompanyId)
        {          
            Database dbHandle = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            EmployeeActivityPrint objEmployeeActivityPrint = new EmployeeActivityPrint();
            {
                DbCommand dbCommand = null;

                try
                {
                    // Same visibility rule as the order list, with a missing link becoming -1. For
                    // example, the -1 falls outside every CASE branch, the CASE yields NULL, and
                    // no row matches, which is the same outcome as 0 in
                    // GetEmployeeActivityDetails. The first result set is the single order,
                    // process and skill without the routing-output and product joins. The second
                    // holds only the four detail columns that get printed.
                    string strCmd = string.Format(@"declare @iUserId int = {4} , @iEmployeeId int 
                                           
                                                select @iEmployeeId = isnull(iLinkId,-1) from mSec_Users where iUserType=1 and iUserId=@iUserId

                                                select ProductionOrders.iProdOrderId,details.iSkillType,mMRP_RoutingNodes.iProcessId,details.iEmployee,ProductionOrders.sProdOrderNo,
                                                ISNULL(PRPO.fReleasedQty,0)Quantity,dbo.DateToInt(dbo.fCore_IntToDateTime(ProductionOrders.iStartDate)) iStartDate,
                                                dbo.DateToInt(dbo.fCore_IntToDateTime(ProductionOrders.iEndDate)) iEndDate,ProductionOrders.iDueDate,ProductionOrders.sRefOrderNo
                                                from tMrp_ProdOrder{0} ProductionOrders
                                                inner join tMRP_AllocationSkillHeader{0} header on ProductionOrders.iProdOrderId = header.iRecordId and iScreenId = 1                                        
                                                inner join tMRP_AllocationSkillDetails{0} details on header.id =details.iSkillHeaderId
                                                inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId=ProductionOrders.iRoutingId and isnull(bBOMProcess,0) = 0 
                                                inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId=mMRP_RoutingHeader.iRoutingId
                                                Left Join (Select iProdOrderId,SUM(fQuantity) fReleasedQty From tMRP_PartialReleasedProdOrd{0} Group by iProdOrderId) as PRPO
                                                on PRPO.iProdOrderId = ProductionOrders.iProdOrderId
                                                where ProductionOrders.iProdOrderId = {1} and mMRP_RoutingNodes.iProcessId = {2} and details.iSkillType = {3} and 
                                                details.iEmployee = case when @iUserId = 1 then details.iEmployee
                                                when @iEmployeeId = 0 then null
                                                when @iEmployeeId > 0 then @iEmployeeId
                                                end	

                                                select iStartDateTime,iEndDateTime,dQuantity,sRemarks from EmployeeActivityHeader{0} Header 
                                                inner join EmployeeActivityDetails{0} Details on Header.id = Details.iHeaderId 
                                                where iheaderid in (select id from EmployeeActivityHeader{0}
                                                where iProductionOrderId = {1} and iProcessId = {2} and iSkillId = {3} and iUserId = case when @iUserId = 1 then iUserId
                                                when @iEmployeeId = 0 then null
                                                when @iEmployeeId > 0 then @iEmployeeId
                                                end)", FConvert.GetSuffix(iCompanyId), iProductionOrderId, iProcessId, iSkillId,iUserId);

                    dbCommand = dbHandle.GetSqlStringCommand(strCmd.ToString());
                    IDataReader dr = dbHandle.ExecuteReader(dbCommand);
                    while (dr.Read())        // Reading Records
                    {
                        // A new object is built for each row, so when several rows match, the last
                        // one read is kept. With no rows, this property is left as a new
                        // EmployeeActivityPrint sets it.
                        objEmployeeActivityPrint.objProductionOrderInHandData = new ProductionOrderInHandData();
                        objEmployeeActivityPrint.objProductionOrderInHandData.iProdOrderId = Convert.ToInt64(dr["iProdOrderId"]);                       
                        objEmployeeActivityPrint.objProductionOrderInHandData.iSkillType = Convert.ToInt32(dr["iSkillType"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.iProcessId = Convert.ToInt32(dr["iProcessId"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.iEmployeeId = Convert.ToInt32(dr["iEmployee"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.sProdOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.dQuantity = Convert.ToDecimal(dr["Quantity"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.iStartDate = Convert.ToInt32(dr["iStartDate"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.iEndDate = Convert.ToInt32(dr["iEndDate"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.iDueDate = Convert.ToInt32(dr["iDueDate"]);
                        objEmployeeActivityPrint.objProductionOrderInHandData.sRefOrderNo = Convert.ToString(dr["sRefOrderNo"]);
                    }

                    // Created before the detail rows are read, so it is non-null on success even
                    // when there are no details.
                    objEmployeeActivityPrint.lstEmployeeActivityDetails = new List<EmployeeActivityDetails>();
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            DravaTra.DataStructs.EmployeeActivityDetails objEmployeeActivityDetails = new EmployeeActivityDetails();
                            // Only these four fields are filled. Ids, status and employee name
                            // keep their defaults in the print data.
                            objEmployeeActivityDetails.iStartDateTime = Convert.ToInt64(dr["iStartDateTime"]);
                            objEmployeeActivityDetails.iEndDateTime = Convert.ToInt64(dr["iEndDateTime"]);
                            objEmployeeActivityDetails.dQuantity = Convert.ToDecimal(dr["dQuantity"]);
                            objEmployeeActivityDetails.sRemarks = Convert.ToString(dr["sRemarks"]);                          
                            objEmployeeActivityPrint.lstEmployeeActivityDetails.Add(objEmployeeActivityDetails);
                        }
                    }
                    dr.Close();

                }
                catch (Exception oException)
                {
                    // Any failure returns an empty print object rather than null or a partly
                    // filled one.
                    return new EmployeeActivityPrint();
                }
                finally
                {
                    if (dbCommand.Connection.State == ConnectionState.Open)
                        dbCommand.Connection.Close();
                }

                return objEmployeeActivityPrint;
            }
        }


    }
}
