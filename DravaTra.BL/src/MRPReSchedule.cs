/*
 * Reads production orders for MRP rescheduling from company-specific tables, whose names end in
 * the suffix from FConvert.GetSuffix, and maps each result row into a Reschedule object.
 * GetProductionDetailsOnDate first lists open top-level orders due by a date. It then runs the
 * hierarchy SQL built by GetProductionHeirachyQuery for each of them and replaces the produced
 * quantity with the total from WIP records. GetSelectedProductionHierarchy runs that same
 * hierarchy SQL for a single order. GetPODetailsforSchedulingAfterPO lists scheduled top-level
 * orders that start at or after a given time. Each public method gets its own database and
 * connection, formats its arguments directly into the SQL text, and returns null instead of a
 * partial array when an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using System.Data.Common;
using DravaTra.DataStructs;
using System.Data;



namespace DravaTra.BL
{
    /// <summary>
    /// Keeps no fields; each call obtains its Database from DatabaseWrapper using the company id,
    /// so calls do not share state.
    /// </summary>
    public class MRPReSchedule
    {
        /// <summary>
        /// Get the Production Details on Basis of Date
        /// </summary>
        public Reschedule[] GetProductionDetailsOnDate(int iAsOnDate, int iCompanyId)
        {
            Database database = null;
            DbCommand dbCommand = null;
            DbConnection dbConnection = null;
            // The company id selects both the database and, through GetSuffix, the table-name
            // suffix used in every query of this method.
            database = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string sMethodBase = string.Empty;
            string CommandText = string.Empty;
            // The using block disposes the connection on every exit path, including the returns
            // inside the try and catch.
            using (dbConnection = database.CreateConnection())
            {
                try
                {
                    IDataReader dataReader = null;
                    if (dbConnection.State != ConnectionState.Closed) dbConnection.Open();
                    List<Reschedule> myReschedules = new List<Reschedule>();
                    // Picks only root orders (iMainProdId = 0) due on or before iAsOnDate that are
                    // not suspended, rolled back or cancelled, with NULL flags counted as 0, and
                    // whose iOrderStatus is below 4; the date and the suffix are formatted
                    // straight into the SQL text.
                    CommandText = string.Format("Select iProdOrderId From tMrp_ProdOrder{0} where iDueDate<={1} And iMainProdId = 0 " +
                                    "And isnull(bSuspended,0) = 0 And isnull(bRollBack,0) = 0 And isnull(bCancelled,0) = 0 And iOrderStatus < 4 ",
                                    Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId), iAsOnDate);
                    dbCommand = database.GetSqlStringCommand(CommandText);
                    // A timeout of 0 lets the command run without a time limit.
                    dbCommand.CommandTimeout = 0;
                    dataReader = database.ExecuteReader(dbCommand);
                    List<int> myProductionId = new List<int>();
                    while (dataReader.Read())
                    {
                        myProductionId.Add(Convert.ToInt32(dataReader["iProdOrderId"]));
                    }
                    // All root ids are read and the reader is closed before the loop, because
                    // dataReader is reassigned for each hierarchy query below.
                    dataReader.Close();
                    // Each root order adds its whole tree; rows are appended root by root, and
                    // within one root in the lvl order the hierarchy SQL returns, so parents come
                    // before their children.
                    for (int i = 0; i < myProductionId.Count; i++)
                    {
                        CommandText = GetProductionHeirachyQuery(myProductionId[i], iCompanyId);
                        // This query uses the ExecuteReader overload that takes a command type and
                        // text, so the CommandTimeout of 0 set on the other commands is not
                        // applied to it.
                        dataReader = database.ExecuteReader(CommandType.Text, CommandText);
                        while (dataReader.Read())
                        {
                            Reschedule reSchedule = new Reschedule();
                            reSchedule.ID = Convert.ToInt32(dataReader["ID"]);
                            reSchedule.MainProductionId = Convert.ToInt32(dataReader["MainProdID"]);
                            reSchedule.ProductId = Convert.ToInt32(dataReader["iItem"]);
                            reSchedule.ProductionOrderNo = dataReader["sProdOrderNo"].ToString();
                            reSchedule.ProductName = Convert.ToString(dataReader["ProductName"]);
                            reSchedule.ProductCode = Convert.ToString(dataReader["ProductCode"]);
                            reSchedule.Quantity = Convert.ToDecimal(dataReader["Quantity"]);
                            // ScheduleStartDate and ScheduleEndDate hold the raw integer dates,
                            // which are 0 when the schedule has no allocation rows; the Display
                            // fields hold the same dates converted by fCore_IntToDateTime in SQL.
                            reSchedule.ScheduleEndDate = Convert.ToInt64(dataReader["iEndDate"]);
                            reSchedule.ScheduleStartDate = Convert.ToInt64(dataReader["iStartDate"]);
                            reSchedule.DueDate = Convert.ToInt32(dataReader["iDueDate"]);
                            reSchedule.RouteID = Convert.ToInt32(dataReader["iRoutingId"]);
                            reSchedule.DisplayScheduleEndDate = Convert.ToDateTime(dataReader["sEnddate"]);
                            reSchedule.DisplayScheduleStartDate = Convert.ToDateTime(dataReader["sStartdate"]);
                            reSchedule.Quantity = Convert.ToDecimal(dataReader["Quantity"]);
                            reSchedule.QtyProduced = Convert.ToDecimal(dataReader["dQtyProduced"]);
                            reSchedule.RemainingQuantity = Convert.ToDecimal(dataReader["dRemainingQty"]);
                            reSchedule.bOutSource = Convert.ToBoolean(dataReader["bOutSource"]);
                            reSchedule.iVendorId = Convert.ToInt32(dataReader["iVendorId"]);
                            reSchedule.iScheduleId = Convert.ToInt64(dataReader["ScheduleId"]);
                            reSchedule.iVaraintId = Convert.ToInt32(dataReader["iVaraintId"]);
                            // The hierarchy SQL returns the literal 0 for bMachBrkDown,
                            // bMachBrkInHierarchy, bRescheduled and bScheduleExeceed, so these
                            // four flags are always false in this method's results.
                            reSchedule.bMachBrkDown = (Convert.ToInt16(dataReader["bMachBrkDown"]) == 0 ? false : true);
                            reSchedule.ParentRoutingId = Convert.ToInt32(dataReader["iParentRoutingId"]);
                            reSchedule.bMachBrkInHierarchy = (Convert.ToInt16(dataReader["bMachBrkInHierarchy"]) == 0 ? false : true);
                            reSchedule.bRescheduled = (Convert.ToInt16(dataReader["bRescheduled"]) == 0 ? false : true);
                            reSchedule.bScheduleExeceed = (Convert.ToInt16(dataReader["bScheduleExeceed"]) == 0 ? false : true);
                            reSchedule.sRemarks = Convert.ToString(dataReader["sRemarks"]);
                            // Recomputes the produced quantity as the sum of dDoneNow in the WIP
                            // body table for this order and product, and isnull makes it 0 when
                            // there are no WIP rows. For example, WIP rows of 3 and 4.5 give
                            // QtyProduced 7.5 and replace the fQtyProduced value read above, while
                            // RemainingQuantity still comes from fQuantity minus fQtyProduced.
                            CommandText = string.Format(@"select isnull(SUM(dDoneNow),0) dDoneNow        
                                                 from tMRP_WIPBody{2} where iProdOrder = {0} and iProductId = {1}", reSchedule.ID, reSchedule.ProductId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                            dbCommand = database.GetSqlStringCommand(CommandText);
                            dbCommand.CommandTimeout = 0;
                            // Runs once per hierarchy row, so a tree of n orders costs n extra
                            // queries.
                            reSchedule.QtyProduced = Convert.ToDecimal(database.ExecuteScalar(dbCommand));
                            myReschedules.Add(reSchedule);
                        }
                        dataReader.Close();
                    }
                    // An empty array means no root order matched the filter; null means an
                    // exception was caught.
                    return myReschedules.ToArray();

                }
                catch (Exception e)
                {
                    if (dbConnection.State != ConnectionState.Closed) dbConnection.Close();
                    return null;
                }
                finally
                {

                    if (dbCommand.Connection.State == ConnectionState.Open) dbCommand.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Get the production hierarchy of the Production Order 
        /// </summary>
        private string GetProductionHeirachyQuery(long iProductionOrderId, int iCompanyId)
        {
            // Returns T-SQL that follows iMainProdId upward from @ID to the root, so any order in
            // a tree yields the whole tree, then fills @tree level by level with
            // backslash-separated id paths (root 10 gives '10\', its child 11 gives '10\11\'); a
            // child already in its parent's path is deleted and subtracted from @rowcount, ending
            // the loop when a level keeps nothing. The final select keeps scheduled (iScheduleId >
            // 0), non-cancelled, non-rolled-back orders with their main-product row, takes
            // start/end as min/max allocation dates per schedule (0 when none), parent routing 0
            // at the root, and sorts by lvl.
            return string.Format(@"declare @ID int={0} 
                        Declare @IsMPS bit       
                        Declare @MainProdID int, @ProdID int    
                        Select @MainProdID=iMainProdId From tMrp_ProdOrder{1} Where iProdOrderId = @ID    
                            Set @ProdID = @ID    
                        while @MainProdID>0          
                        begin          
                             Set @ProdID = @MainProdID    
                             Select  @MainProdID = iMainProdId From tMrp_ProdOrder{1} Where iProdOrderId = @ProdID    
                        end     
                        declare @tree table(TreeId int identity primary key,          
                        Master_Id int not null,          
                        lvl int, ParentTreeId int,          
                        Master_Id_Path varchar(2000))          
                        declare @rowcount int, @lvl int, @delcount int          
                        set nocount on          
                        set @lvl=0          
                        insert into @tree(Master_Id,lvl)    
                        select iProdOrderId,@lvl    
                          from tMrp_ProdOrder{1}  where iProdOrderId=@ProdID    
                        set @rowcount=@@ROWCOUNT          
                        update @tree set     
                         Master_Id_Path=cast(Master_Id as varchar(10)) + '\'          
                        --print @rowcount    
                        while @rowcount>0          
                        begin          
                         set @lvl=@lvl+1           
                                  
                           insert into @tree(Master_Id, lvl, ParentTreeId)          
                            select e.iProdOrderId, @lvl, t.TreeId     
                            from tMrp_ProdOrder{1} e inner join @tree t on e.iMainProdId=t.Master_Id and t.lvl=@lvl-1    
                            set @rowcount=@@ROWCOUNT          
                                   
                         update t1 set     
                          t1.Master_Id_Path=t2.Master_Id_Path + cast(t1.Master_Id as varchar(10))+'\'    
                          from @tree t1 inner join @tree t2 on t1.ParentTreeId=t2.TreeId          
                          where t1.lvl=@lvl and t2.Master_Id_Path not like '%' + cast(t1.Master_Id as varchar(10)) + '\%'          
                             
                             
                         delete from @tree where Master_Id_Path is null          
                         set @delcount=@@ROWCOUNT          
                         set @rowcount=@rowcount-@delcount          
                                  
                        end         
						Set @IsMPS = (Select distinct bMPS From tMRP_PlannedDependentRequirement{1} PlannedDependentRequirements Where ISNULL(iSubProdOrderId,0)=0 and iProdOrderId=@ID)    
						print @IsMPS    
               
                        select MPB.iItem, t.Master_Id as ID,isnull(e.iMainProdId,0) as MainProdId,e.sProdOrderNo,p.sName ProductName, p.sCode ProductCode,  
                        MPB.fQuantity  as Quantity,e.bOutSource,e.iVendorID,isnull(Det.iStartDate,0) iStartDate,isnull(Det.iEndDate,0) iEndDate, e.iDueDate,  lvl,                        
                        e.iRoutingId, isnull(f.iRoutingID,0) iParentRoutingId ,e.iVaraintId, e.iScheduleID ScheduleID ,MPB.fQtyProduced as dQtyProduced,(MPB.fQuantity-MPB.fQtyProduced) as dRemainingQty,  
						IsNull(e.sRemarks,'')sRemarks,0 bMachBrkDown,0 bMachBrkInHierarchy,0 bRescheduled,0 bScheduleExeceed ,dbo.fCore_IntToDateTime(Det.iStartDate) sStartDate,dbo.fCore_IntToDateTime(Det.iEndDate) sEnddate
                        -- ,IsNull(e.bMachBrkDown,0)bMachBrkDown,IsNull(e.bMachBrkInHierarchy,0)bMachBrkInHierarchy,IsNull(e.bRescheduled,0)bRescheduled,IsNull(e.bScheduleExeceed,0)bScheduleExeceed 
                        from @tree t     
                        inner join tMrp_ProdOrder{1} e on t.Master_Id=e.iProdOrderId   and e.iScheduleId>0     
                        inner join tMrp_ProdOrderBody{1} MPB on e.iProdOrderId=MPB.iProdOrderId and bMainProduct=1   
                        left join ( select min( iStartDate) iStartDate,max(iEndDate) iEndDate,iScheduleId from tMrp_AllocDetails{1} group by iScheduleId) as Det on Det.iScheduleId=e.iScheduleId
						inner join vmCore_Product p on p.iMasterId=  MPB.iItem And p.iTreeId = 0
                        left join tMrp_ProdOrder{1} f on e.iMainProdId=f.iProdOrderId      
                        Where isnull(e.bCancelled,0)=0 and isnull(e.bRollBack,0)=0    
                        order by lvl ", iProductionOrderId, Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));

        }

        /// <summary>
        /// Get the Production details
        /// </summary>
        public Reschedule[] GetSelectedProductionHierarchy(long iProductionOrderId, int iCompanyId)
        {
            // The outer catch returns null for failures outside the inner try, such as getting the
            // Database or creating the connection.
            try
            {
                Database database = null;
                DbCommand dbCommand = null;
                DbConnection dbConnection = null;
                database = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                string sMethodBase = string.Empty;
                string CommandText = string.Empty;
                using (dbConnection = database.CreateConnection())
                {
                    try
                    {
                        IDataReader dataReader = null;
                        if (dbConnection.State != ConnectionState.Closed) dbConnection.Open();
                        List<Reschedule> myReschedules = new List<Reschedule>();
                        // Unlike the root query of GetProductionDetailsOnDate, the hierarchy SQL
                        // does not filter on bSuspended or iOrderStatus, so every scheduled,
                        // non-cancelled, non-rolled-back order in the tree is returned.
                        CommandText = GetProductionHeirachyQuery(iProductionOrderId, iCompanyId);
                        dbCommand = database.GetSqlStringCommand(CommandText);
                        dbCommand.CommandTimeout = 0;
                        dataReader = database.ExecuteReader(dbCommand);
                        while (dataReader.Read())
                        {
                            Reschedule reSchedule = new Reschedule();
                            // Column names must match the aliases produced by
                            // GetProductionHeirachyQuery; renaming an alias there breaks the
                            // lookups in both reader loops.
                            reSchedule.ID = Convert.ToInt32(dataReader["ID"]);
                            reSchedule.MainProductionId = Convert.ToInt32(dataReader["MainProdID"]);
                            reSchedule.ProductId = Convert.ToInt32(dataReader["iItem"]);
                            reSchedule.ProductionOrderNo = Convert.ToString(dataReader["sProdOrderNo"]);
                            reSchedule.ProductName = Convert.ToString(dataReader["ProductName"]);
                            reSchedule.ProductCode = Convert.ToString(dataReader["ProductCode"]);
                            reSchedule.RouteID = Convert.ToInt32(dataReader["iRoutingID"]);
                            reSchedule.ScheduleEndDate = Convert.ToInt64(dataReader["iEndDate"]);
                            reSchedule.ScheduleStartDate = Convert.ToInt64(dataReader["iStartDate"]);
                            reSchedule.DisplayScheduleEndDate = Convert.ToDateTime(dataReader["sEnddate"]);
                            reSchedule.DisplayScheduleStartDate = Convert.ToDateTime(dataReader["sStartdate"]);
                            // QtyProduced here is fQtyProduced from the main-product row, not the
                            // WIP total used by GetProductionDetailsOnDate, and sRemarks and the
                            // other three flags are not copied.
                            reSchedule.QtyProduced = Convert.ToDecimal(dataReader["dQtyProduced"]);
                            reSchedule.RemainingQuantity = Convert.ToDecimal(dataReader["dRemainingQty"]);
                            reSchedule.Quantity = Convert.ToDecimal(dataReader["Quantity"]);
                            reSchedule.DueDate = Convert.ToInt32(dataReader["iDueDate"]);
                            reSchedule.bOutSource = Convert.ToBoolean(dataReader["bOutSource"]);
                            reSchedule.iVendorId = Convert.ToInt32(dataReader["iVendorID"]);
                            reSchedule.iScheduleId = Convert.ToInt64(dataReader["ScheduleID"]);
                            reSchedule.iVaraintId = Convert.ToInt32(dataReader["iVaraintId"]);
                            reSchedule.bMachBrkDown = (Convert.ToInt16(dataReader["bMachBrkDown"]) == 0 ? false : true);
                            reSchedule.ParentRoutingId = Convert.ToInt32(dataReader["iParentRoutingId"]);
                            myReschedules.Add(reSchedule);
                        }
                        // Returns the tree root-first in lvl order, or an empty array when no row
                        // qualifies, for example for an unknown order id.
                        return myReschedules.ToArray();

                    }
                    catch (Exception e)
                    {
                        // Inner failures, including conversion errors while mapping a row, also
                        // return null instead of the rows already read.
                        if (dbConnection.State != ConnectionState.Closed) dbConnection.Close();
                        return null;
                    }
                    finally
                    {

                        if (dbCommand.Connection.State == ConnectionState.Open) dbCommand.Connection.Close();
                    }
                }
            }
            catch (Exception Ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Get the Production Order which can undergone rescheduling after PO rescheduling
        /// </summary>
        public Reschedule[] GetPODetailsforSchedulingAfterPO(long iDateTime, int iCompanyId)
        {
            try
            {
                Database database = null;
                DbCommand dbCommand = null;
                DbConnection dbConnection = null;
                database = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                string sMethodBase = string.Empty;
                string CommandText = string.Empty;
                using (dbConnection = database.CreateConnection())
                {
                    try
                    {
                        IDataReader dataReader = null;
                        if (dbConnection.State != ConnectionState.Closed) dbConnection.Open();
                        List<Reschedule> myReschedules = new List<Reschedule>();
                        // Selects root orders whose MRP run is done (bMRPDone = 1) that are not
                        // suspended, rolled back or cancelled, with a status below 4, a schedule
                        // (iScheduleId > 0) and a stored iStartDate at or after iDateTime, one row
                        // per main-product body line. The displayed dates come from allocation
                        // details, not from the order's own iStartDate used in the filter.
                        CommandText = string.Format(@"select ProdOrder.iProdOrderId ID,ProdOrder.iScheduleId,sProdOrderNo, Product.sName as ProductName,Product.sCode as ProductCode, Det.iStartDate,Det.iEndDate,dbo.fCore_IntToDateTime(Det.iStartDate) sStartDate,dbo.fCore_IntToDateTime(Det.iEndDate) sEnddate from tMrp_ProdOrder{0} ProdOrder
                        INNER JOIN tMrp_ProdOrderBody{0} Body on Body.iProdOrderId = ProdOrder.iProdOrderId and
                        Body.bMainProduct = 1 And ProdOrder.iMainProdId = 0
                        And isnull(ProdOrder.bMRPDone,0) = 1 And isnull(bSuspended,0) = 0 And isnull(bRollBack,0) = 0 And isnull(bCancelled,0) = 0 And iOrderStatus < 4
                        inner join vmCore_Product Product on Product.iMasterId=Body.iItem And Product.iTreeId = 0
                        left join ( select min( iStartDate) iStartDate,max(iEndDate) iEndDate,iScheduleId from tMrp_AllocDetails{0} group by iScheduleId) as Det on Det.iScheduleId=ProdOrder.iScheduleId
                        where  ProdOrder.iStartDate >= {1} and  ProdOrder.iScheduleId > 0 ",
                                Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId), iDateTime);
                        dbCommand = database.GetSqlStringCommand(CommandText);
                        dbCommand.CommandTimeout = 0;
                        dataReader = database.ExecuteReader(dbCommand);
                        while (dataReader.Read())
                        {
                            Reschedule reSchedule = new Reschedule();
                            // Only identity, product and schedule date fields are set here;
                            // quantities, routing, vendor and hierarchy fields of the returned
                            // objects are left unset.
                            reSchedule.ID = Convert.ToInt32(dataReader["ID"]);
                            reSchedule.ProductionOrderNo = dataReader["sProdOrderNo"].ToString();
                            reSchedule.ProductName = Convert.ToString(dataReader["ProductName"]);
                            reSchedule.ProductCode = Convert.ToString(dataReader["ProductCode"]);
                            reSchedule.ScheduleEndDate = Convert.ToInt64(dataReader["iEndDate"]);
                            reSchedule.ScheduleStartDate = Convert.ToInt64(dataReader["iStartDate"]);
                            reSchedule.DisplayScheduleEndDate = Convert.ToDateTime(dataReader["sEndDate"]);
                            reSchedule.DisplayScheduleStartDate = Convert.ToDateTime(dataReader["sStartDate"]);
                            reSchedule.iScheduleId = Convert.ToInt64(dataReader["iScheduleId"]);
                            myReschedules.Add(reSchedule);
                        }
                        dataReader.Close();
                        // Empty when no order qualifies; null comes only from the catch blocks.
                        return myReschedules.ToArray();
                    }
                    catch (Exception e)
                    {
                        if (dbConnection.State != ConnectionState.Closed) dbConnection.Close();
                        return null;
                    }
                    finally
                    {

                        if (dbCommand.Connection.State == ConnectionState.Open) dbCommand.Connection.Close();
                    }
                }
            }
            catch (Exception Ex)
            {
                return null;
            }
        }

    }
}
