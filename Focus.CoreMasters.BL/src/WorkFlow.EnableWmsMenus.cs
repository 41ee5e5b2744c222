/*
 * Switches one company over to warehouse management in a single pass. EnableWMS reads a workflow
 * XML and a master XML from the XMLFiles folder beside the assembly and imports both, then runs
 * table, bin, warehouse and carton updates, and inserts menus, rights and captions with raw SQL.
 * The bIs3PL flag picks 3PL.xml instead of WMSEnable.xml and adds a block of item-master fields,
 * tariff and billing menus, a storer tariff view and two SQL scripts. Order matters: a placeholder
 * v_BinByWarehouse view is created early and is replaced by the joined definition only after the
 * table and bin steps. Failures come back through the shared ref string strErrorMessage rather
 * than as exceptions.
 */
using System;
using System.Data;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;

using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;

using System.Data.SqlClient;
using Focus.Transactions.DataStructs;
using System.Net.NetworkInformation;
using Focus.Security.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.Transactions.BL;
using System.Linq;
using System.Data.Common;
using System.ServiceModel;
using System.Security.Cryptography;
using Focus.CoreTransaction.DataStructs;

namespace Focus.CoreMasters.BL
{
public partial class WorkFlow : IWorkFlow
{
    /// <summary>
    /// Returns nothing and does not throw for handled failures. strErrorMessage is passed by ref
    /// into most calls below and can be overwritten at each one, so after the method ends it holds
    /// only the last message written, or the message of the exception that ended the run. A caller
    /// that sees an empty string cannot tell which steps ran, because earlier messages may have
    /// been replaced.
    /// </summary>
    public void EnableWMS(int iCompanyId, ref string strErrorMessage, bool bIs3PL)
    {
        // The outer try covers every step. Any exception that is not caught by one of the two
        // inner view blocks skips all later steps. No transaction is opened here, so statements
        // that already ran stay applied.
        try
        {
            // This one instance handles the master import, the extra-field deletion, the caption
            // update and the master-link update in the first half. The 3PL block creates a
            // separate instance for its field creation.
            MasterCustomization objmasters = new MasterCustomization();
            // Starts at 0 and is passed by ref to ImportWorkFlow, which may change it. Its value
            // is not read again in this method.
            int iId = 0;

            #region ImportMasterExports
            // CodeBase is turned into an unescaped local file path, and its directory gives the
            // assembly's folder, where the XMLFiles subfolder is read from.
            Uri uri = new System.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            Assembly asmb = System.Reflection.Assembly.GetExecutingAssembly();
            string strfullpath = asmb.ToString();
            // The directory of the assembly's local path, with a separator added. For an assembly
            // in a folder named bin, every XML below is read from bin + separator + "XMLFiles/".
            string strpath = System.IO.Path.GetDirectoryName(uri.LocalPath) + System.IO.Path.DirectorySeparatorChar;
            strpath += @"XMLFiles/";
            // Deserializes WMSWorkFlowSetting.xml into an array of WorkFlowInfo. A read or parse
            // problem is reported through strErrorMessage, not thrown here, and the result is
            // passed to ImportWorkFlow unchecked.
            WorkFlowInfo[] XmlData = (WorkFlowInfo[])XMLDeSerializer<WorkFlowInfo[]>(strpath + "WMSWorkFlowSetting" + ".xml", ref strErrorMessage);

            // Imports the workflow definitions before any master changes are made.
            ImportWorkFlow(XmlData, iCompanyId, ref iId, ref strErrorMessage);
            //Disable MasterLink- Exclude bInt level
            objmasters.DeleteExtraFieldByName(12, new string[] { "iBInLevel" }, iCompanyId, ref strErrorMessage);

            #region View v_BinByWarehouse-DBView(InventoryDaybookpage refresh)
            // This inner try means a failure to drop or create the placeholder view only records a
            // message, and the enable process continues.
            try
            {
                string strQuery = "";
                // Opens a dedicated connection, which the using block disposes. Both the DROP and
                // the CREATE commands are bound to it explicitly, because GetSqlStringCommand only
                // builds the command.
                using (DbConnection myDbConnection = m_db.CreateConnection())
                {
                    myDbConnection.Open();
                    // Dropping the view only when sys.views lists it lets the CREATE that follows
                    // succeed on a database where the view already exists, for example on a rerun.
                    strQuery = System.String.Format(@"IF EXISTS(SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'v_BinByWarehouse'))
                        DROP VIEW v_BinByWarehouse");
                    DbCommand cmd = m_db.GetSqlStringCommand(strQuery);
                    cmd.Connection = myDbConnection;
                    cmd.ExecuteNonQuery();


                    // Placeholder definition: a single constant row (0, '', '', 0) with the same
                    // four columns as the real view. Anything that reads v_BinByWarehouse
                    // therefore finds it with the expected shape before the WMS tables it will
                    // join are prepared.
                    strQuery = System.String.Format(@"
                                CREATE VIEW v_BinByWarehouse
                                AS
                                SELECT        0 iMasterId, '' sName, '' sCode, 0 AS iWarehouseId");
                    cmd = m_db.GetSqlStringCommand(strQuery);
                    cmd.Connection = myDbConnection;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Replaces whatever strErrorMessage held with a fixed text. The exception detail
                // is not kept.
                strErrorMessage = @"Error while View Creation v_BinByWarehouse";
            }
            #endregion

            // Chooses the master XML by flag. bIs3PL true reads 3PL.xml, false reads
            // WMSEnable.xml, both from the same XMLFiles folder.
            MasterImportExportData XmlData1 = (MasterImportExportData)XMLDeSerializer<MasterImportExportData>(strpath + ((bIs3PL)? "3PL" : "WMSEnable") + ".xml", ref strErrorMessage);

            // Imports the masters and their definitions from the deserialized XML for this
            // company. The numeric arguments are passed as fixed constants on every run.
            objmasters.ImportComplateMasters(XmlData1, 1, 0, 0, iCompanyId, 0, ref strErrorMessage);

            // Runs after the import so the internal standard field captions are updated on the
            // masters the import just brought in.
            objmasters.UpdateInternalStandardFieldsCaptions(iCompanyId, ref strErrorMessage);

            #endregion

            #region UpdateMasterLinkonPreferanceChangeInternal
            // Part of the same chain of master setup: it runs after the import and caption update
            // and before the table creation step.
            objmasters.UpdateMasterLinkonPreferanceChangeInternal(1000, 0, 1, "iInvTag", false, iCompanyId, ref strErrorMessage); // ADD InvTag field in WHM on Company iInvTag change Preferance action
            #endregion
            // The WMS tables are prepared here. This must come before the bin updates and before
            // the real v_BinByWarehouse definition below, which joins muWms_Area, muWms_Zone,
            // muWms_Rack and muCore_Bins.
            TableCreationonEnableWMS(iCompanyId, ref strErrorMessage);
            // The EnableWMS.txt log entries bracket the two bin-master updates, so a run that
            // stops inside one of them leaves a "started" entry without its matching "ended"
            // entry.
            Focus.Common.DataStructs.FConvert.LogFile("EnableWMS.txt", "UpdateBinMasterWithDimensionTab started");
            // The first of the two bin-master updates. It takes the same shared error string and
            // company id as the other steps.
            UpdateBinMasterOnEnableWMS(ref strErrorMessage, iCompanyId);
            Focus.Common.DataStructs.FConvert.LogFile("EnableWMS.txt", "UpdateBinMasterOnEnableWMS ended");
            Focus.Common.DataStructs.FConvert.LogFile("EnableWMS.txt", "UpdateBinMasterWithDimensionTab started");
            // Runs after UpdateBinMasterOnEnableWMS, as the log entries around the two calls
            // record.
            UpdateBinMasterWithDimensionTab(ref strErrorMessage, iCompanyId);
            Focus.Common.DataStructs.FConvert.LogFile("EnableWMS.txt", "UpdateBinMasterWithDimensionTab ended");

            #region View v_BinByWarehouse
            // Same pattern as the placeholder block: a failure here records a fixed message and
            // the method goes on to the warehouse and carton updates.
            try
            {
                string strQuery = "";
                // A fresh connection, separate from the first view block. It is disposed at the
                // end of the using block.
                using (DbConnection myDbConnection = m_db.CreateConnection())
                {
                    myDbConnection.Open();
                    // Drops the placeholder created earlier so that CREATE VIEW can run again
                    // under the same name.
                    strQuery = System.String.Format(@"IF EXISTS(SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'v_BinByWarehouse'))
                        DROP VIEW v_BinByWarehouse");
                    DbCommand cmd = m_db.GetSqlStringCommand(strQuery);
                    cmd.Connection = myDbConnection;
                    cmd.ExecuteNonQuery();


                    // The real view walks each bin to its rack via muCore_Bins.iRack, the rack to
                    // its zone, and the zone to its area, and exposes the area's iInvTag as
                    // iWarehouseId. Only rows with muCore_Bins.iType = 1 are kept. For example, a
                    // type-1 bin in a rack whose zone lies in an area with iInvTag 5 appears with
                    // iWarehouseId 5. Bins missing any link in that chain drop out because every
                    // join is inner.
                    strQuery = System.String.Format(@"CREATE VIEW v_BinByWarehouse
                        AS
                        SELECT        dbo.mCore_Bins.iMasterId, dbo.mCore_Bins.sName, dbo.mCore_Bins.sCode, dbo.muWms_Area.iInvTag AS iWarehouseId
                        FROM            dbo.muWms_Zone INNER JOIN
                        dbo.muWms_Area ON dbo.muWms_Zone.iArea = dbo.muWms_Area.iMasterId INNER JOIN
                        dbo.mCore_Bins INNER JOIN
                        dbo.muWms_Rack INNER JOIN
                        dbo.muCore_Bins ON dbo.muWms_Rack.iMasterId = dbo.muCore_Bins.iRack ON dbo.mCore_Bins.iMasterId = dbo.muCore_Bins.iMasterId ON dbo.muWms_Zone.iMasterId = dbo.muWms_Rack.iZone
						where muCore_Bins.iType=1

                    ");
                    cmd = m_db.GetSqlStringCommand(strQuery);
                    cmd.Connection = myDbConnection;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Same fixed message as the placeholder block, so a caller cannot tell from the
                // text which of the two view steps failed.
                strErrorMessage = @"Error while View Creation v_BinByWarehouse";
            }
            #endregion

            // Runs after the joined view exists, followed by the carton master update.
            UpdateWarehouseMasteronEnableWMS(ref strErrorMessage, iCompanyId);//WAREHOUSE MASTER ON ENABLE WMS
            // Both master updates take the same shared error string and company id and are not
            // wrapped in their own try, so an exception in either one skips all menu creation
            // below.
            UpdateCartonMasterOnEnableWMS(ref strErrorMessage, iCompanyId) ;//CARTON MASTERS CHANGES BASED ON CLIENT REQUIREMENT

            #region Cycle Count MenuUpdation & Mobile Fields setting
              // strSQL is reused for every SQL batch that follows, including the 3PL ones.
              string strSQL = "";

               // The Reports group is created only when no mnuGrpWMSReports row exists, which
               // keeps a rerun from duplicating it. The new group id is one above the highest menu
               // id from 2001 to 2999, for example 2050 when 2049 is the highest. It sits under
               // parent 234 at index 20. The Cycle Count Report uses the fixed id 694 under the
               // new group and gets right 1 and a language-0 caption.
               strSQL = @"
                IF NOT EXISTS (Select iMenuId from mCore_Menu where sMenuName='mnuGrpWMSReports')
                BEGIN 
                    declare @iMenuId int , @iMenuGroupId int                
                    select @iMenuId=max(iMenuId)+1 from mCore_Menu where iMenuId between 2001 and 2999
                    Insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility,bAddSeperator, sURL, iType, iTypeId, bGroup,bAddIcon,bAddDesc)
                    values(@iMenuId, 'mnuGrpWMSReports', 'Reports',20,'',234,0,null,'',23,0,1,null,null)
                    insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values(@iMenuId,1)
                    insert into cCore_MenuLanguages values(@iMenuId,0,'Reports')

                    Set @iMenuGroupId =  @iMenuId 
                    select @iMenuId=694--max(iMenuId)+1 from mCore_Menu where iMenuId between 2001 and 2999
                    Insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility,bAddSeperator, sURL, iType, iTypeId, bGroup,bAddIcon,bAddDesc)
                    values(@iMenuId, 'mnuCycleCountReport', 'Cycle Count Report',0,'',@iMenuGroupId,0,null,'',5,@iMenuId,0,null,null)
                    insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values(@iMenuId,1)                    
                    insert into cCore_MenuLanguages values(@iMenuId,0,'Cycle Count Report') 
                END ";
                 
               // The batch is sent as plain text with no parameters. Its IF NOT EXISTS guard makes
               // this step safe to repeat.
               m_db.ExecuteNonQuery(CommandType.Text, strSQL);



                // Unlike the batch above, this one has no guard on mnuWMSMobileFieldsSetting, so
                // each execution inserts another row if the conditions inside hold.
                strSQL = "";
                // Takes the next free id in 2001 to 2999 and appends the entry after the last
                // child of mnuSettings. If that range is empty, or mnuSettings does not exist, the
                // max() returns NULL, "NULL > 0" is not true, and nothing is inserted. The entry
                // gets rights 1, 2, 3 and 6, and one caption row for every language listed in
                // cCore_LanguageSupported.
                strSQL=@"declare @iMenuId int
                select @iMenuId=max(iMenuId)+1 from mCore_Menu where iMenuId between 2001 and 2999
			    --print @iMenuId
			    if @iMenuId>0
			    begin
				    declare @iMenuGroup int 
				    declare @MenuIndex int 
				    select @iMenuGroup=iMenuId from mCore_Menu where sMenuName='mnuSettings'
				    select @MenuIndex=max(iMenuIndex)+1 from mCore_Menu where iMenuGroupId=@iMenuGroup
				    if @MenuIndex>0
				    begin
				    --WMS Mobile Fields Setting 
					    Insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility,bAddSeperator, sURL, iType, iTypeId, bGroup,bAddIcon,bAddDesc)
					    values(@iMenuId, 'mnuWMSMobileFieldsSetting', 'WMS Mobile Fields Setting',@MenuIndex,'',@iMenuGroup,0,null,'',23,27,0,null,null)
					    insert into mSec_MenuSpecificRights values (@iMenuId,1)
					    insert into mSec_MenuSpecificRights values (@iMenuId,2)
					    insert into mSec_MenuSpecificRights values (@iMenuId,3)
					    insert into mSec_MenuSpecificRights values (@iMenuId,6)

                        insert into  cCore_MenuLanguages
			            select @iMenuId,iLanguageId,'WMS Mobile Fields Setting' from cCore_LanguageSupported
				    end
			    end";

                // Must run after the Reports group batch, because both draw ids from the same 2001
                // to 2999 range and this one takes the next id above the group that batch may have
                // just created.
                m_db.ExecuteNonQuery(CommandType.Text, strSQL);
                // Report menus that only 3PL companies get. They are attached under the Reports
                // group created or found above.
                if (bIs3PL)
                {
                    // The whole batch is guarded only by the first report,
                    // mnuWMSSKUwiseInvTransReport. If that row exists, none of the ten are
                    // inserted. The parent is looked up by the name mnuGrpWMSReports. Ids are
                    // fixed (691, 693, 695 to 699, 701, 702, 704), each with iTypeId equal to its
                    // own id and indexes 1 to 10 after the Cycle Count Report at 0. Only right 1
                    // and a language-0 caption are added for each.
                    strSQL = @"
                    IF NOT EXISTS (Select iMenuId from mCore_Menu where sMenuName='mnuWMSSKUwiseInvTransReport')
                    BEGIN 
                        declare @iMenuGroupId int                
                        select @iMenuGroupId=(Select iMenuId from mCore_Menu where sMenuName='mnuGrpWMSReports')                    

                        insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
					    values(691,'mnuWMSSKUwiseInvTransReport','Inventory Transaction Report',1,'',@iMenuGroupId,0,'',5,691,0)
					    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(691,1)
					    insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (691, 0, 'Inventory Transaction Report')

					    insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
					    values(697,'mnuWMSInventoryBalReport','Inventory Balance Report',2,'',@iMenuGroupId,0,'',5,697,0)
					    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(697,1)
					    insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (697, 0, 'Inventory Balance Report')

					    insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
					    values(695,'mnuWMSBinOccupancyReport','Bin Occupancy Report',3,'',@iMenuGroupId,0,'',5,695,0)
					    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(695,1)
					    insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (695, 0, 'Bin Occupancy Report')
												                    
					    insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
					    values(693,'mnuWMSExpiryDateReport','Expiry Date Report',4,'',@iMenuGroupId,0,'',5,693,0)
					    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(693,1)
					    insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (693, 0, 'Expiry Date Report')

					    insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
					    values(696,'mnuWMSPendingAllReport','Pending Allocations Report',5,'',@iMenuGroupId,0,'',5,696,0)
					    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(696,1)
					    insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (696, 0, 'Pending Allocations Report')

					    insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
					    values(698,'mnuWMSEmptyLocReport','Empty Locations Report',6,'',@iMenuGroupId,0,'',5,698,0)
					    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(698,1)
					    insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (698, 0, 'Empty Locations Report')

                        insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                        values(699,'mnnuWMSBillingSchReport','Billing Schedule Report',7,'',@iMenuGroupId,0,'',5,699,0)
                        insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(699,1)
                        insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (699, 0, 'Billing Schedule Report')

                        insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                        values(701,'mnnuWMSBillingSKUBatchwiseRep','Billing Item Batch wise',8,'',@iMenuGroupId,0,'',5,701,0)
                        insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(701,1)
                        insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (701, 0, 'Billing Item Batch wise')

                        insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                        values(702,'mnnuWMSBillingShortDate','Short Date Report',9,'',@iMenuGroupId,0,'',5,702,0)
                        insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(702,1)
                        insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (702, 0, 'Short Date Report')

                        insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                        values(704,'mnnuWMSBillingForecastReport','Billing Forecast Report',10,'',@iMenuGroupId,0,'',5,704,0)
                        insert into mSec_MenuSpecificRights (iMenuId, iActionId) values(704,1)
                        insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (704, 0, 'Billing Forecast Report')

                    END ";

                    // Runs after the batch at 142, whose Reports group it relies on for
                    // @iMenuGroupId.
                    m_db.ExecuteNonQuery(CommandType.Text, strSQL);
                }
                #endregion

                #region [Items3PL]

                // Everything in this block runs only for 3PL. It is not wrapped in an inner try,
                // so any exception here ends the method through the outer catch.
                if (bIs3PL)
                {
                    //Itemmaster Changes
                    UpdateItemMasterOnEnableWMS(ref strErrorMessage, iCompanyId);
                    // Runs right after the item-master update and before the Storer and Service
                    // type fields are added to master type 2.
                    UpdateMasterWithTariffGrid(ref strErrorMessage, iCompanyId);
                    // Master type 2 is the target for both extra fields below and for
                    // pCore_CreateInternalViews.
                    int iMasterId = 2;
                    // A second MasterCustomization instance, used only for the two SaveExtraField
                    // calls.
                    MasterCustomization objMasterCustomization = new MasterCustomization();

                    //Add Storer field on Itermaster

                    string strQuery = System.String.Format("select top 1 iTabId from cCore_MasterTabs where iMasterId =" + iMasterId + "");
                    // Picks any one tab of master 2, since there is no ORDER BY. If master 2 has
                    // no tab, ExecuteScalar returns null, Convert.ToInt32 turns it into 0, and
                    // both fields are saved with TabId 0.
                    DbCommand objQueryCmd = m_db.GetSqlStringCommand(strQuery);
                    int iTabid = Convert.ToInt32(m_db.ExecuteScalar(objQueryCmd));

                    // Finds the master type id of the WMS Storer master so the new item field can
                    // link to it. If no such master exists, the same null-to-0 conversion gives
                    // LinkMasterId 0.
                    strQuery = System.String.Format("select iMasterTypeId from cCore_MasterDef where sMasterName='Storer' and sModule='Wms'");
                    objQueryCmd = m_db.GetSqlStringCommand(strQuery);
                    int iLinkMasterId = Convert.ToInt32(m_db.ExecuteScalar(objQueryCmd));

                    // Defines iStorer as a default field captioned "Storer" that links to the
                    // Storer master, with iMasterId, sName, sCode and sPrefix listed as its
                    // mandatory fields.
                    AddField objAddField = new AddField { MasterTypeId = iMasterId, TabId = iTabid, FieldsDetails = new Focus.Masters.DataStructs.Fields { DataTypeId = 12, DisplayControlId = 4, FieldCaption = "Storer", FieldName = "iStorer", IsDefault = true, LinkMasterId = iLinkMasterId, MandatoryFields = "iMasterId,sName,sCode,sPrefix" } };
                    // Saves the field for this company. Any error text comes back in the shared
                    // strErrorMessage.
                    objMasterCustomization.SaveExtraField(objAddField, ref strErrorMessage, iCompanyId, false);

                    // strErrorMessage is shared, so this test also reacts to text left by earlier
                    // steps, not only to this save. A message containing "While saving the fields"
                    // is kept as it is, and any other non-empty message is replaced with the
                    // generic Storer text.
                    if (strErrorMessage.Length > 0 && !strErrorMessage.Contains("While saving the fields"))
                    {
                        strErrorMessage = @"Error while Field Creation Storer Field";
                    }

                    //Servicetype field is needed for itemmaster screen

                    objAddField = new AddField { MasterTypeId = iMasterId, TabId = iTabid, FieldsDetails = new Focus.Masters.DataStructs.Fields { DataTypeId = 9, DisplayControlId = 2, FieldCaption = "Service type", FieldName = "iServicetype", IsDefault = true, MaxSize = 6, IsHidden = true, DefaultValue = "0,None,1,Inward,2,outward" } };
                    // Service type is a hidden default field with MaxSize 6. Its DefaultValue
                    // lists value and label pairs: 0 None, 1 Inward, 2 outward. The final argument
                    // is true here, where the Storer save passed false.
                    objMasterCustomization.SaveExtraField(objAddField, ref strErrorMessage, iCompanyId, true);

                    // Same filter as for Storer. Because the string is shared, a generic Storer
                    // message set above also passes this test and is then overwritten with the
                    // Service Type text.
                    if (strErrorMessage.Length > 0 && !strErrorMessage.Contains("While saving the fields"))
                    {
                        strErrorMessage = @"Error while Field Creation Service Type Field";
                    }
                    strSQL = "";
                    DbCommand cmd;
                    // Calls pCore_CreateInternalViews for master type 2, only after both extra
                    // fields have been saved to that master.
                    strSQL = System.String.Format("exec pCore_CreateInternalViews 2");
                    cmd = m_db.GetSqlStringCommand(strSQL);
                    m_db.ExecuteNonQuery(cmd);

                    #region Tariff menu for Billing 

                    // Reads the highest menu id in 2001 to 2999 once, after all the earlier
                    // inserts in that range, then counts upward from it for each new menu. For
                    // example, with a highest id of 2100: Tariff 2101, Itemwise Tariff 2102,
                    // Strategy 2103, Charge Voucher 2104, Misc Charge Voucher 2105, Billing group
                    // 2106, mnuBilling 2107, Raise RTS 2108, Generate Pick List 2109. If the range
                    // were empty, the DBNull result would make Convert.ToInt32 throw, ending the
                    // block.
                    int imaxMenuId = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, System.String.Format("select max(iMenuId) from mCore_Menu  with (ReadUncommitted) where iMenuId between 2001 and 2999")));
                    // Takes one language row with no ORDER BY. Every caption in this block is
                    // written for that single language only, unlike the Mobile Fields Setting
                    // menu, which covers every supported language.
                    int iLanguageId = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, "select top 1 iLanguageId from cCore_LanguageSupported with (ReadUncommitted) "));
                    imaxMenuId = imaxMenuId + 1;
                    // Tariff sits under parent 234 at index 14. The following entries use indexes
                    // 15 to 19 under the same parent. It gets rights 1, 2, 3, 6, 11 and 75. None
                    // of these inserts check whether the name already exists.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuTariff','Tariff',14,'',234,0,'',23,17,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},2)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0}, 3)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0}, 6)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},11)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", imaxMenuId));


                    // The caption is formatted into a quoted literal. This is only valid because
                    // every caption passed in this block is a fixed text without a quote
                    // character.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Tariff"));
                    imaxMenuId = imaxMenuId + 1;
                    // Itemwise Tariff is at index 15 and gets rights 1, 11 and 75 only.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"Insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility,bAddSeperator, sURL, iType, iTypeId, bGroup,bAddIcon,bAddDesc)
                                                        values({0}, 'mnuItemwisetariff', 'Itemwise Tariff',15,'',234,0,null,'',23,18,0,null,null)
                                                        insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values({0},1)
                                                        insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values({0},11)
                                                        insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values({0},75) ", imaxMenuId)); 
                    

                    // Each caption insert follows its menu insert and uses the same imaxMenuId
                    // before the counter moves on.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Itemwise Tariff"));

                    imaxMenuId = imaxMenuId + 1;
                    // Strategy is at index 16 and gets the same three rights as Itemwise Tariff.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"Insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility,bAddSeperator, sURL, iType, iTypeId, bGroup,bAddIcon,bAddDesc)
                                                        values({0}, 'mnuStrategy', 'Strategy',16,'',234,0,null,'',23,19,0,null,null)
                                                        insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values({0},1)
                                                        insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values({0},11)
                                                        insert into mSec_MenuSpecificRights  (iMenuId,iActionId) values({0},75) ", imaxMenuId));


                    // The counter is advanced right after this caption, before the Charge Voucher
                    // menu is built.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Strategy"));
 
                    imaxMenuId = imaxMenuId + 1;
                    // Charge Voucher is at index 17 and gets the same six rights as Tariff.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuChargeVoucher','Charge Voucher',17,'',234,0,'',23,20,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},2)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0}, 3)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0}, 6)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},11)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", imaxMenuId));


                    // Written in the same single language as the other captions in this block.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Charge Voucher"));
                    imaxMenuId = imaxMenuId + 1;
                    // Miscellaneous Charge Voucher is at index 18 and gets the same six rights as
                    // Tariff and Charge Voucher.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuMiscChargeVoucher','Miscellaneous Charge Voucher',18,'',234,0,'',23,21,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},2)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0}, 3)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0}, 6)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},11)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", imaxMenuId));

                    // Caption for the Miscellaneous Charge Voucher, using the id still held in
                    // imaxMenuId.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Miscellaneous Charge Voucher"));

                    #region Billing menu
                    imaxMenuId = imaxMenuId + 1;
                    // The Billing group row has bGroup = 1 and iTypeId 0 at index 19 under parent
                    // 234. It gets only right 1, like the Reports group.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuGrpBilling','Billing',19,'',234,0,'',23,0,1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", imaxMenuId));


                    // Caption for the Billing group, written before its id is saved for the child
                    // entries.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Billing"));

                    // Keeps the Billing group id so that mnuBilling and the two Billing reports
                    // can be attached beneath it after the counter moves on.
                    int iCloayMenuId = imaxMenuId;

                    imaxMenuId = imaxMenuId + 1;
                    // mnuBilling is the first child of the Billing group, at index 0, and gets
                    // rights 1, 11 and 75.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuBilling','Billing',0,'',{1},0,'',23,23,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},11)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", imaxMenuId, iCloayMenuId));


                    // The child mnuBilling gets the same caption "Billing" as its parent group.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",  imaxMenuId, iLanguageId, "Billing"));

                    // The two Billing reports use fixed ids 676 and 687, not the counter, so
                    // imaxMenuId does not advance for them. As with the other reports, their type
                    // is 5 with iTypeId equal to their own id.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnnuWMSBillingRep','Billing Report',1,'',{1},0,'',5,676,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", 676, iCloayMenuId));


                    // The caption uses the fixed id 676, matching the menu row above.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", 676, iLanguageId, "Billing Report"));

                    // Billing Report Item wise is at index 2 under the Billing group.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnnuWMSBillingRepSKUWise','Billing Report Item wise',2,'',{1},0,'',5,687,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", 687, iCloayMenuId));


                    // The caption uses the fixed id 687, matching the menu row above.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", 687, iLanguageId, "Billing Report Item wise"));
                    #endregion

                    //mnuReturns
                    imaxMenuId = imaxMenuId + 1;

                    // Raise RTS takes the next counter id but is attached to the fixed parent 2049
                    // at index 1, with right 1 only.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuRaiseRTS','Raise RTS',1,'',2049,0,'',23,25,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", imaxMenuId));


                    // Caption for Raise RTS in the single language read at the start of the block.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Raise RTS"));

                    //GeneratePickList menu
                    imaxMenuId = imaxMenuId + 1;

                    // Generate Pick List takes the next counter id under the fixed parent 2069 at
                    // index 0, with right 1 only.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuGeneratePickList','Generate Pick List',0,'',2069,0,'',23,24,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", imaxMenuId));


                    // This is the last id drawn from the counter in this block.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", imaxMenuId, iLanguageId, "Generate Pick List"));
                    // Two steps on master 12 run in one batch. First, the iCapacity field is
                    // renamed Capacity with data type 6 and size 6 through
                    // pCore_UpdateMasterField. Then iRack is added to the 'Rack Column Const'
                    // unique constraint. The NOT EXISTS test keeps a rerun from adding the
                    // constraint field twice.
                    m_db.ExecuteNonQuery(CommandType.Text, System.String.Format(@"DECLARE @iFieldId int
                    select	@iFieldId = iFieldId from vmuCore_MasterFields where iMasterId =12 and sFieldName ='iCapacity'--Bin iCapacity field

                    EXEC	[dbo].[pCore_UpdateMasterField]
		                    @iFieldId = @iFieldId OUTPUT,
		                    @sCaption = N'Capacity',
		                    @sAlias = N'Capacity',
		                    @iDataTypeId = 6,
		                    @iMaxSize = 6
                    --iRack added to Rack Column Const
                    declare @iConstrainst int
                    select @iConstrainst=iConstraintId from cCore_UniqueConstraints where sConstraintName='Rack Column Const' and iMasterTypeId=12
                    declare @iFieldId1 int
                    select @iFieldId1=iFieldId from vmuCore_MasterFields where iMasterId=12 and sFieldName='iRack'
                    if not exists (select * from cCore_ConstraintsFields  where iConstraintId = @iConstrainst and iFieldId = @iFieldId1)
                    begin
                    insert into cCore_ConstraintsFields values(@iConstrainst,@iFieldId1)
                    end     
                    "));

                    strSQL = "";
                    cmd = null;
                    // The view maps each storer, through iMasterId, to the tariff ids and codes in
                    // its tariff detail rows. CREATE VIEW has no existence check, so if the view
                    // is already there the exception reaches the outer catch and the two function
                    // scripts below are skipped.
                    strSQL = System.String.Format(@"Create View vmWms_StorerTariff
                                                as
                                                    select  mWms_Tariff.iId, sCode,iMasterId iStorerId from muWms_Storer_Tariff_Details  
                                                    inner join mWms_Tariff on muWms_Storer_Tariff_Details.iTariffCode=mWms_Tariff.iId");
                    cmd = m_db.GetSqlStringCommand(strSQL);
                    // Runs the DDL through ExecuteScalar and ignores the result.
                    m_db.ExecuteScalar(cmd);

                    // Bin Utility Functions  
                    m_db.ExecuteNonQuery(CommandType.Text, IF_fn_GetStrategyBinsForStorer());
                    // Each helper returns SQL text that is run as its own batch. The IF_ script
                    // runs first, then the script for fn_GetStrategyBinsForStorer.
                    m_db.ExecuteNonQuery(CommandType.Text, fn_GetStrategyBinsForStorer());
                    #endregion
                }
                #endregion

            }
        catch (Exception ex)
        {
                // Replaces any earlier message with the exception text. Steps that completed
                // before the failure are not undone.
                strErrorMessage = ex.Message;                
            }
        }
    }
}
