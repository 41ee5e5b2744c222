/*
 * Imports master definitions and their parts into a company database. ImportComplateMasters is the
 * main path: it loads the existing masters and view masters, then CreateOrModifyMasters runs a
 * fixed chain of create steps on one connection and transaction, committing only when every step
 * succeeds and rolling back at the first failure; views, authorization flows and master data
 * generation follow when the input or OldCompanyID calls for them. The other public methods handle
 * single items: a Wms unique constraint, one field read from a bundled XML file, an other-master
 * definition, and resolving field ids by name for rules and constraints. The methods share the
 * instance fields m_db, m_dbCon and m_Trans, and several create m_db only when it is still null,
 * so one call's database choice carries into later calls. Most errors travel back through a ref
 * string together with a 0 or false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Data;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using System.Data.Common;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using System.Data.SqlClient;
using Focus.Common.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;


namespace Focus.Masters.BL
{
    /// <summary>
    /// This class is used to do perform Master Customization Tasks
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// New Method: This function is used to import unique constraints
        /// </summary>
        /// <param name="ConstraintName">Name of the constraint</param>
        /// <param name="FieldName">Fields which should be added in the given index</param>
        /// <param name="MasterName">Masterdef Name</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="strErr">Error Message</param>
        /// <returns>True if success, False otherwise</returns>
        public bool ImportWmsUniqueConstraint(string ConstraintName,string FieldName,string MasterName,int iCompanyId, ref string strErr)
        {
            // Binds the shared m_db to this company's database; GetFieldIdByNameForConstraints,
            // called below, then reuses it because it is no longer null.
            m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand objCmd;
            string sRes = string.Empty;
            int iMasterID = 0;
            string sCmdTxt = string.Empty;
            // Collects one constraint entry per row returned by the tab and table query below.
            List<UniqueConstraints> arrUniqueConstraints = new List<UniqueConstraints>();
            UniqueConstraints uniqueConst = null;

            try
            {
                using (m_dbCon = m_db.CreateConnection())
                {
                    m_dbCon.Open();

                    // Finds the type id of the master in the Wms module with this name.
                    sCmdTxt = "select iMasterTypeId from cCore_MasterDef with (readuncommitted) where sModule='Wms' and sMasterName=@sMasterName";
                    objCmd = m_db.GetSqlStringCommand(sCmdTxt);
                    m_db.AddInParameter(objCmd, "@sMasterName", DbType.String, MasterName ?? string.Empty);

                   // A DBNull result is mapped to 0, and Convert.ToInt32 also turns a null result
                   // (no matching row) into 0, so iMasterID is 0 when the master is not found.
                   iMasterID = Convert.ToInt32(m_db.ExecuteScalar(objCmd) == DBNull.Value ? 0 :m_db.ExecuteScalar(objCmd));
                  //To get Tab and Table info
                   sCmdTxt = string.Format(@"if not exists(select iConstraintId from cCore_UniqueConstraints with (readuncommitted) where iMasterTypeId ={0} and sConstraintName=@sConstraintName)
                                        begin
                                        select MT.iTabId,iTableId,bTableType,bMainTable from cCore_MasterTabs  Tab with (readuncommitted)  inner join cCore_MasterTables  MT with (readuncommitted) 
                                        on MT.iTabId=Tab.iTabId
                                        inner join cCore_MasterDef MD with (readuncommitted)  on MD.iMasterTypeId=Tab.iMasterId
                                        where MD.iMasterTypeId={0} and MD.sModule='Wms' and Tab.sTabName='tp_General' and  MT.bMainTable=0
                                        end", iMasterID);
                   // The batch returns rows only when no constraint with this name exists yet for
                   // the master; it then lists the tables of the tp_General tab with bMainTable=0.
                   // So an already existing constraint yields no rows, the list stays empty and
                   // nothing is saved.
                   objCmd = m_db.GetSqlStringCommand(sCmdTxt);
                   m_db.AddInParameter(objCmd, "@sConstraintName", DbType.String, ConstraintName ?? string.Empty);

                   // Each row read here becomes one constraint entry, all sharing the same name
                   // and field list.
                   IDataReader objReader = m_db.ExecuteReader(objCmd);
                   while (objReader.Read())
                   {
                       uniqueConst = new UniqueConstraints();
                       // Every entry starts with constraint id 0, as it comes from the import
                       // rather than from a stored constraint.
                       uniqueConst.ConstraintId = 0;
                       uniqueConst.ConstraintName = ConstraintName;
                       // A DBNull flag is read as 0, which converts to false.
                       uniqueConst.IsMainTable = Convert.ToBoolean(objReader["bMainTable"] == DBNull.Value ? 0 : objReader["bMainTable"]);
                       uniqueConst.TabId = Convert.ToInt32(objReader["iTabId"]);
                       uniqueConst.TableType = Convert.ToByte(objReader["bTableType"] == DBNull.Value ? 0 : objReader["bTableType"]);
                       // The field lookup runs once per row but depends only on FieldName and
                       // iMasterID, so each entry gets an equal field list; the lookup returns
                       // null if its query throws and an empty array if no field matches.
                       uniqueConst.ConstraintFields = GetFieldIdByNameForConstraints(FieldName, iMasterID, iCompanyId);
                       arrUniqueConstraints.Add(uniqueConst);
                   }
                }

                // Only the first entry's field list is checked; when it is null the save is
                // skipped and strErr is left unchanged.
                if (arrUniqueConstraints != null && arrUniqueConstraints.Count > 0)
                {
                    if(arrUniqueConstraints[0].ConstraintFields != null)
                    {
                        int iRes = AddUniqueConstraints(arrUniqueConstraints.ToArray(), iMasterID, ref sRes);
                        // strErr is set only when AddUniqueConstraints returns 0 together with a
                        // message; the method still returns true in that case, so callers must
                        // inspect strErr to see a failed save.
                        if (sRes.Length > 0 && iRes == 0)
                            strErr = sRes;
                    }
                }
                return true;

            }
            catch (Exception ex)
            {
                // Any exception, including a failed connection or query, is reported through
                // strErr with a false result.
                strErr = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// new method: to set rule id
        /// </summary>
        /// <param name="objRules"></param>
        /// <param name="conditionIds"></param>
        public void SetRuleid(Rules objRules, List<int> RuleConditionIds, int RuleId, int MasterTypeId, int iCompanyId)
        {
            // With a positive RuleId each body entry takes the condition id at the same position
            // in RuleConditionIds; RuleId 0 takes the second branch, and a negative RuleId or a
            // null objRules leaves the rule untouched.
            if (objRules != null && RuleId > 0)
            {
                string sRes = string.Empty;
                string sCmdTxt = string.Empty;
                int MasterId=0;
                // The rule's own id is cleared here in both branches; the positive RuleId argument
                // only selects this branch and is not stored.
                objRules.RuleId = 0;

                // RuleConditionIds is read before anything else, so a null list throws here; it
                // may be shorter than the body, as the example below shows.
                int n = RuleConditionIds.Count;
                if (objRules.RuleBody != null)
                {
                    for (int i = 0; i < objRules.RuleBody.Length; i++)
                    {
                        // Example with 3 body entries and 1 supplied id: entry 0 gets that id,
                        // and entries 1 and 2 are set to 0.
                        if(i < n)
                        {
                            objRules.RuleBody[i].RuleConditionId = RuleConditionIds[i];
                        }
                        else
                        {
                            objRules.RuleBody[i].RuleConditionId = 0;
                        }

                        // Conditions name their field through FieldIdName; each name is resolved
                        // to a field id of the master given by MasterTypeId, and a failed lookup
                        // stores 0.
                        if ((objRules.RuleBody[i].RuleCondition != null) && (objRules.RuleBody[i].RuleCondition.Length != 0))
                        {
                            for (int j = 0; j < objRules.RuleBody[i].RuleCondition.Length; j++)
                            {
                                objRules.RuleBody[i].RuleCondition[j].FieldId = GetFieldIdByName(objRules.RuleBody[i].RuleCondition[j].FieldIdName, MasterTypeId, iCompanyId);
                                // The condition's RuleCondtionId is cleared along with the field
                                // id being replaced.
                                objRules.RuleBody[i].RuleCondition[j].RuleCondtionId = 0;
                            }
                        }

                        // Formatting entries name their field through FieldName rather than
                        // FieldIdName, but are resolved and cleared the same way.
                        if ((objRules.RuleBody[i].RuleFormatting != null) && (objRules.RuleBody[i].RuleFormatting.Length != 0))
                        {
                            for (int k = 0; k < objRules.RuleBody[i].RuleFormatting.Length; k++)
                            {
                                objRules.RuleBody[i].RuleFormatting[k].FieldId = GetFieldIdByName(objRules.RuleBody[i].RuleFormatting[k].FieldName, MasterTypeId, iCompanyId);
                                objRules.RuleBody[i].RuleFormatting[k].RuleCondtionId = 0;
                            }
                        }
                    }
                }
            }

            else if (objRules != null && RuleId == 0)
            {
                // In this branch RuleConditionIds is never read, and every body entry gets
                // condition id 0.
                objRules.RuleId = 0;
                // A rule with no body has no condition ids to clear.
                for (int i = 0; objRules.RuleBody != null && i < objRules.RuleBody.Length; i++)
                {
                    objRules.RuleBody[i].RuleConditionId = 0;

                    if ((objRules.RuleBody[i].RuleCondition != null) && (objRules.RuleBody[i].RuleCondition.Length != 0))
                    {
                        // Condition and formatting entries are resolved by field name exactly as
                        // in the positive RuleId branch.
                        objRules.RuleBody[i].RuleConditionId = 0;
                        for (int j = 0; j < objRules.RuleBody[i].RuleCondition.Length; j++)
                        {
                            objRules.RuleBody[i].RuleCondition[j].FieldId = GetFieldIdByName(objRules.RuleBody[i].RuleCondition[j].FieldIdName, MasterTypeId, iCompanyId);
                            objRules.RuleBody[i].RuleCondition[j].RuleCondtionId = 0;
                        }
                    }

                    if ((objRules.RuleBody[i].RuleFormatting != null) && (objRules.RuleBody[i].RuleFormatting.Length != 0))
                    {
                        for (int k = 0; k < objRules.RuleBody[i].RuleFormatting.Length; k++)
                        {
                            objRules.RuleBody[i].RuleFormatting[k].FieldId = GetFieldIdByName(objRules.RuleBody[i].RuleFormatting[k].FieldName, MasterTypeId, iCompanyId);
                            objRules.RuleBody[i].RuleFormatting[k].RuleCondtionId = 0;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// called to Create and Update pronghorn master tables for ceratin specific field in a parent(xaxis-field) or child (yaxis) tab
        /// </summary>
        /// <param name="MasterTypeId">Master Id</param>
        /// <param name="FieldName">Field name(yaxis field or primarykey field of applicationtable)</param>
        /// <param name="TableName">Table name</param>
        /// <returns></returns>
        public bool ImportSpecificField( int MasterTypeId, string FieldName,string TableName, int iCompanyId, ref string strErr)
        {
            StreamReader objStreamReader;
            MasterImportExportData objMasterExport = new MasterImportExportData();
            // The CodeBase URI of the running assembly locates the folder the XML definition file
            // is read from.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            string x = Assembly.GetExecutingAssembly().ToString();
            string Res = string.Empty;
            string strPath = Uri.UnescapeDataString(uri.AbsolutePath.Substring(0, uri.AbsolutePath.LastIndexOf('/') + 1));
            strPath += "XMLFiles/MyMasters.xml";

            // The whole file is deserialized into one MasterImportExportData; a missing file or
            // malformed XML throws, and this method has no catch, so the exception reaches the
            // caller.
            objStreamReader = new StreamReader(strPath);
            XmlSerializer objXMLSerializer = new XmlSerializer(typeof(MasterImportExportData));
            objMasterExport = (MasterImportExportData)objXMLSerializer.Deserialize(objStreamReader);
            objStreamReader.Close();

            // First throws when no master in the file has this MasterTypeId.
            Master mstr = objMasterExport.Masters.Where(p => p.MasterTypeId == MasterTypeId).First();
            Fields fl = null;
            // The break leaves only the inner table loop, so the search continues through later
            // tabs and a later match replaces fl; fl ends as the matching field of the last tab
            // that has one. The field must exist in the file, since fl is dereferenced below.
            for (int i = 0; i < mstr.Tabs.Length; i++)
            {
                for (int j = 0; j < mstr.Tabs[i].Tables.Length; j++)
                {
                    if (mstr.Tabs[i].Tables[j].Fields.Where(s => s.FieldName == FieldName).Count() > 0)
                    {
                        fl = mstr.Tabs[i].Tables[j].Fields.Where(s => s.FieldName == FieldName).First();
                        break;
                    }
                }
            }
            string sCmdTxt = string.Empty;
            string sRes = string.Empty;
            int itable = 0, itabid = 0;
            bool bIsMainTbl = false;
            DbCommand objCmd;
            m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            //field data type for control in filter are for yaxis and KEy field are mapped to cCore_DataTypes table

            using (m_dbCon = m_db.CreateConnection())
            {
                m_dbCon.Open();
                // The transaction is opened on the shared m_dbCon with read-uncommitted isolation.
                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                // Looks up the target table by name; with several matching rows the last one read
                // wins, and with none the ids stay 0 and the type flag stays false.
                sCmdTxt = "select iTableId,iTabId ,bTableType from cCore_MasterTables  With (ReadUncommitted)  where sTableName=@sTableName";
                objCmd = m_db.GetSqlStringCommand(sCmdTxt);
                m_db.AddInParameter(objCmd, "@sTableName", DbType.String, TableName ?? string.Empty);
                IDataReader objReader = m_db.ExecuteReader(objCmd);
                while (objReader.Read())
                {
                    itable = Convert.ToInt32(objReader["iTableId"]);
                    itabid = Convert.ToInt32(objReader["iTabId"]);
                    // The table type column is read as a bool here and passed on as
                    // AddField.TableType.
                    bIsMainTbl=Convert.ToBoolean(objReader["bTableType"]);
                }
                objReader.Close();

                // Points the field from the file at the table found in this database and clears
                // the field id it carried in the file.
                fl.TableId = itable;
                fl.FieldId = 0;

                //set additional fields for the selected field
                AddField add = new AddField();
                add.TableId = itable;
                add.TableName = TableName;
                add.TabId = itabid;
                add.MasterTypeId = MasterTypeId;
                add.TableType = bIsMainTbl;
                add.FieldsDetails = fl;
                //call existing save function to save the field in the db
                int i = SaveExtraField(add, ref Res, iCompanyId, false);

                // Outcomes: 0 with a message returns false and sets strErr; 1 with no message
                // returns true; every other combination returns false and leaves strErr unchanged.
                if (Res.Length > 0 && i == 0)
                {
                    strErr = Res;
                    return false;
                }

                else if (Res.Length == 0 && i == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }
        /// <summary>
        /// new method: Common Function, Used to get FieldId By FieldName and master Type Id
        /// </summary>
        /// <param name="FieldName"></param>
        /// <param name="MasterId"></param>
        /// <returns></returns>
        public int GetFieldIdByName(string FieldName, int MasterId,int iCompanyId)
        {
            DbCommand objCmd;
            string sRes = string.Empty;
            string sCmdTxt = string.Empty;
            try
            {
                // iCompanyId is used only when m_db is still null; otherwise the database m_db
                // already holds is queried, whichever company it was opened for.
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // The master id is formatted into the text while the field name goes in as a
                // parameter; the query reads the view vmuCore_MasterFields.
                sCmdTxt = string.Format("select iFieldId from vmuCore_MasterFields  With (ReadUncommitted) where sFieldName=@sFieldName and iMasterId={0}", MasterId);
                objCmd = m_db.GetSqlStringCommand(sCmdTxt);
                m_db.AddInParameter(objCmd, "@sFieldName", DbType.String, FieldName ?? string.Empty);
                // The unboxing cast needs an int result; when no field matches, ExecuteScalar
                // yields null and the cast throws, which the catch turns into 0 like any other
                // query error.
                return (int)m_db.ExecuteScalar(objCmd);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// new method: common function to get fieldid and fieldname
        /// </summary>
        /// <param name="FieldName"></param>
        /// <param name="MasterId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public ConstraintFields[] GetFieldIdByNameForConstraints(string FieldName, int MasterId, int iCompanyId)
        {
            DbCommand objCmd;
            List<ConstraintFields> lstFieldData = new List<ConstraintFields>();
            ConstraintFields fieldData = null;
            string sCmdTxt = string.Empty;
            try
            {
                // As in GetFieldIdByName, iCompanyId matters only when m_db has not been created
                // yet.
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // Every field of the master with this name becomes one ConstraintFields entry,
                // carrying id, name, caption, data type and the two table flags.
                sCmdTxt = string.Format("select iFieldId,sFieldName,sCaption,bTableType,iDataTypeId,bMainTable from vmuCore_MasterFields with (readuncommitted)" +
                    " where sFieldName=@sFieldName and iMasterId={0}", MasterId);
                objCmd = m_db.GetSqlStringCommand(sCmdTxt);
                m_db.AddInParameter(objCmd, "@sFieldName", DbType.String, FieldName ?? string.Empty);

                IDataReader objReader = m_db.ExecuteReader(objCmd);
                while (objReader.Read())
                {
                    fieldData = new ConstraintFields();
                    fieldData.FieldCaption = Convert.ToString(objReader["sCaption"]);
                    fieldData.FieldName = Convert.ToString(objReader["sFieldName"]);
                    fieldData.DataTypeId = Convert.ToInt32(objReader["iDataTypeId"]);
                    fieldData.FieldId = Convert.ToInt32(objReader["iFieldId"]);
                    fieldData.IsMainTable = Convert.ToBoolean(objReader["bMainTable"]);
                    fieldData.TableType = Convert.ToBoolean(objReader["bTableType"]);
                    lstFieldData.Add(fieldData);
                }
                // Returns an empty array when no row matches and null on any exception, so callers
                // can tell a failed query from a missing field.
                return lstFieldData.ToArray();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// called to import pronghorn master tables
        /// </summary>
        /// <param name="objMasterImportExportData"></param>
        /// <param name="iUserID"></param>
        /// <param name="bHasImportStopped"></param>
        /// <param name="iLanguageId"></param>
        /// <param name="iAltLanguageId"></param>
        /// <returns></returns>
        public int ImportComplateMasters(MasterImportExportData objMasterImportExportData, int iUserID, int iLanguageId, int iAltLanguageId,int iCompanyId,int OldCompanyID, ref string strErrorMsg,bool IsFromReindex = false)
        {
            try
            {
                // The reindex flag and language id are kept in instance fields so the later create
                // steps can read them.
                m_IsFromReindex = IsFromReindex;
                iLangId = iLanguageId;
                string sDataBaseName = DatabaseWrapper.GetDataBaseName(OldCompanyID);
                // strErrorMsg arrives from the caller; any text already in it stops the import
                // with 0 before anything is read.
                if (strErrorMsg.Length > 0)
                {
                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error in Getting MenuIndex";
                    return 0;
                }
                // Both lookups write into the same strErrorMsg, which is checked once after both
                // have run.
                Master[] arrExistingMasters = GetAllMastersCustomization(iUserID, ref strErrorMsg, iLanguageId, iAltLanguageId, iCompanyId, null);
                Master[] arrExistingViewMasters = GetAllMastersViewCustomization(ref strErrorMsg, iLanguageId, iAltLanguageId, iCompanyId);
                if (strErrorMsg.Length > 0)
                {
                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error in Getting Existing MasterDetails";
                    return 0;
                }

                // Masters and their parts are saved in one transaction inside
                // CreateOrModifyMasters; on failure it has already rolled back and set the
                // message.
                if (!CreateOrModifyMasters(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg))
                {
                    return 0;
                }
                // Views are processed only when the import data carries them.
                if (objMasterImportExportData.Views != null)
                {

                    if (!CreateOrModifyMastersView(objMasterImportExportData, arrExistingViewMasters, iCompanyId, ref strErrorMsg))
                    {
                        return 0;
                    }
                }

                // Authorization flow creation
                Authorization objAuth = new Authorization();
                int iAuthModuleID = 0 ;
                // Authorization flows are imported only when present; on an error message the
                // method returns iAuthModuleID as set by that call rather than 0.
                if (objMasterImportExportData.AuthorizationDetails != null)
                {
                    objAuth.ImportAuthorizationFlow(objMasterImportExportData.AuthorizationDetails,iCompanyId ,ref iAuthModuleID, ref strErrorMsg );
                    if (strErrorMsg.Length > 0)

                        return iAuthModuleID;
                }
                //Master Generation
                if (OldCompanyID > 0)
                {
                    // Master data is copied only when an old company id is given, using the
                    // database name of that old company as the source.
                    MasterGeneration masterCreation = new MasterGeneration(iCompanyId);
                    if (!masterCreation.ImportMastersData(ref strErrorMsg,iCompanyId, DatabaseWrapper.GetDataBaseName(OldCompanyID)))
                    {
                        return 0;
                    }
                }

                // A final check catches messages left by any step that still reported success.
                if (strErrorMsg.Length > 0)
                {
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {
                // The exception text is appended to any message already collected.
                strErrorMsg = strErrorMsg + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// called to create new Other Master and save Other master IE data
        /// </summary>
        /// <param name="iMasterId"></param>
        /// <param name="strCaption"></param>
        /// <param name="strMasterName"></param>
        /// <param name="iParentId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public int SaveOtherMasterIE(int iMasterId, string strCaption, string strMasterName, int iParentId, int iCompanyId, ref string strErrorMsg)
        {
            // m_db is created only when still null, so an earlier call's database is reused.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            int iRes = 0;
            DbCommand objCmd = null;
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    // A read-uncommitted transaction is begun on the shared connection before the
                    // batch runs.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    //get new master type id
                    string strInsert = string.Format(@"
                    declare  @iMasterTypeId int
                    set @iMasterTypeId={0}
                    declare @iErrorNo int
					declare @iCount int
				    declare @sErrorMsg varchar(1000)
					if @iMasterTypeId=0
					begin
	                EXEC	[dbo].[pCore_GetOtherMasterTypeId] @iMasterTypeId = @iMasterTypeId OUTPUT
                    insert into cCore_OtherMasterDef (iMasterTypeId,sMasterName,sCaption) values(@iMasterTypeId,@sMasterName,@sCaption)
					end
					else
					begin
					 select @iCount=count(iMasterTypeId) from cCore_OtherMasterDef With (ReadUncommitted)  where iMasterTypeId={0}
					 if @iCount=0
					 begin
					 EXEC	[dbo].[pCore_GetOtherMasterTypeId] @iMasterTypeId = @iMasterTypeId OUTPUT
                     insert into cCore_OtherMasterDef (iMasterTypeId,sMasterName,sCaption) values(@iMasterTypeId,@sMasterName,@sCaption)
					 end
					 else
					 begin
					  update cCore_OtherMasterDef set sCaption=@sCaption where iMasterTypeId={0}
					 end
					end;
                    select @iMasterTypeId", iMasterId);

                    // The batch picks an id: 0 always gets a fresh id from
                    // pCore_GetOtherMasterTypeId and a new row; a nonzero id not found in
                    // cCore_OtherMasterDef also gets a fresh id instead of the given one; an
                    // existing id only has its caption updated. For example 7 present returns 7,
                    // while 7 absent returns whatever new id the procedure gives.
                    objCmd = m_db.GetSqlStringCommand(strInsert);
                    m_db.AddInParameter(objCmd, "@sMasterName", DbType.String, strMasterName ?? string.Empty);
                    m_db.AddInParameter(objCmd, "@sCaption", DbType.String, strCaption ?? string.Empty);

                    // The scalar is the id selected at the end of the batch.
                    iRes = Convert.ToInt32(m_db.ExecuteScalar(objCmd));

                    // The scalar is the master type id, so any id above 0 counts as
                    // success here. Otherwise "Error Saving Other Master" is reported.
                    if (iRes > 0)
                    {
                        return iRes;
                    }
                    else
                    {
                        m_dbCon.Close();                  
                        strErrorMsg = "Error Saving Other Master";

                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    m_dbCon.Close();
                    strErrorMsg = ex.Message;
                  
                    return 0;
                }
                finally
                {
                    // Both the command's connection and m_dbCon are closed whether the save
                    // succeeded, failed or threw.
                    if (objCmd != null && objCmd.Connection != null && objCmd.Connection.State == ConnectionState.Open) objCmd.Connection.Close();
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
        }

       
        /// <summary>
        /// Runs the import steps in a fixed order: masters, tabs, fields, unique constraints, EM on
        /// master, info panels, master rules, field rules, external modules on fields, then report
        /// attachments. Each failure rolls back, writes a log line to ImportMasters.txt when
        /// bWriteLog is set, and returns false; commit happens only after the last step.
        /// </summary>
        private bool CreateOrModifyMasters(MasterImportExportData objMasterImportExportData, Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg)
        {
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    // Only the first three steps receive m_Trans by ref; the later steps get no
                    // transaction argument.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    if (!CreateAllMasters(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg, ref m_Trans))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreateAllMasters \t INFO:{1} at {2}",
                        MethodBase.GetCurrentMethod().Name, strErrorMsg, DateTime.Now.ToString()));
                        return false;
                    }                 

                    if (!CreateAllTabsOfMasters(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg, ref m_Trans))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreateAllTabsOfMasters \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }
                    if (!CreatingFieldsAfterSavingAllMaster(objMasterImportExportData, arrExistingMasters, ref strErrorMsg, iCompanyId, ref m_Trans))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreatingFieldsAfterSavingAllMaster \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }
                    //To create Unique Indexes On Master
                    if (!CreateOrModifyUniqConstOnMaster(objMasterImportExportData, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreateOrModifyUniqConstOnMaster \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }
                    if (!CreateOrModifyEMOnMaster(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreateOrModifyEMOnMaster \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }
                    if (!CreateOrModifyInfoPanels(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreateOrModifyInfoPanels \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }
                    //To create Rules On Master
                    if (!CreateOrModifyRulesOnMaster(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreateOrModifyRulesOnMaster \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }
                    //To Create Rules On Fields Of Master
                    if (!CreateOrModifyRulesOnfields(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg))
                    {
                        // A field-rule failure whose message contains msgRuleExists is tolerated:
                        // the message is cleared and the import continues, so an already existing
                        // rule does not roll back the import.
                        if (!strErrorMsg.Contains("msgRuleExists"))
                        {
                            m_Trans.Rollback();
                            if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-CreateOrModifyRulesOnfields \t INFO:{1}",
                                                    MethodBase.GetCurrentMethod().Name, strErrorMsg));
                            return false;
                        }
                        else
                            strErrorMsg = "";
                    }
                    if (!CreateOrModifyExternalModulesOnfields(objMasterImportExportData, arrExistingMasters, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0} \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }

                    if (!AttachingReportsOnMaster(objMasterImportExportData, arrExistingMasters,iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", string.Format("METHOD:{0}-AttachingReportsOnMaster \t INFO:{1}",
                                                MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }
                    // Reached only when every step succeeded; this is the single commit point for
                    // the whole chain.
                    m_Trans.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // The catch rolls back only while the transaction still has a connection, that
                    // is while it is not already committed or rolled back.
                    if (m_Trans != null && m_Trans.Connection != null) m_Trans.Rollback();
                    strErrorMsg = ex.Message;
                    return false;
                }
                finally
                {
                    // The connection is closed on every path, including after a commit or
                    // rollback.
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Attaches reports for each master that lists at least one report id, using that master's
        /// MasterTypeId and the UserId stored with the attachment; the first failure appends a note
        /// to the message and stops the loop.
        /// </summary>
        private bool AttachingReportsOnMaster(MasterImportExportData objMasterImportExportData, Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg)
        {
            for (int i = 0; i < objMasterImportExportData.Masters.Length;i++)
            {
                if (objMasterImportExportData.Masters[i].ReportsAttached != null && objMasterImportExportData.Masters[i].ReportsAttached.ReportsIds.Length > 0)
                    if (!SaveSelectedMasterReportImport(objMasterImportExportData.Masters[i].ReportsAttached, objMasterImportExportData.Masters[i].MasterTypeId, objMasterImportExportData.Masters[i].ReportsAttached.UserId, iCompanyId, ref strErrorMsg))
                    {
                        strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Attaching Report ";
                        return false;
                    }
            }
            return true;
        }

        /// <summary>
        /// to update master ids (This method is used , If we have field name same name with diff company , for checking it is new or not )
        /// </summary>
        /// <param name="objMasterImportExportData"></param>
        /// <returns></returns>
        private bool UpdateOldmasterIds(ref MasterImportExportData objMasterImportExportData)
        {
            // Copies each master's MasterTypeId and ViewId, and each field's FieldId and
            // FieldViewId, into the matching Old properties, so the incoming ids are kept beside
            // any values assigned later. An exception returns false, and copies already made stay
            // in place.
            try
            {
                List<Fields> selColoumns = new List<Fields>();
                for (int i = 0; i < objMasterImportExportData.Masters.Length;i++)
                {
                    
                    objMasterImportExportData.Masters[i].OldMasterTypeId = objMasterImportExportData.Masters[i].MasterTypeId;
                    objMasterImportExportData.Masters[i].OldViewId = objMasterImportExportData.Masters[i].ViewId;
                    for (int j = 0; j < objMasterImportExportData.Masters[i].Tabs.Length;j++)
                    {
                        for (int k = 0; k < objMasterImportExportData.Masters[i].Tabs[j].Tables.Length; k++)
                        {
                            for (int l = 0; l < objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields.Length; l++)
                            {
                                objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].OldFieldId = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].FieldId;
                                objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].OldFieldViewId = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].FieldViewId;
                                // OldLinkMasterId is set only for fields that link to a master
                                // (LinkMasterId above 0); for others it keeps whatever value it
                                // had.
                                if (objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].LinkMasterId > 0)
                                {
                                    objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].OldLinkMasterId=objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].LinkMasterId;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            } return true;
        }
        /// <summary>
        /// Does for other masters what UpdateOldmasterIds does for masters: the master's ID goes
        /// into OldID, and each extra field reached through a tab keeps its FieldId and any
        /// positive LinkMasterId in the Old properties.
        /// </summary>
        private bool UpdateOldOthermasterIds(ref MasterImportExportData objMasterImportExportData)
        {
            try
            {
                List<Fields> selColoumns = new List<Fields>();
                for (int i = 0; i < objMasterImportExportData.OtherMaster.Length; i++)
                {
                    objMasterImportExportData.OtherMaster[i].OldID = objMasterImportExportData.OtherMaster[i].ID;
                    for (int j = 0; j < objMasterImportExportData.OtherMaster[i].OtherMasterTab.Tabs.Length; j++)
                    {
                        // A tab's Tag holds its table id; for example a Tag of 3 selects the extra
                        // fields whose TableId is 3. A Tag that does not convert to an int throws,
                        // and the catch then returns false.
                        int iTable= Convert.ToInt32(objMasterImportExportData.OtherMaster[i].OtherMasterTab.Tabs[j].Tag);
                        Fields[] selfield = (objMasterImportExportData.OtherMaster[i].OtherMasterTab.OtherExtraFields.Where(p => p.TableId == iTable)).ToArray();
                        for (int k = 0; k < selfield.Length; k++)
                        {
                            selfield[k].OldFieldId = selfield[k].FieldId;
                            // As with masters, only linked fields get OldLinkMasterId.
                            if (selfield[k].LinkMasterId > 0)
                            {
                                selfield[k].OldLinkMasterId = selfield[k].LinkMasterId;
                                
                            }
                            
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
    }
}
