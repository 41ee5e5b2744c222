/*
 * Maintains master customizations in a company database. Thin API wrappers open a connection and
 * transaction, then hand off to helper routines. Other methods read per-field tree display
 * settings, seed fixed tabs and extra fields, create fields through a stored procedure, shrink a
 * database file, and store per-user info panel ordering. Most methods set the shared m_db from the
 * company id on first use and reuse it afterwards. The wrappers keep the open connection and
 * transaction in the instance fields m_dbCon and m_Trans, which the helpers they call share.
 * Failures are reported through a ref error string alongside the return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.BL;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        private int MasterID = 0;
        public CalendarType m_objCalType;
        private MasterDetails[] arrMasterDetails;
        private MasterDetails[] arrAllMasterDetails;
        private IdNamePair[] arrMasterIDs;
        /// <summary>
        /// Opens a connection and a read-uncommitted transaction in m_dbCon and m_Trans, then runs
        /// AddUniqueConstraints inside it. The transaction commits only when the helper returns 1
        /// with an empty message, and rolls back when a message is set. If the helper returns
        /// another value with no message, neither call is made here. The method returns 1 unless an
        /// exception occurs, which gives 0 without copying the exception text into strErrorMsg, so
        /// callers must inspect strErrorMsg too.
        /// </summary>
        public int ApiAddUniqueConstraints(UniqueConstraints[] arrUniqueConstraints, int iMasterTypeId, ref string strErrorMsg, int iCompanyId)
        {
            // m_db is assigned only when null, so after the first call on an instance a different
            // iCompanyId passed later does not change which database is used.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            // The using disposes the connection at the end; the finally also closes it first if it
            // is still open.
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);


                    int res = AddUniqueConstraints(arrUniqueConstraints, iMasterTypeId, ref strErrorMsg);

                    if (res == 1 && strErrorMsg.Length == 0)
                    {
                        m_Trans.Commit();
                    }
                    else if (strErrorMsg.Length > 0)
                    {
                        m_Trans.Rollback();
                    }

                }
                catch (Exception)
                {
                    return 0;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }
            return 1;
        }
        /// <summary>
        /// Same pattern as ApiAddUniqueConstraints around AddExternalModule: commit when the helper
        /// returns true with no message, roll back when a message is set. Returns true unless an
        /// exception occurs; then it returns false and strErrorMsg is left as it was.
        /// </summary>
        public bool ApiAddExternalModule(ExternalModules[] arrExternalModules, int iLinkTypeId, byte iLinkType, ref string strErrorMsg, ExModType objExModType, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    if (AddExternalModule(arrExternalModules, iLinkTypeId, iLinkType, ref strErrorMsg, objExModType) == true
                            && strErrorMsg.Length == 0)
                    {
                        m_Trans.Commit();
                    }
                    else if (strErrorMsg.Length > 0)
                    {
                        m_Trans.Rollback();
                    }

                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }
            return true;
        }
        /// <summary>
        /// Same transactional wrapper around AddRules, passing IsFromImport and a fixed final
        /// argument of 0. The bool result only shows whether an exception was thrown, while
        /// strErrorMsg carries failures reported by the helper.
        /// </summary>
        public bool ApiAddRule(Rules[] objRules, int iLinkTypeId, ref string strErrorMsg, bool IsFromImport, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (AddRules(objRules, iLinkTypeId, ref strErrorMsg, IsFromImport, 0) == true
                         && strErrorMsg.Length == 0)
                    {
                        m_Trans.Commit();
                    }
                    else if (strErrorMsg.Length > 0)
                    {
                        m_Trans.Rollback();
                    }

                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }
            return true;
        }

        /// <summary>
        ///  Get Field Name,Display Name,Alignmnet,Width,ColumnIndex,Selected from Database
        /// </summary>
        /// <returns>TreeCustomization</returns>
        public Object GetCustomizaedFields(int iMastertypeId, int iLanguageId, ref string strErrorMessage, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            try
            {
                string strQry = string.Empty;

                // Gathers the master's non-internal fields except data types 7 and 10, plus a
                // fixed list of internal main-table columns, each with its caption in the
                // requested language. Saved tree settings with bType=0 are then left-joined by
                // field name. A field that was never customized comes back with alignment, column
                // index and width of 0 and Checked 0, so IsChecked is false. The inner join on
                // captions drops fields with no caption row for iLanguageId; union removes
                // duplicate rows and results are ordered by field id.
                strQry = String.Format(string.Format(@"
                declare @iMasterId int
                set @iMasterId={0}
                declare @iLangId int
                set @iLangId={1}
                select iFieldid,tmp.sFieldName,sCaption,isnull(cus.iAllignment,0)iAllignment,isnull(cus.iColumnIndex,0)iColumnIndex,isnull(cus.iWidth,0)iWidth,case isnull(iMasterTypeId,0) when 0 then 0 else 1 end Checked  from (
                select iFieldid,sFieldName,ML.sCaption from vmuCore_MasterFields
                join cCore_MasterLanguage ML on ML.iLinkId=iFieldId and iLinkTypeId =2 and iLanguageId =@iLangId
                where iMasterId=@iMasterId and bInternalStdField=0 and iDataTypeId not in (7,10)
                union
                select iFieldid,sFieldName,ML.sCaption from vmuCore_MasterFields 
                join cCore_MasterLanguage ML on ML.iLinkId=iFieldId and iLinkTypeId =2 and iLanguageId =@iLangId
                where iMasterId=@iMasterId and bInternalStdField=1 and bMainTable=1
                and sFieldName in ('iMasterId','iCreatedBy','iModifiedBy','iCreatedDate','iModifiedDate','bAllowOtherCompaniesToViewRecord','iSyncReceivedDate','iEditingLocation','iStatus','bGroup','iLocationId','bEditedFrom','iClosingDate') 
                ) tmp
                left join (select * from cCore_TreeCustomization where iMasterTypeId =@iMasterId and bType=0) cus on cus.sFieldName=tmp.sFieldName and cus.iMasterTypeId =@iMasterId
                order by iFieldid asc ", iMastertypeId, iLanguageId));

                List<TreeCustomization> objTreeCustom = new List<TreeCustomization>();
                cmd = m_db.GetSqlStringCommand(strQry);
                // A CommandTimeout of 0 lets the query run with no time limit.
                cmd.CommandTimeout = 0;
                using (IDataReader dataReader = m_db.ExecuteReader(cmd))
                {
                    while (dataReader.Read())
                    {
                        TreeCustomization objTree = new TreeCustomization
                        {
                            iFieldId =
                                Convert.ToInt32(dataReader["iFieldid"]),
                            IsChecked =
                                Convert.ToBoolean(dataReader["Checked"]),
                                FieldName =
                                Convert.ToString(dataReader["sFieldName"]),
                            HeaderText =
                                Convert.ToString(dataReader["sCaption"]),
                            Allignment =
                                Convert.ToInt32(dataReader["iAllignment"]),
                            ColumnIndex =
                                Convert.ToInt32(dataReader["iColumnIndex"]),
                            Width =
                                Convert.ToInt32(dataReader["iWidth"])
                        };
                        objTreeCustom.Add(objTree);
                    }
                }
                // The array of TreeCustomization is returned typed as Object, so callers must cast
                // it; on an exception the message goes to strErrorMessage and null is returned.
                return objTreeCustom.ToArray();
            }
            catch (Exception e)
            {
                strErrorMessage = e.Message;
                return null;
            }
            finally
            {
                if (cmd.Connection.State == System.Data.ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }
        public short iAuditSource = 0;
        public int iAuditLogId = 0;
        int iTableId = 0;
        string sTableName = "";
        /// <summary>
        /// Database handle for the company, created on demand and reused by most methods;
        /// IsMongoEnabled always replaces it.
        /// </summary>
        private Database m_db = null;
        private int m_iCurrentFieldID = 0;
        /// <summary>
        /// Evaluated once, when the instance is created.
        /// </summary>
        bool bWriteLog = FConvert.ContainsLog();

        public bool bFromMigration = false;
        private bool m_IsMemory = false;
        private int m_iYearId = 0;
        /// <summary>
        /// Transaction and connection of the current wrapper call, shared with the helpers it
        /// calls. Each wrapper overwrites them, so two calls running at the same time on one
        /// instance would replace each other's connection and transaction.
        /// </summary>
        DbTransaction m_Trans = null;
        DbConnection m_dbCon = null;
        private bool m_IsFromCreateCompany = false;
        private int m_iAtlLang = 0;
        public bool bfromImport = false;
        private int iMasterTypeIdforRule = 0;
        private List<int> arrAllDepMasterId = new List<int>();
        private bool m_IsFromMasterExport = false;
        private bool m_IsFromReindex = false;
        private bool bCreateMasterMenus = true;
        private int iLangId = 0;
        private List<FieldIncrement> lstNewIncre = null;
        private List<Fields> lstFieldtoUpdate = null;
        private List<Fields> lstNewFieldCreated = null;
        private List<Fields> lstFieldtoUpdate1 = new List<Fields>();
        private List<Fields> lstNewFieldCreated1 = new List<Fields>();
        private IdNamePair[] arrDefaultFields = null;


        /// <summary>
        /// Leaves m_db null and m_IsMemory false; the first method that is given a company id sets
        /// the database.
        /// </summary>
        public MasterCustomization()
        { }


        /// <summary>
        /// Loads the company database, reads bMemoryDB into m_IsMemory (null counts as 0, so
        /// false), and stores the year id. ExecuteScalar takes the first column of the first row,
        /// so if tCore_Company_Details has several rows only the first counts.
        /// </summary>
        public MasterCustomization(int CompanyId)
        {
            DbCommand cmd = null;
            string strQry = string.Format(@"Select isnull(bMemoryDB,0) from tCore_Company_Details");
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(CompanyId);
            }
            m_IsMemory = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, strQry));
            m_iYearId = FConvert.GetYearId(CompanyId);

        }

        #region Properties

        public int MasterID1
        {
            get { return MasterID; }
            set { MasterID = value; }
        }

        public bool IsFromCreateCompany
        {
            get { return m_IsFromCreateCompany; }
            set { m_IsFromCreateCompany = value; }
        }

        #endregion


        #region Masters_WithPrintLayoutGrid

        /// <summary>
        /// Adds a "Print Layout" tab to the master type (1 by default) and two list fields on it:
        /// voucher type, then print layout filtered by the chosen voucher. The voucher field must
        /// be saved first, because its FieldId, read back after SaveExtraField, becomes the
        /// FilterFieldID of the layout field.
        /// </summary>
        public bool UpdateMasterWithPrintLayoutGrid(ref string strErrorMsg, int iCompanyId, int iMastertypeId=1)
        {

            ///Save the tab
            int tabId = 0;
            int fieldId = 0;
            // Only the exact message "Tab already exist" stops the method here; any other message
            // from SaveTab is not checked before SaveExtraField receives the same ref string.
            SaveTab(0, iMastertypeId, "Print Layout", "PrintLayout", ref tabId, 0, "", "", "", ref  strErrorMsg, iCompanyId, false, false);
            if (strErrorMsg == "Tab already exist")
            {
                return false;
            }

            ///Create the voucher field
            AddField objAddField = new AddField();

            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 14,
                FieldCaption = "Voucher Type",
                FieldName = "iVoucherType",
                FieldOrder = 2,
                DisplayControlId = 4,
                IncludeGroups = 2,
                LinkMaster = "vcCore_Vouchers",
                LinkValueField = "iVoucherType",
                LinkDisplayField = "sName",
                IsDefault = true,
                MandatoryFields = "iVoucherType,sName"
            };
            objAddField.MasterTypeId = iMastertypeId;
            objAddField.TabCaption = "Print Layout";
            objAddField.TabId = tabId;
            objAddField.TableId = 0;
            objAddField.TableType = true;
            objAddField.ViewId = 1;
            SaveExtraField(objAddField, ref  strErrorMsg, iCompanyId, false);
            // After a successful save, FieldsDetails.FieldId holds the new voucher field's id,
            // which the layout filter below refers to.
            if (strErrorMsg.Length > 0)
                return false;
            else
                fieldId = objAddField.FieldsDetails.FieldId; int tableId = objAddField.TableId;


            //Create the print layout field
            objAddField = new AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 14,
                FieldCaption = "Print Layout",
                FieldName = "iPrintLayout",
                FieldOrder = 2,
                DisplayControlId = 4,
                IncludeGroups = 2,
                IsDefault = true,
                          LinkMaster = "vcCore_InvoiceLayout",
                          LinkValueField = "iLayoutId",
                          LinkDisplayField = "sLayout",
                          MandatoryFields = "iLayoutId,sLayout",
                          FilterCriteria = new FilterCriteria[]
                {
                    new FilterCriteria()
                    { 
                         // Ties the layout list to the voucher field saved above through fieldId,
                         // filtering on column iReportId with value 2 and linking on iVoucherType.
                         CompareWith = 1,
                         FilterFieldID = fieldId,
                         FilterOnColumn = "iReportId",
                         FilterOnColumnValue = 2,
                         LinkField = "iVoucherType"
                    }
                }
            };
            objAddField.MasterTypeId = iMastertypeId;
            objAddField.TabCaption = "Print Layout";
            objAddField.TabId = tabId;
            objAddField.TableId = 0;
            objAddField.TableType = true;
            objAddField.ViewId = 1;
            SaveExtraField(objAddField, ref  strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0)
                return false;


            return true;

        }
        #endregion

        #region Shrink LogFile
        /// <summary>
        /// Switches the database's recovery model to simple and back to full, then runs DBCC
        /// SHRINKFILE on file id 2 with a target size of 1 MB. The name from DatabaseWrapper is
        /// placed in square brackets. Errors go to strErrorMsg as the full exception text,
        /// including the stack trace; nothing is returned.
        /// </summary>
        public void ShrinkLogFile(ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            String DBName = DatabaseWrapper.GetDataBaseName(iCompanyId);
            try
            {
                string strSQL = string.Format(@"Alter Database [{0}] Set Recovery Simple
                                                  Alter Database [{0}] Set Recovery Full
                                                  DBCC SHRINKFILE(2, 1)", DBName);

                cmd = m_db.GetSqlStringCommand(strSQL);
                m_db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
            }


        }
        #endregion

        #region Product_BinUpdate

        /// <summary>
        /// Adds a Bin field to master type 2 on tab 2, then a "Task Manager" tab on master type 12
        /// holding an Employee link and two choice fields, Pick and Put. Employee is saved with
        /// TableId 0, and the TableId read back from it is reused for Pick and Put, so those two
        /// must be saved after it. A non-empty error message after any save ends the method with
        /// false.
        /// </summary>
        public bool UpdateProductWithBin(ref string strErrorMsg, int iCompanyId)
        {

            AddField objAddField = new AddField();

            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 12,
                FieldCaption = "Bin",
                FieldName = "iBin",
                FieldOrder = 6,
                DisplayControlId = 4,
                IncludeGroups = 2,
                LinkMasterId = 12,
                IsDefault = true,
                MandatoryFields = "iMasterId,sName,sCode",
                FilterCriteria = new FilterCriteria[]
                        {
                            new FilterCriteria()
                            { 
                                 FilterOnColumnValue = 300179,
                                 FilterOnColumn = "iType",
                                 LinkField = "1"
                            }
                        }
            };

            objAddField.MasterName = "Product";
            objAddField.MasterTypeId = 2;
            objAddField.TabId = 2;
            // The Bin field goes into the table GetTableId finds for "pImage" on master 2; an
            // error from that lookup stays in strErrorMsg when SaveExtraField runs.
            objAddField.TableId = GetTableId("pImage", 2, ref  strErrorMsg, iCompanyId);
            objAddField.ViewId = 2;
            objAddField.TableName = "muCore_Product";
            SaveExtraField(objAddField, ref  strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0)
                return false;

            int tabId = 0;
            SaveTab(0, 12, "Task Manager", "TaskManager", ref tabId, 0, "", "", "", ref  strErrorMsg, iCompanyId, false, false);
            // As in the print layout setup, only the exact "Tab already exist" message stops the
            // method here.
            if (strErrorMsg == "Tab already exist")
            {
                return false;
            }

            objAddField = new AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 12,
                FieldCaption = "Employee",
                FieldName = "iEmployee",
                FieldOrder = 1,
                DisplayControlId = 4,
                IncludeGroups = 2,
                LinkMasterId = 800,
                MandatoryFields = "iMasterId,sName,sCode",
                IsDefault = true
            };
            objAddField.MasterName = "Bins";
            objAddField.MasterTypeId = 12;
            objAddField.TabCaption = "Task Manager";
            objAddField.TabId = tabId;
            objAddField.TableId = 0;
            objAddField.TableType = true;
            objAddField.ViewId = 12;
            SaveExtraField(objAddField, ref  strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0)
                return false;
            // TableId read back from the saved Employee field, so Pick and Put land in the same
            // table.
            int binTableId = objAddField.TableId;


            objAddField = new AddField();


            // The DefaultValue is a comma-separated list that alternates a number with its label,
            // giving three choices.
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 9,
                FieldCaption = "Pick",
                FieldName = "iPick",
                FieldOrder = 2,
                DisplayControlId = 2,
                DefaultValue = "0,None,1,Allowed,2,Not Allowed",
                IsDefault = true
            };
            objAddField.MasterName = "Bins";
            objAddField.MasterTypeId = 12;
            objAddField.TabCaption = "Task Manager";
            objAddField.TabId = tabId;
            objAddField.TableId = binTableId;
            objAddField.TableType = true;
            objAddField.ViewId = 12;
            SaveExtraField(objAddField, ref  strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0)
                return false;


            objAddField = new AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 9,
                FieldCaption = "Put",
                FieldName = "iPut",
                FieldOrder = 3,
                DisplayControlId = 2,
                DefaultValue = "0,None,1,Allowed,2,Not Allowed",
                IsDefault = true
            };
            objAddField.MasterName = "Bins";
            objAddField.MasterTypeId = 12;
            objAddField.TabCaption = "Task Manager";
            objAddField.TabId = tabId;
            objAddField.TableId = binTableId;
            objAddField.TableType = true;
            objAddField.ViewId = 12;
            SaveExtraField(objAddField, ref  strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0)
                return false;

            return true;
        }
        #endregion

        #region New EntityType




        /// <summary>
        /// Finds the tab by caption and master type, creating it through SaveTab when absent, then
        /// looks up that tab's table and saves the field there. A missing tab or table row makes
        /// ExecuteScalar return null, which Convert.ToInt32 turns into 0. For example, an unknown
        /// caption gives TabId 0, so SaveTab is called and fills TabId through its ref argument.
        /// The method returns false only when SaveTab returns 0 or an exception occurs; a
        /// SaveExtraField failure shows only in strErrorMsg.
        /// </summary>
        public bool CreateExtraMasterField(AddField objExtraField, ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();

                    int TabId = 0;
                    string strQry = "select iTabId from cCore_MasterTabs With (ReadUncommitted)  where sTabName =@sTabName and iMasterId =@iMasterId";
                    cmd = m_db.GetSqlStringCommand(strQry);
                    // A null caption is sent as an empty string for this lookup, while SaveTab
                    // below receives the original value.
                    m_db.AddInParameter(cmd, "@sTabName", DbType.String, objExtraField.TabCaption ?? "");
                    m_db.AddInParameter(cmd, "@iMasterId", DbType.Int32, objExtraField.MasterTypeId);

                    TabId = Convert.ToInt32(m_db.ExecuteScalar(cmd));


                    if (TabId == 0)
                    {
                        int tabid = SaveTab(0, objExtraField.MasterTypeId, objExtraField.TabCaption, objExtraField.TabCaption, ref TabId, 0, "", "", "", ref  strErrorMsg, iCompanyId, false, false);
                        if (tabid == 0) return false;
                    }
                    int tableid = 0;
                    // If the tab has no table row, tableid stays 0 and SaveExtraField gets TableId
                    // 0.
                    strQry = string.Format("select isnull(iTableId,0)iTableId from cCore_MasterTables where iTabId =" + TabId + "");
                    cmd = m_db.GetSqlStringCommand(strQry);

                    tableid = Convert.ToInt32(m_db.ExecuteScalar(cmd));
                    objExtraField.TabId = TabId;
                    objExtraField.TableId = tableid;

                    SaveExtraField(objExtraField, ref  strErrorMsg, iCompanyId, false);
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    // This method starts no transaction, so m_Trans here is whichever one the
                    // field still holds, if any.
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    return false;
                }
                finally
                {
                    if (cmd != null && cmd.Connection.State == System.Data.ConnectionState.Open)
                    {
                        cmd.Connection.Close();
                    }

                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }


            return true;

        }
        #endregion

        #region Extra Masters Field


        /// <summary>
        /// Reports whether the company has the bIsMongoDBEnable flag set, giving false when
        /// mCore_Company has no such bit column. It always replaces m_db for the given company and
        /// never writes Error. A bit value comes back as a bool, which Convert.ToByte maps to 1 or
        /// 0; the fallback select 0 gives 0.
        /// </summary>
        public bool IsMongoEnabled(int iCompanyId, ref string Error)
        {
            m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            string StrQry = string.Empty;

            StrQry = string.Format(@"if exists( SELECT table_name
            FROM INFORMATION_SCHEMA.COLUMNS where data_type = 'bit' and column_name='bIsMongoDBEnable' 
            and table_name='mCore_Company') 
            begin
              select isnull(bIsMongoDBEnable,0) from mCore_Company
            end
            else
            begin
	            select 0
            end");

            byte IsChecked = Convert.ToByte(m_db.ExecuteScalar(CommandType.Text, StrQry));

            // When the first query returned 1, the flag is read again with a direct select, and
            // that value decides the result.
            if (IsChecked == 1)
            {
                StrQry = string.Format(@"select isnull(bIsMongoDBEnable,0) from mCore_Company");
                IsChecked = Convert.ToByte(m_db.ExecuteScalar(CommandType.Text, StrQry));
            }

            return IsChecked > 0;
        }
        public bool CreateExtraField(ExtraField objExtraField, ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    cmd = m_db.GetStoredProcCommand("pCore_CreateExtraField");
                    m_db.AddInParameter(cmd, "@iMasterTypeId", DbType.Int32, objExtraField.MasterTypeId);
                    // A null tab caption becomes "General"; null regular expression and error
                    // message values become empty strings.
                    m_db.AddInParameter(cmd, "@sTabCaption", DbType.String, (objExtraField.TabCaption != null ? objExtraField.TabCaption : "General"));
                    m_db.AddInParameter(cmd, "@DataTypeId", DbType.Int32, objExtraField.DataTypeId);
                    m_db.AddInParameter(cmd, "@iMaxSize", DbType.Int32, objExtraField.MaxSize);
                    m_db.AddInParameter(cmd, "@DefaultValue", DbType.String, objExtraField.DefaultValue);
                    m_db.AddInParameter(cmd, "@RegularExpression", DbType.String, (objExtraField.RegularExpression == null) ? "" : objExtraField.RegularExpression);
                    m_db.AddInParameter(cmd, "@ErrorMessage", DbType.String, (objExtraField.ErrorMessage == null) ? "" : objExtraField.ErrorMessage);
                    m_db.AddInParameter(cmd, "@DisplayControlId", DbType.Int32, objExtraField.DisplayControlId);
                    m_db.AddInParameter(cmd, "@LinkMasterId", DbType.Int32, objExtraField.LinkMasterId);
                    m_db.AddInParameter(cmd, "@TableType", DbType.Boolean, objExtraField.TableType);
                    m_db.AddInParameter(cmd, "@FieldName", DbType.String, objExtraField.FieldName);
                    m_db.AddInParameter(cmd, "@FieldCaption", DbType.String, objExtraField.FieldCaption);
                    // Only an empty alias falls back to the caption; a null alias is passed as
                    // null.
                    m_db.AddInParameter(cmd, "@FieldAlias", DbType.String, (objExtraField.Alias == "") ? objExtraField.FieldCaption : objExtraField.Alias);
                    m_db.AddInParameter(cmd, "@ExternlTableName", DbType.String, objExtraField.ExternlTableName);
                    // A null or empty MandatoryFields defaults to "iMasterId,sName,sCode".
                    m_db.AddInParameter(cmd, "@sMandatoryFields", DbType.String, (objExtraField.MandatoryFields != null && objExtraField.MandatoryFields.Length > 0) ? objExtraField.MandatoryFields : "iMasterId,sName,sCode");
                    m_db.AddInParameter(cmd, "@ValueMember", DbType.String, objExtraField.ValueMember);
                    m_db.AddInParameter(cmd, "@DisplayMember", DbType.String, objExtraField.DisplayMember);
                    m_db.AddInParameter(cmd, "@bHidden", DbType.Boolean, objExtraField.Hidden);
                    m_db.AddInParameter(cmd, "@bReadOnly", DbType.Boolean, objExtraField.ReadOnly);

                    m_db.AddInParameter(cmd, "@bMandatory", DbType.Boolean, objExtraField.Mandatory);
                    // Column span is always 1. A multiline field spans 2 rows, and a standard
                    // narration field gets behaviour 2 instead of 0.
                    m_db.AddInParameter(cmd, "@iColumnSpan", DbType.Int32, 1);
                    m_db.AddInParameter(cmd, "@iRowSpan", DbType.Int32, objExtraField.Multiline ? 2 : 1);
                    m_db.AddInParameter(cmd, "@iBehaviour", DbType.Int16, objExtraField.StdNarration ? 2 : 0);


                   
                    // Both error parameters are input/output, seeded with 0 and an empty string,
                    // so a message the procedure leaves unchanged means success.
                    cmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                    cmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));
                    m_db.ExecuteNonQuery(cmd, m_Trans);
                    // A DBNull message converts to an empty string through ToString, which also
                    // counts as success.
                    strErrorMsg = m_db.GetParameterValue(cmd, "@sErrorMsg").ToString();
                    if (strErrorMsg.Length > 0)
                    {
                        m_Trans.Rollback();
                        return false;
                    }
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    return false;
                }
                finally
                {
                    if (cmd != null && cmd.Connection.State == System.Data.ConnectionState.Open)
                    {
                        cmd.Connection.Close();
                    }

                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }


            return true;

        }
        #endregion

        #region InfoPanel

        /// <summary>
        /// Sets row span and sequence for one panel of one user, matched by panel id and user id
        /// only, so rows for that pair under every master type change. Argument order differs from
        /// parameter order: iPanelID fills {0}, iUserId {1}, iRowSpan {2} and iSeq {3}. For
        /// example, iSeq 3, iRowSpan 2, panel 5 and user 7 give "set iRowSpan=2,iSequence=3 where
        /// iPanelId=5 and iUserId=7". Zero affected rows returns false without setting strErrorMsg.
        /// </summary>
        public bool UpdateInfoPanel(int iSeq, int iRowSpan, int iUserId, int iPanelID, int iCompanyId, ref string strErrorMsg)
        {
            DbCommand cmd = null;
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                string strQry = String.Format(@"update cCore_MasterInfoPanelSeq  set iRowSpan={2},iSequence={3} where iPanelId={0} and iUserId={1}", iPanelID, iUserId, iRowSpan, iSeq);
                cmd = m_db.GetSqlStringCommand(strQry);
                int iRes = m_db.ExecuteNonQuery(cmd);
                if (iRes == 0)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
                return false;
            }
            finally
            {
                if (cmd != null && cmd.Connection != null && cmd.Connection.State == System.Data.ConnectionState.Open)
                    cmd.Connection.Close();
            }

            return true;
        }
        /// <summary>
        /// Replaces a user's info panel layout for one master type in a single transaction: it
        /// deletes the rows for every panel id in the array, then inserts only the panels flagged
        /// IsAdded. For panels 5 (added), 7 (not added) and 9 (added), rows for 5, 7 and 9 are
        /// deleted, then 5 is inserted with sequence 0 and 9 with sequence 1. Returns 1 on success;
        /// on failure it rolls back and returns 0 with the exception message.
        /// </summary>
        public int AttachInfoPanels(InfoPanel[] arrIPanels, int iUserID, int iMasterTypeId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            // With an empty array the delete gets an empty IN list, which SQL Server rejects, so
            // the call ends in the catch and returns 0.
            string strPanelId = string.Join(",", arrIPanels.Select(p => p.PanelId.ToString()).ToArray());
            int[] arrPId = arrIPanels.Where(p => p.IsAdded == true).Select(p => p.PanelId).ToArray();

            InfoPanel[] arrIPID = arrIPanels.Where(p => p.IsAdded == true).ToArray();
            int iRes = 0;

            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string strDeleteQry = String.Format(@"delete from cCore_MasterInfoPanelSeq where iUserId={0} and iPanelId in ({1}) and iMasterTypeId={2}", iUserID, strPanelId, iMasterTypeId);
                    cmd = m_db.GetSqlStringCommand(strDeleteQry);
                    int iRes2 = m_db.ExecuteNonQuery(cmd,m_Trans);

                    // i counts only the added panels, so sequences run from 0 with no gaps,
                    // whatever the positions of the panels not added.
                    for (int i = 0; i < arrIPID.Length; i++)
                    {
                        string strQry = String.Format(@"insert into cCore_MasterInfoPanelSeq (iUserId,iPanelId,iSequence,iRowSpan,iMasterTypeId) values({0},{1},{2},{3},{4})", iUserID, arrIPID[i].PanelId, i, arrIPID[i].RowSpan, iMasterTypeId);
                        cmd = m_db.GetSqlStringCommand(strQry);
                        iRes = m_db.ExecuteNonQuery(cmd,m_Trans);    
                    }
                    m_Trans.Commit();
                }
                catch (Exception e)
                {
                    strErrorMsg = e.Message;
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    return 0;
                }
            }
            return 1;

        }
        #endregion
    }
}
