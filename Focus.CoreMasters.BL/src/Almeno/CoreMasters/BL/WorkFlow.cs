/*
 * Rebuilds per-company SQL Server objects for warehouse work and imports a set of WMS 3PL master
 * records from XML. The public builder methods only return T-SQL text. AllocateScreenFunction runs
 * that text in drop-then-create pairs over one connection and one transaction, using the m_db
 * field it sets first. The gate and bin functions find which employees may work a location. Each
 * one walks bin, rack, zone and area assignments in tWms_TaskManager, stops at the first level
 * that has rows, and falls back to the inventory-tag preference. Object names and the preference
 * table the bin function reads are derived from the company's current year id.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;


using Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Security.BL;
using Focus.Security.DataStructs;
using Focus.RD.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;



using Focus.Pos.BusinessObjects;
using Focus.Pos.DataAccessLayer;

using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;



namespace Focus.CoreMasters.BL
{
    public partial class WorkFlow : IWorkFlow
    {
        /// <summary>
        /// Loads the master records in WMS3PLEnable.xml and imports them into company iCompanyId.
        /// The file name is appended directly to path, so path must already end with a directory
        /// separator. The same strErrorMessage is passed by ref to both the deserializer and the
        /// import, so either step can set it.
        /// </summary>
        private void ImportMasterForWMS3PL(string path, ref string strErrorMessage, int iCompanyId)
        {
            // A new MasterCustomization is built for this single import and is not kept after the
            // method returns.
            MasterCustomization objMastCustomization = new MasterCustomization();
            // The cast assumes the deserializer returns a MasterImportExportData built from the
            // file.
            MasterImportExportData masterData = (MasterImportExportData)XMLDeSerializer<MasterImportExportData>(path + "WMS3PLEnable.xml", ref strErrorMessage);
            // The import follows the deserializer without checking strErrorMessage. A message set
            // by the first step therefore reaches the import unchanged, and the import still runs
            // with whatever masterData the cast produced.
            objMastCustomization.ImportComplateMasters(masterData, 1, 0, 0, iCompanyId, 0, ref strErrorMessage, false);
        }

        /// <summary>
        /// Recreates the bin and gate employee-lookup functions, the batch view and the two
        /// storage-charge forecast procedures for the company's current year. Each object is
        /// dropped, then created. Every statement runs on one connection inside one transaction, so
        /// no object is changed unless all of them succeed.
        /// </summary>
        public void AllocateScreenFunction(int iCompanyId)
        {
            // Objects whose names or bodies carry the year id, such as fn_GetEmpIdsforBin_{year},
            // are built for this year only.
            int iYearId = FConvert.GetYearId(iCompanyId);
            // cnWms is declared before the try so the finally block can test it. It stays null if
            // GetDatabase or CreateConnection throws, and the null check there allows for that.
            DbConnection cnWms = null;

            // The try exists for the finally block. The catch below only rethrows.
            try
            {
                // The m_db field is replaced on every call. From this point it refers to the
                // database of iCompanyId, and every command below is built from it.
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // The using block disposes cnWms on both normal and exceptional exit. The variable
                // still holds the disposed reference afterwards, which is what the finally block
                // tests.
                using (cnWms = m_db.CreateConnection())
                {
                    // The connection must be open before BeginTransaction can be called on it.
                    cnWms.Open();
                    // If any command throws, Commit is never reached. Disposing the connection
                    // then discards the uncommitted drops and creates.
                    DbTransaction trnWms = cnWms.BeginTransaction();

                    // Each statement gets a new StringBuilder, so a command text never carries the
                    // previous statement with it. Appending to one builder without clearing it
                    // would send a drop and a create together.
                    StringBuilder sbQuery = new StringBuilder();

                    // Each drop runs before its create, because a CREATE fails when the object
                    // already exists.
                    sbQuery.Append(IF_fn_GetEmpIdsforGate());
                    // Every DDL statement is sent as its own command. CREATE FUNCTION and CREATE
                    // PROCEDURE must be the only statement in their batch, so a drop and a create
                    // cannot share one command.
                    DbCommand cmd1 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    // Text means the string is sent as SQL as written, not treated as a
                    // stored-procedure name.
                    cmd1.CommandType = CommandType.Text;
                    // A command on a connection with an open transaction must be enlisted in that
                    // transaction, or ExecuteNonQuery throws.
                    cmd1.Transaction = trnWms;
                    // Assigning Connection ties the command to cnWms, the connection that owns
                    // trnWms. A command must use the same connection as its transaction.
                    cmd1.Connection = cnWms;
                    // DDL returns no rows, so the affected-row count is ignored. An exception here
                    // skips every later statement and the commit.
                    cmd1.ExecuteNonQuery();

                    // The gate function is created right after its drop with no year argument. One
                    // copy serves all years, and it is replaced on every run, whichever year is
                    // current.
                    sbQuery = new StringBuilder();
                    sbQuery.Append(fn_GetEmpIdsforGate());
                    DbCommand cmd2 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd2.CommandType = CommandType.Text;
                    cmd2.Transaction = trnWms;
                    cmd2.Connection = cnWms;
                    cmd2.ExecuteNonQuery();


                    // The bin drop and create both take iYearId, so only the object suffixed with
                    // this year is replaced. Functions for other years stay as they were.
                    sbQuery = new StringBuilder();
                    sbQuery.Append(IF_fn_GetEmpIdsforBin(iYearId));
                    DbCommand cmd3 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd3.CommandType = CommandType.Text;
                    cmd3.Transaction = trnWms;
                    cmd3.Connection = cnWms;
                    cmd3.ExecuteNonQuery();

                    sbQuery = new StringBuilder();
                    // The bin script is not a bare CREATE. It first reads iModulesImplemented for
                    // the year, masked by the Wms flag, and runs the CREATE through exec only when
                    // that value equals 512. When the check fails, the drop above has still run,
                    // so after the commit this year has no bin function. Running the CREATE
                    // through exec gives it its own batch, which is how it can sit inside an IF.
                    sbQuery.Append(fn_GetEmpIdsforBin(iYearId));
                    // Inside the created function, @isPick 1 selects rows with iPickPermission 0,
                    // and otherwise rows with iPutPermission 0 are used. It walks bin, rack, zone,
                    // area and inventory tag as the gate function does. The chosen ids are then
                    // expanded through vmPay_Employee parent links to all descendants. Group rows
                    // (bGroup 1) and ids of 0 or less are removed, along with duplicates. Unlike
                    // the gate function, no 0 is added when the set ends up empty.
                    DbCommand cmd4 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd4.CommandType = CommandType.Text;
                    cmd4.Transaction = trnWms;
                    cmd4.Connection = cnWms;
                    cmd4.ExecuteNonQuery();


                    // The batch view for the year is dropped and recreated next. Like the bin
                    // pair, both texts take iYearId.
                    sbQuery = new StringBuilder();
                    sbQuery.Append(IF_vmCore_Batch(iYearId));
                    DbCommand cmd0 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd0.CommandType = CommandType.Text;
                    cmd0.Transaction = trnWms;
                    cmd0.Connection = cnWms;
                    cmd0.ExecuteNonQuery();

                    sbQuery = new StringBuilder();
                    sbQuery.Append(vmCore_Batch(iYearId));
                    DbCommand cmd01 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd01.CommandType = CommandType.Text;
                    cmd01.Transaction = trnWms;
                    cmd01.Connection = cnWms;
                    cmd01.ExecuteNonQuery();

                    // The storer-wise forecast procedure is replaced next, again drop before
                    // create. Both builders are passed iYearId.
                    sbQuery = new StringBuilder();
                    sbQuery.Append(IF_pWms_GetStoringCharges_StorerWiseForecast(iYearId));
                    DbCommand cmd001 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd001.CommandType = CommandType.Text;
                    cmd001.Transaction = trnWms;
                    cmd001.Connection = cnWms;
                    cmd001.ExecuteNonQuery();

                    sbQuery = new StringBuilder();
                    sbQuery.Append(pWms_GetStoringCharges_StorerWiseForecast(iYearId));
                    DbCommand cmd00 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd00.CommandType = CommandType.Text;
                    cmd00.Transaction = trnWms;
                    cmd00.Connection = cnWms;
                    cmd00.ExecuteNonQuery();


                    // The pallet-wise forecast procedure is the last pair. It is reached only
                    // after every earlier statement succeeded, because any exception leaves the
                    // block before here.
                    sbQuery = new StringBuilder();
                    sbQuery.Append(IF_pWms_GetStoringCharges_PalletWiseForecast(iYearId));
                    DbCommand cmd0001 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd0001.CommandType = CommandType.Text;
                    cmd0001.Transaction = trnWms;
                    cmd0001.Connection = cnWms;
                    cmd0001.ExecuteNonQuery();

                    sbQuery = new StringBuilder();
                    sbQuery.Append(pWms_GetStoringCharges_PalletWiseForecast(iYearId));
                    DbCommand cmd0000 = m_db.GetSqlStringCommand(sbQuery.ToString());
                    cmd0000.CommandType = CommandType.Text;
                    cmd0000.Transaction = trnWms;
                    cmd0000.Connection = cnWms;
                    cmd0000.ExecuteNonQuery();

                    // Committing makes all of the objects visible together.
                    trnWms.Commit();
                }

            }
            catch (Exception)
            {
                // The bare throw passes the original exception and its stack trace on unchanged.
                // Nothing here logs or converts it, so callers see the raw database error.
                throw;
            }
            finally
            {
                // This close is a second guard. The using block has already disposed the
                // connection when control reaches here.
                if( cnWms != null && cnWms.State == ConnectionState.Open)
                    cnWms.Close();
            }
        }

        #region fn_GetEmpIdsforGate

        /// <summary>
        /// Drops fn_GetEmpIdsforGate only if an object with that name exists as a scalar, inline,
        /// table-valued or CLR function, so the first run does not fail.
        /// </summary>
        public string IF_fn_GetEmpIdsforGate()
        {
            // OBJECT_ID returns NULL when no dbo object has that name. EXISTS is then false and
            // the DROP is skipped, so on a fresh database this statement changes nothing.
            return string.Format(@"IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'dbo.[fn_GetEmpIdsforGate]') AND type in (N'FN', N'IF', N'TF', N'FS', N'FT'))
                     DROP FUNCTION dbo.[fn_GetEmpIdsforGate]");
        }

        /// <summary>
        /// Builds a table-valued function that maps a gate to employee ids. It reads the gate's
        /// iStage as a bin id. It then checks tWms_TaskManager for type 12 (bin), 1003 (rack), 1001
        /// (zone) and 1000 (area) in turn, reading each next id from the previous level's master.
        /// The first level with any rows supplies the result. The inventory-tag step matches
        /// iMasterId alone, with no type filter. If nothing matches, the table holds a single 0.
        /// Example: bin 20 has no rows but its rack has employees 4 and 9, so the result is 4 and
        /// 9.
        /// </summary>
        public string fn_GetEmpIdsforGate()
        {
            // The gate function is not year-suffixed and reads cCore_PreferenceVal_0, so one copy
            // serves every year. The string goes through string.Format with no arguments, so any
            // brace added to the body must be doubled.
            return string.Format(@"
           Create function fn_GetEmpIdsforGate
                            (
                            @iGate int
                            )
                    Returns @CTE table (iMasterId int)
                    begin
                    Declare @iBinId int=(select iStage from vmWms_Gate where iMasterId=@iGate) 
 
                    declare @RackId int, @ZoneId int, @AreaId int  
                    declare @InvTag int=(select iValue from cCore_PreferenceVal_0 where iCategory=0 and iFieldId=1)  
 
                 if(select count(*) from tWms_TaskManager where iMasterTypeId=12 and iMasterId=@iBinId )>0  
                     begin  
                      insert into @CTE  
                      select iEmployeeId from tWms_TaskManager where iMasterTypeId=12 and iMasterId=@iBinId   
                     end  
                     else  
                     begin  
                      --checking for users in Rack master ... Getting all users with given bin rack  
                      set @RackId=(select iRack from vmCore_Bins where iMasterId=@iBinId  and iTreeId=0)  
                      if(select count(*) from tWms_TaskManager where iMasterTypeId=1003 and iMasterId=@RackId )>0  
                       begin  
                        insert into @CTE  
                        select iEmployeeId from tWms_TaskManager where iMasterTypeId=1003 and iMasterId=@RackId   
                       end  
                       else  
                       begin  
                        --checking for users in Zone master... Getting all users with Racks zone  
                        set @ZoneId=(select iZone from vmWms_Rack where iMasterId=@RackId)  
                        if(select count(*) from tWms_TaskManager where iMasterTypeId=1001 and iMasterId=@ZoneId )>0  
                         begin  
                          insert into @CTE  
                          select iEmployeeId from tWms_TaskManager where iMasterTypeId=1001 and iMasterId=@ZoneId   
                         end  
                         else  
                         begin  
                          --checking for users in Area master... Getting all users with Zones Area..   
                          set @AreaId=(select iArea from vmWms_Zone where iMasterId=@ZoneId)  
                          if(select count(*) from tWms_TaskManager where iMasterTypeId=1000 and iMasterId=@AreaId )>0  
                           begin  
                            insert into @CTE  
                            select iEmployeeId from tWms_TaskManager where iMasterTypeId=1000 and iMasterId=@AreaId   
                           end  
                           else  
                           begin  
                           --checking for users in Inventory tag master...   
                            if(select count(*) from tWms_TaskManager where iMasterId=@InvTag )>0  
                            begin  
                             insert into @CTE  
                             select iEmployeeId from tWms_TaskManager where iMasterId=@InvTag   
                            end  
                           end  
                         end  
                       end  
                     end 
                     
                     if (select count(*) from @CTE)<=0
                     begin
                     insert into @CTE  values (0)                     
                     end
               return                  
            end");
        }
        #endregion

      

        #region fn_GetEmpIdsforBin

        /// <summary>
        /// Drops the year-suffixed bin function for iYearId, for example fn_GetEmpIdsforBin_5 when
        /// iYearId is 5.
        /// </summary>
        public string IF_fn_GetEmpIdsforBin(int iYearId)
        {
            // Both {0} slots take the same year id, so the existence check and the DROP always
            // refer to one object.
            return string.Format(@"IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'dbo.[fn_GetEmpIdsforBin_{0}]') AND type in (N'FN', N'IF', N'TF', N'FS', N'FT'))
                     DROP FUNCTION dbo.[fn_GetEmpIdsforBin_{0}]", iYearId);
        }


        //Bin search algorithm : Specific Bin User->Isle User->Zone User->Warehouse User
        //Arguments : @iBinId->Bin Master Id, @isPick -> 1=Pick/0=Put Process
        public string fn_GetEmpIdsforBin(int iYearId)
        {
            // {0} is the year id and {1} is the Wms module flag as an integer. Any brace added to
            // the SQL must be doubled for string.Format.
            return string.Format(@"
            declare @iModulesImplemented int
            set @iModulesImplemented=(select iModulesImplemented&{1} from tCore_Company_Details  where iYearId={0})
            if(@iModulesImplemented=512) 
            begin

            declare @varchar varchar (max)='
            Create function fn_GetEmpIdsforBin_{0}
                    (
                    @iBinId int, 
                    @isPick bit
                    )
                    Returns @CTE Table (iMasterId int)
                    as
                    begin


                    --Bin=12,Rack=1003,Zone=1001,Area=1000,warehouse=4
                    declare @RackId int, @ZoneId int, @AreaId int
                    declare @InvTag int=(select iValue from cCore_PreferenceVal_{0} where iCategory=0 and iFieldId=1)

                    if(@isPick=1)
	                    begin
						
		                    --checking for users in bin master with given bin id
	                    if(select count(*) from tWms_TaskManager where iMasterTypeId=12 and iMasterId=@iBinId and iPickPermission =0)>0
	                    begin
		                    insert into @CTE
		                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=12 and iMasterId=@iBinId and iPickPermission =0
	                    end
	                    else
	                    begin
		                    --checking for users in Rack master ... Getting all users with given bin rack
		                    set @RackId=(select iRack from vmCore_Bins where iMasterId=@iBinId  and iTreeId=0)
		                    if(select count(*) from tWms_TaskManager where iMasterTypeId=1003 and iMasterId=@RackId and iPickPermission =0)>0
			                    begin
				                    insert into @CTE
				                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=1003 and iMasterId=@RackId and iPickPermission =0
			                    end
			                    else
			                    begin
				                    --checking for users in Zone master... Getting all users with Racks zone
				                    set @ZoneId=(select iZone from vmWms_Rack where iMasterId=@RackId)
				                    if(select count(*) from tWms_TaskManager where iMasterTypeId=1001 and iMasterId=@ZoneId and iPickPermission =0)>0
					                    begin
						                    insert into @CTE
						                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=1001 and iMasterId=@ZoneId and iPickPermission =0
					                    end
					                    else
					                    begin
						                    --checking for users in Area master... Getting all users with Zones Area.. 
						                    set @AreaId=(select iArea from vmWms_Zone where iMasterId=@ZoneId)
						                    if(select count(*) from tWms_TaskManager where iMasterTypeId=1000 and iMasterId=@AreaId and iPickPermission =0)>0
							                    begin
								                    insert into @CTE
								                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=1000 and iMasterId=@AreaId and iPickPermission =0
							                    end
							                    else
							                    begin
							                    --checking for users in Inventory tag master... 
								                    if(select count(*) from tWms_TaskManager where iMasterId=@InvTag and iPickPermission =0)>0
								                    begin
									                    insert into @CTE
									                    select iEmployeeId from tWms_TaskManager where iMasterId=@InvTag and iPickPermission =0
								                    end
							                    end
					                    end
			                    end
	                    end
	                    end
	                    else
	                    begin
	                    --checking for users in bin master with given bin id
	                    if(select count(*) from tWms_TaskManager where iMasterTypeId=12 and iMasterId=@iBinId and iPutPermission =0)>0
	                    begin
		                    insert into @CTE
		                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=12 and iMasterId=@iBinId and iPutPermission =0
	                    end
	                    else
	                    begin
		                    --checking for users in Rack master ... Getting all users with given bin rack
		                    set @RackId=(select iRack from vmCore_Bins where iMasterId=@iBinId  and iTreeId=0)
		                    if(select count(*) from tWms_TaskManager where iMasterTypeId=1003 and iMasterId=@RackId and iPutPermission =0)>0
			                    begin
				                    insert into @CTE
				                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=1003 and iMasterId=@RackId and iPutPermission =0
			                    end
			                    else
			                    begin
				                    --checking for users in Zone master... Getting all users with Racks zone
				                    set @ZoneId=(select iZone from vmWms_Rack where iMasterId=@RackId)
				                    if(select count(*) from tWms_TaskManager where iMasterTypeId=1001 and iMasterId=@ZoneId and iPutPermission =0)>0
					                    begin
						                    insert into @CTE
						                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=1001 and iMasterId=@ZoneId and iPutPermission =0
					                    end
					                    else
					                    begin
						                    --checking for users in Area master... Getting all users with all Areas..
						                    set @AreaId=(select iArea from vmWms_Zone where iMasterId=@ZoneId)
						                    if(select count(*) from tWms_TaskManager where iMasterTypeId=1000 and iMasterId=@AreaId and iPutPermission =0)>0
							                    begin
								                    insert into @CTE
								                    select iEmployeeId from tWms_TaskManager where iMasterTypeId=1000 and iMasterId=@AreaId and iPutPermission =0
							                    end
							                    else
							                    begin
								                    --checking for users in Inventory tag master... 							
								                    if(select count(*) from tWms_TaskManager where iMasterId=@InvTag and iPutPermission =0)>0
									                    begin
										                    insert into @CTE
										                    select iEmployeeId from tWms_TaskManager where iMasterId=@InvTag and iPutPermission =0
									                    end
								                    end
					                    end
			                    end
	                    end
	                    end

						--Added to get children of master if Employee group is selected.
						declare @TABLEEmployees table (iEmpId BigInt)		                                                            
						;With ret As(
						Select iMasterId,iParentId
						From	vmPay_Employee
						Where	iMasterId in (select iMasterId from @CTE)
						Union All
						Select	t.iMasterId,t.iParentId
						From  vmPay_Employee t INNER JOIN
						ret r ON t.iParentId = r.iMasterId
						)
                                                                
						Insert InTo @TABLEEmployees 
						Select  iMasterId From ret Order By iMasterId

						delete from @CTE
						insert into @CTE
						Select distinct iEmpId  from @TABLEEmployees	WHERE iEmpId > 0 and iEmpId not in (select iMasterId from vmPay_Employee where bGroup=1)						
						--End of code added 	
	
	                    return
                    end
            '
			exec (@varchar)

            end
            ", iYearId, ((int)ModulesImplemented.Wms).ToString());
        }
        #endregion fn_GetEmpIdsforBin

        /// <summary>
        /// Drops the storer-wise forecast procedure if it exists as a T-SQL or CLR procedure. The
        /// procedure name has no year suffix.
        /// </summary>
        public string IF_pWms_GetStoringCharges_StorerWiseForecast(int iYearId)
        {
            // The format text has no placeholder, so iYearId does not affect the result and every
            // call returns identical text.
            return string.Format(@"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[pWms_GetStoringCharges_StorerWiseForecast]') AND type in (N'P', N'PC'))
                    DROP PROCEDURE [dbo].[pWms_GetStoringCharges_StorerWiseForecast]", iYearId);
        }
    }
}
