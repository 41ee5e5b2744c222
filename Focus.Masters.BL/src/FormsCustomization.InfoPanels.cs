/*
 * Reads and writes info-panel definitions for master forms: the panel rows, their field or
 * variable lists, and each user's panel order. All methods share the m_db database object, which
 * is created from the company id on first use. The read methods build SQL text, stream the rows
 * through an IDataReader into data-struct arrays, and report errors through the ref strErrorMsg
 * string; they return null or a partial array rather than throwing. GetInfoPanels and
 * GetFormInfoPanelDetails call getInfoPanelFields for every panel row, and call
 * getInfoPanelVariables when iBuildfrom is 3; those two helpers rely on m_db already being set.
 * SaveInfoPanel inserts or updates a panel and then replaces its child rows by delete-then-insert,
 * while AttachInfoPanels rewrites a user's panel order inside one transaction held in m_dbCon and
 * m_Trans.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

using SqlDbType = System.Data.SqlDbType;
using SqlParameter = System.Data.SqlClient.SqlParameter;


#endregion

namespace Focus.Masters.BL
{
    /// <summary>
    /// Class for custom Form adding the fields as well as infopanels
    /// </summary>
    public partial class FormsCustomization
    {
        /// <summary>
        /// Lists the user-visible fields of one form as IdNamePair items: ID is the form id, Name
        /// is the caption and Tag is the variable name. On any error it stores the message in
        /// strErrorMsg and returns null, not an empty array, so callers must test for null.
        /// </summary>
        public IdNamePair[] GetFormVariables(int iFormTypeId, int iCompanyId, ref string strErrorMsg)
        {
            // m_db is created once per instance from iCompanyId and reused afterwards. A later
            // call with a different company id therefore still talks to the first company's
            // database.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            List<IdNamePair> lstCol = new List<IdNamePair>();
            try
            {
                // The WHERE clause drops internal standard fields, two data type ids, the two file
                // caption rows and any row whose iTableType is non-zero. iFormTypeId is an int, so
                // only digits are formatted into the text.
                string strSql = string.Format("select sVariableName as Code,sCaption Name " +
                                              "from vmuCore_FormFields With (ReadUncommitted)  where iFormId={0} and bInternalStdField=0 and  iDataTypeId not in(7,10) " +
                                              " and sCaption not in ('File Name','File Size') and iTableType=0", iFormTypeId);

                dbCmd = m_db.GetSqlStringCommand(strSql);
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        // Every pair carries the requested form id as its ID, so callers tell the
                        // fields apart by Tag and Name.
                        IdNamePair Col = new IdNamePair
                                             {
                                                 ID = iFormTypeId,
                                                 Name = dr["Name"].ToString(),
                                                 Tag = dr["Code"].ToString()
                                             };
                        lstCol.Add(Col);
                    }
                }
                // A form with no matching fields yields an empty array, not null.
                return lstCol.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // The connection is closed only when the command has one and it is still open; the
                // using block has already disposed the reader by the time this runs.
                if ((dbCmd != null) && (dbCmd.Connection != null) && (dbCmd.Connection.State == System.Data.ConnectionState.Open))
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Loads a single panel with iTypeId 1, together with its field list and, when iBuildfrom
        /// is 3, its variable list. The user's sequence row for this panel, if one exists, supplies
        /// Row, RowSpan and IsAdded.
        /// </summary>
        public InfoPanel GetFormInfoPanelDetails(int iPanelId, int iUserID, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            try
            {
                string strSql = string.Empty;
                // The LEFT JOIN keeps a panel even when iUserID has no sequence row for it; the
                // isnull defaults then give bAttach 0, Row 0 and iRowSpan 1. The inner join to
                // cCore_MasterDef drops the panel completely when its iMasterTypeId has no
                // definition row. TableName is 'vm' + module + '_' + master name, e.g. module X
                // and master Y give vmX_Y. Rows are sorted by attached user first, then by
                // sequence.
                strSql = string.Format(@"SELECT     dbo.cCore_MasterInfoPanels.sPanelName, dbo.cCore_MasterInfoPanels.sDesc, dbo.cCore_MasterInfoPanels.iMasterTypeId, 
                                          dbo.cCore_MasterInfoPanels.iPanelType, dbo.cCore_MasterInfoPanels.iTime,dbo.cCore_MasterInfoPanels.iTypeId, dbo.cCore_MasterInfoPanels.bRecordChange, dbo.cCore_MasterInfoPanels.iBuildfrom, 
                                          isnull(dbo.cCore_MasterInfoPanels.sQuery,'') as sQuery, isnull(dbo.cCore_MasterInfoPanels.sUrl,'') sUrl, cCore_MasterInfoPanels.iPanelId,
                                          isnull(cCore_MasterInfoPanelSeq.iUserId,0) bAttach,
                                          'vm'+cCore_MasterDef.sModule+'_'+cCore_MasterDef.sMasterName as TableName,isnull(cCore_MasterInfoPanelSeq.iSequence,0) As Row,isnull(cCore_MasterInfoPanelSeq.iRowSpan,1) as iRowSpan
                                        FROM         dbo.cCore_MasterInfoPanels  With (ReadUncommitted) LEFT OUTER JOIN
                                          (select * from cCore_MasterInfoPanelSeq  With (ReadUncommitted) where iUserId={0} and iPanelId={1}) cCore_MasterInfoPanelSeq ON cCore_MasterInfoPanels.iPanelId = cCore_MasterInfoPanelSeq.iPanelId
                                        join cCore_MasterDef  With (ReadUncommitted) on cCore_MasterDef.iMasterTypeId=cCore_MasterInfoPanels.iMasterTypeId
                                        where cCore_MasterInfoPanels.iPanelId={1} and cCore_MasterInfoPanels.itypeid=1  order by  isnull(cCore_MasterInfoPanelSeq.iUserId,0) desc,iSequence                    
                                          ", iUserID, iPanelId);
                // When no row matches the panel id, a default-constructed InfoPanel is returned,
                // not null.
                InfoPanel objPanelDtls = new InfoPanel();

                dbCmd = m_db.GetSqlStringCommand(strSql);
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    // Each row replaces the previous object, so if the query returns several rows
                    // the last one in the ORDER BY wins.
                    while (dr.Read())
                    {
                        // bAttach holds the sequence row's iUserId, and Convert.ToBoolean turns
                        // any non-zero value into true. For example, user 5 gives IsAdded true,
                        // and a missing row gives 0 and false. The IPanelType cast accepts any int
                        // without checking that it is a defined member. Each row runs further
                        // queries through m_db: one for fields and, only when iBuildfrom equals 3,
                        // one for variables; otherwise VariableColumns stays null.
                        objPanelDtls = new InfoPanel()
                                           {
                                               PanelId = Convert.ToInt32(dr["iPanelId"]),
                                               Caption = dr["sPanelName"].ToString(),
                                               PanelType = (IPanelType)Convert.ToInt32(dr["iPanelType"]),
                                               Desc = dr["sDesc"].ToString(),
                                               MasterTypeId = Convert.ToInt32(dr["iMasterTypeId"]),
                                               RecordChange = Convert.ToBoolean(dr["bRecordChange"]),
                                               IsAdded = Convert.ToBoolean(dr["bAttach"]),
                                               Buildfrom = Convert.ToByte(dr["iBuildfrom"]),
                                               Time = Convert.ToInt32(dr["iTime"]),
                                               Query = dr["sQuery"].ToString(),
                                               Url = dr["sUrl"].ToString(),
                                               Row = Convert.ToInt32(dr["Row"]),
                                               RowSpan = Convert.ToInt32(dr["iRowSpan"]),
                                               TypeID = Convert.ToInt32(dr["iTypeId"]),
                                               TableName = dr["TableName"].ToString(),
                                               FieldsColumns = getInfoPanelFields(Convert.ToInt32(dr["iPanelId"])),
                                               VariableColumns = Convert.ToByte(dr["iBuildfrom"]) == 3
                                                                     ? getInfoPanelVariables(Convert.ToInt32(dr["iPanelId"]))
                                                                     : null
                                           };
                    }
                }
                return objPanelDtls;
            }
            catch (Exception)
            {
                // Conversion or query failures here return null, and strErrorMsg is left untouched
                // by this method.
                return null;
            }
            finally
            {
                if ((dbCmd != null) && (dbCmd.Connection != null) && (dbCmd.Connection.State == System.Data.ConnectionState.Open))
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Reads the field rows for one panel, matched on iIndoPanelID, in whatever order the
        /// database returns them. It uses m_db directly without creating it, so the public method
        /// that calls it must have set m_db first. Any exception is swallowed and turned into a
        /// null array, not an empty one.
        /// </summary>
        private InfoPanelFields[] getInfoPanelFields(int iPanelId)
        {
            List<InfoPanelFields> lstInfoPanelFields = new List<InfoPanelFields>();
            DbCommand dbCmd = null;
            try
            {
                string strQuery = "";
                strQuery = "select sFieldName,sCaption,iSeq from dbo.cCore_MasterInfoPanelFields With (ReadUncommitted)  where iIndoPanelID=" +
                           iPanelId.ToString();

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        // iSeq is narrowed with Convert.ToByte, so a value outside 0 to 255 throws
                        // OverflowException. The catch then returns null for the whole panel's
                        // field list.
                        InfoPanelFields objPanelFields = new InfoPanelFields
                                                             {
                                                                 FieldName = dr["sFieldName"].ToString(),
                                                                 Caption = dr["sCaption"].ToString(),
                                                                 Sequence = Convert.ToByte(dr["iSeq"])
                                                             };
                        lstInfoPanelFields.Add(objPanelFields);
                    }
                }
                return lstInfoPanelFields.ToArray();
            }
            catch
            {
                return null;
            }
            finally
            {
                if ((dbCmd != null) && (dbCmd.Connection != null) && (dbCmd.Connection.State == System.Data.ConnectionState.Open))
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Reads the variable rows of one panel from cCore_InfoPanelVariables. Like
        /// getInfoPanelFields, it needs m_db to be set beforehand and turns any exception into a
        /// null result.
        /// </summary>
        private VariableDtls[] getInfoPanelVariables(int iPanelId)
        {
            DbCommand dbCmd = null;
            List<VariableDtls> lstInfoPanelVars = new List<VariableDtls>();
            try
            {
                string strQuery = "";
                strQuery = "select * from cCore_InfoPanelVariables With (ReadUncommitted)  where iPanelId=" + iPanelId.ToString();

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                // A CommandTimeout of 0 lets the query run with no time limit.
                dbCmd.CommandTimeout = 0;
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        // The sValue column becomes VariableName, the reverse of SaveInfoPanel,
                        // which writes VariableName into sValue.
                        VariableDtls objPanelVariable = new VariableDtls
                                                            {
                                                                VariableName = dr["sValue"].ToString(),
                                                                Caption = dr["sCaption"].ToString()
                                                            };
                        lstInfoPanelVars.Add(objPanelVariable);
                    }
                }
                return lstInfoPanelVars.ToArray();
            }
            catch
            {
                return null;
            }
            finally
            {
                if ((dbCmd != null) && (dbCmd.Connection != null) && (dbCmd.Connection.State == System.Data.ConnectionState.Open))
                    dbCmd.Connection.Close();
            }
        }

        ///<summary>
        /// To Save the info panel
        /// </summary>
        /// <returns>interger with unique id infopanel</returns>

        public int SaveInfoPanel(InfoPanel objInfoPanel, ref string strErrorMsg, int iCompanyId)
        {
            // Saves a panel by id. If a row with the same iPanelId and iTypeId exists it is
            // updated; otherwise a new row is inserted and its identity becomes the panel id. Then
            // the panel's variable rows (iBuildfrom 3) or field rows (any other value) are
            // replaced. Returns the panel id, or 0 on failure.
            DbCommand dbCmd = null;
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                string strSql = "";
                string strQuery = "";
                // buildForm is the 0 or 1 form of RecordChange, written to bRecordChange; it is
                // separate from Buildfrom, which goes to iBuildfrom.
                int buildForm = objInfoPanel.RecordChange ? 1 : 0;
                // iBuildForm is the value written to the iPanelType column: 0 for panel type 0, 8
                // for IPanelType.Url, and -1 for every other panel type.
                int iBuildForm = -1;
                // iPanel starts as the caller's PanelId and is replaced only on the insert path,
                // by the new identity.
                int iPanel = objInfoPanel.PanelId;
                if (objInfoPanel.PanelType == 0)
                    iBuildForm = 0;
                else if (objInfoPanel.PanelType == IPanelType.Url)
                    iBuildForm = 8;

                string strQuery1 = string.Empty;
                // The existence check matches both iPanelId and iTypeId. A panel id that exists
                // only under another iTypeId therefore takes the insert path and gets a new id.
                string strSqlCheck = string.Format("Select count(*) from cCore_MasterInfoPanels where iPanelId={0} and iTypeId={1}",
                                                   objInfoPanel.PanelId, objInfoPanel.TypeID);
                int count = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSqlCheck));
                if (count <= 0)
                {
                    // The numeric columns are formatted into the SQL text, and the four string
                    // columns are bound as parameters by AddInfoPanelParameters. The trailing
                    // select @@IDENTITY hands the new iPanelId back to ExecuteScalar.
                    strSql = string.Format(
                        "insert into cCore_MasterInfoPanels(sPanelName,sDesc,iMasterTypeId,iPanelType,iTime,bRecordChange,iBuildfrom,sQuery,sUrl,iRowSpan,iTypeId)" +
                        "values(@sPanelName,@sDesc,{0},{1},{2},{3},{4},@sQuery,@sUrl,{5},{6});select @@IDENTITY",
                        objInfoPanel.MasterTypeId, iBuildForm, objInfoPanel.Time,
                        buildForm, objInfoPanel.Buildfrom, objInfoPanel.RowSpan,
                        objInfoPanel.TypeID);
                    dbCmd = m_db.GetSqlStringCommand(strSql);
                    AddInfoPanelParameters(dbCmd, objInfoPanel);
                    iPanel = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));
                    // A zero identity counts as failure: strErrorMsg is cleared to an empty string
                    // and 0 is returned without touching any child rows.
                    if (iPanel == 0)
                    {
                        strErrorMsg = "";
                        return 0;
                    }
                    else if (iPanel > 0)
                    {
                        // Each save rewrites only one child table, chosen by Buildfrom: variables
                        // when it is 3, fields otherwise.
                        if (objInfoPanel.Buildfrom == 3)
                        {
                            // When VariableColumns is null or empty, nothing is deleted, so any
                            // existing variable rows stay as they are.
                            if ((objInfoPanel.VariableColumns != null) && (objInfoPanel.VariableColumns.Length > 0))
                            {
                                // Delete-then-insert replaces the whole variable list. Each
                                // statement runs on its own, with no transaction around them, so
                                // an error partway leaves only the rows written before it.
                                strQuery = string.Format("DELETE FROM cCore_InfoPanelVariables WHERE iPanelId={0}", iPanel);
                                dbCmd = m_db.GetSqlStringCommand(strQuery);
                                m_db.ExecuteNonQuery(dbCmd);
                                for (int i = 0; i < objInfoPanel.VariableColumns.Length; i++)
                                {
                                    strSql = string.Format(
                                        "insert into cCore_InfoPanelVariables (sCaption,sValue,iPanelId) values(@sCaption,@sValue,{0})",
                                        iPanel);
                                    dbCmd = m_db.GetSqlStringCommand(strSql);
                                    m_db.AddInParameter(dbCmd, "@sCaption", DbType.String, objInfoPanel.VariableColumns[i].Caption ?? string.Empty);
                                    m_db.AddInParameter(dbCmd, "@sValue", DbType.String, objInfoPanel.VariableColumns[i].VariableName ?? string.Empty);
                                    m_db.ExecuteNonQuery(dbCmd);
                                }
                            }
                        }
                        else
                        {
                            // Unlike the variable branch, the field rows are always deleted.
                            // FieldsColumns must not be null: a null array throws at .Length and
                            // ends in the catch after the panel row has already been written.
                            strQuery = string.Format("DELETE FROM cCore_MasterInfoPanelFields WHERE iIndoPanelID={0}", iPanel);
                            dbCmd = m_db.GetSqlStringCommand(strQuery);
                            m_db.ExecuteNonQuery(dbCmd);
                            for (int i = 0; i < objInfoPanel.FieldsColumns.Length; i++)
                            {
                                // Sequence and the panel id are formatted into the text, while
                                // FieldName and Caption are bound as parameters, with null sent as
                                // an empty string.
                                strSql = string.Format(
                                    "insert into cCore_MasterInfoPanelFields (sFieldName,sCaption,iSeq,iIndoPanelID) values(@sFieldName,@sCaption,{0},{1})",
                                    objInfoPanel.FieldsColumns[i].Sequence, iPanel);
                                dbCmd = m_db.GetSqlStringCommand(strSql);
                                m_db.AddInParameter(dbCmd, "@sFieldName", DbType.String, objInfoPanel.FieldsColumns[i].FieldName ?? string.Empty);
                                m_db.AddInParameter(dbCmd, "@sCaption", DbType.String, objInfoPanel.FieldsColumns[i].Caption ?? string.Empty);
                                int FieldsColumns = m_db.ExecuteNonQuery(dbCmd);
                            }
                        }
                    }
                }
                else
                {
                    // The update matches on iPanelId alone, even though the existence check also
                    // used iTypeId, and it writes TypeID back as well.
                    strQuery1 =
                        string.Format(
                            "Update  cCore_MasterInfoPanels Set sPanelName=@sPanelName,sDesc=@sDesc,iMasterTypeId={0},iPanelType={1},iTime={2},bRecordChange={3},iBuildfrom={4},sQuery=@sQuery,sUrl=@sUrl,iRowSpan={5},iTypeId={6} where iPanelId={7}",
                            objInfoPanel.MasterTypeId, iBuildForm, objInfoPanel.Time,
                            buildForm, objInfoPanel.Buildfrom, objInfoPanel.RowSpan,
                            objInfoPanel.TypeID, objInfoPanel.PanelId);
                    dbCmd = m_db.GetSqlStringCommand(strQuery1);
                    AddInfoPanelParameters(dbCmd, objInfoPanel);
                    m_db.ExecuteNonQuery(dbCmd);
                    // This is the same child-row replacement as on the insert path, keyed by the
                    // caller's PanelId.
                    if (objInfoPanel.Buildfrom == 3)
                    {
                        if ((objInfoPanel.VariableColumns != null) && (objInfoPanel.VariableColumns.Length > 0))
                        {
                            strQuery = string.Format("DELETE FROM cCore_InfoPanelVariables WHERE iPanelId={0}", iPanel);
                            dbCmd = m_db.GetSqlStringCommand(strQuery);
                            m_db.ExecuteNonQuery(dbCmd);
                            for (int i = 0; i < objInfoPanel.VariableColumns.Length; i++)
                            {
                                strSql = string.Format(
                                    "insert into cCore_InfoPanelVariables (sCaption,sValue,iPanelId) values(@sCaption,@sValue,{0})",
                                    iPanel);
                                dbCmd = m_db.GetSqlStringCommand(strSql);
                                m_db.AddInParameter(dbCmd, "@sCaption", DbType.String, objInfoPanel.VariableColumns[i].Caption ?? string.Empty);
                                m_db.AddInParameter(dbCmd, "@sValue", DbType.String, objInfoPanel.VariableColumns[i].VariableName ?? string.Empty);
                                m_db.ExecuteNonQuery(dbCmd);
                            }
                        }
                    }
                    else
                    {
                        strQuery = string.Format("DELETE FROM cCore_MasterInfoPanelFields WHERE iIndoPanelID={0}", iPanel);
                        dbCmd = m_db.GetSqlStringCommand(strQuery);
                        m_db.ExecuteNonQuery(dbCmd);
                        for (int i = 0; i < objInfoPanel.FieldsColumns.Length; i++)
                        {
                            strSql = string.Format(
                                "insert into cCore_MasterInfoPanelFields (sFieldName,sCaption,iSeq,iIndoPanelID) values(@sFieldName,@sCaption,{0},{1})",
                                objInfoPanel.FieldsColumns[i].Sequence, iPanel);
                            dbCmd = m_db.GetSqlStringCommand(strSql);
                            m_db.AddInParameter(dbCmd, "@sFieldName", DbType.String, objInfoPanel.FieldsColumns[i].FieldName ?? string.Empty);
                            m_db.AddInParameter(dbCmd, "@sCaption", DbType.String, objInfoPanel.FieldsColumns[i].Caption ?? string.Empty);
                            int FieldsColumns = m_db.ExecuteNonQuery(dbCmd);
                        }
                    }
                }
                // Returns the new identity after an insert, or the unchanged PanelId after an
                // update.
                return iPanel;
            }
            catch (Exception ex)
            {
                // The message is appended after a newline to whatever text the caller passed in;
                // the other methods overwrite strErrorMsg instead.
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                return 0;
            }
        }

        private void AddInfoPanelParameters(DbCommand dbCmd, InfoPanel objInfoPanel)
        {
            m_db.AddInParameter(dbCmd, "@sPanelName", DbType.String, objInfoPanel.Caption ?? string.Empty);
            m_db.AddInParameter(dbCmd, "@sDesc", DbType.String, objInfoPanel.Desc ?? string.Empty);
            m_db.AddInParameter(dbCmd, "@sQuery", DbType.String, objInfoPanel.Query ?? string.Empty);
            m_db.AddInParameter(dbCmd, "@sUrl", DbType.String, objInfoPanel.Url ?? string.Empty);
        }

        /// <summary>
        /// Getting the info panels details
        /// </summary>
        public InfoPanel[] GetInfoPanels(int iFormId, int iUserID, int iCompanyId, ref string strErrorMsg)
        {
            // Returns every panel with iTypeId 1 whose iMasterTypeId is 0 or iFormId, so panels of
            // master type 0 appear on every form. Each panel also gets its fields and, for
            // iBuildfrom 3, its variables, through extra queries per row.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            try
            {
                string strSql = string.Empty;
                // Unlike GetFormInfoPanelDetails, iRowSpan here comes from the panel row rather
                // than the user's sequence row, and cCore_MasterDef is LEFT joined so that master
                // type 0 panels are kept. The ORDER BY lists the user's attached panels first, by
                // iSequence, so the array follows the order that AttachInfoPanels stored.
                strSql = string.Format(@"SELECT     dbo.cCore_MasterInfoPanels.sPanelName, dbo.cCore_MasterInfoPanels.sDesc, dbo.cCore_MasterInfoPanels.iMasterTypeId, 
                                          dbo.cCore_MasterInfoPanels.iPanelType, dbo.cCore_MasterInfoPanels.iTime,dbo.cCore_MasterInfoPanels.iTypeId, dbo.cCore_MasterInfoPanels.bRecordChange, dbo.cCore_MasterInfoPanels.iBuildfrom, 
                                          isnull(dbo.cCore_MasterInfoPanels.sQuery,'') as sQuery, isnull(dbo.cCore_MasterInfoPanels.sUrl,'') sUrl, cCore_MasterInfoPanels.iPanelId,
                                          isnull(cCore_MasterInfoPanelSeq.iUserId,0) bAttach,
                                          'vm'+cCore_MasterDef.sModule+'_'+cCore_MasterDef.sMasterName as TableName,isnull(cCore_MasterInfoPanelSeq.iSequence,0) As Row,isnull(cCore_MasterInfoPanels.iRowSpan,1) as iRowSpan
                                        FROM         dbo.cCore_MasterInfoPanels  With (ReadUncommitted) LEFT OUTER JOIN
                                          (select * from cCore_MasterInfoPanelSeq  With (ReadUncommitted) where iUserId={0} and iMasterTypeId={1}) cCore_MasterInfoPanelSeq ON cCore_MasterInfoPanels.iPanelId = cCore_MasterInfoPanelSeq.iPanelId
                                        and cCore_MasterInfoPanelSeq.iMasterTypeId={1}
                                        LEFT join cCore_MasterDef  With (ReadUncommitted) on cCore_MasterDef.iMasterTypeId=cCore_MasterInfoPanels.iMasterTypeId
                                        where cCore_MasterInfoPanels.iMasterTypeId IN (0,{1})and cCore_MasterInfoPanels.iTypeId=1  order by  isnull(cCore_MasterInfoPanelSeq.iUserId,0) desc,iSequence                    
                                          ", iUserID, iFormId);

                List<InfoPanel> lstPanelDtls = new List<InfoPanel>();

                dbCmd = m_db.GetSqlStringCommand(strSql);
                // Timeout 0 lets the query run with no time limit, as several nested queries run
                // per panel.
                dbCmd.CommandTimeout = 0;
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        InfoPanel objPanelDtls = new InfoPanel
                                                     {
                                                         PanelId = Convert.ToInt32(dr["iPanelId"]),
                                                         Caption = dr["sPanelName"].ToString(),
                                                         PanelType = (IPanelType)Convert.ToInt32(dr["iPanelType"]),
                                                         Desc = dr["sDesc"].ToString(),
                                                         MasterTypeId = Convert.ToInt32(dr["iMasterTypeId"]),
                                                         RecordChange = Convert.ToBoolean(dr["bRecordChange"]),
                                                         IsAdded = Convert.ToBoolean(dr["bAttach"]),
                                                         Buildfrom = Convert.ToByte(dr["iBuildfrom"]),
                                                         Time = Convert.ToInt32(dr["iTime"]),
                                                         Query = dr["sQuery"].ToString(),
                                                         Url = dr["sUrl"].ToString(),
                                                         Row = Convert.ToInt32(dr["Row"]),
                                                         RowSpan = Convert.ToInt32(dr["iRowSpan"]),
                                                         TypeID = Convert.ToInt32(dr["iTypeId"]),
                                                         TableName = dr["TableName"].ToString(),
                                                         FieldsColumns = getInfoPanelFields(Convert.ToInt32(dr["iPanelId"])),
                                                         VariableColumns = Convert.ToByte(dr["iBuildfrom"]) == 3
                                                                               ? getInfoPanelVariables(Convert.ToInt32(dr["iPanelId"]))
                                                                               : null
                                                     };
                        lstPanelDtls.Add(objPanelDtls);
                    }
                }
                // An empty array means that no panels matched the form.
                return lstPanelDtls.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if ((dbCmd.Connection != null) && (dbCmd.Connection.State == ConnectionState.Open)) dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// To attach the list of infopanels
        /// </summary>
        public int AttachInfoPanels(InfoPanel[] arrIPanels, int iUserID, int iFormTypeId, int iCompanyId, ref string strErrorMsg)
        {
            // Rewrites one user's panel layout for one form. Every panel in arrIPanels loses its
            // sequence row for iUserID and iFormTypeId, and only the panels with IsAdded set get a
            // new row, numbered from 0 in array order. Returns 1 after commit, or 0 after rollback
            // with the message in strErrorMsg.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            // strCsv lists every panel id, attached or not; for example, ids 4, 7 and 9 give
            // "4,7,9" for the IN clause. This deletes the stored rows of detached panels too.
            string strCsv = string.Join(",", arrIPanels.Select(p => p.PanelId.ToString()).ToArray());
            int[] array = arrIPanels.Where(p => p.IsAdded).Select(p => p.PanelId).ToArray();
            // arrIPanels1 keeps the attached panels in their given order. Its index becomes
            // iSequence, so each panel's position in the caller's array decides its display order.
            InfoPanel[] arrIPanels1 = arrIPanels.Where(p => p.IsAdded).ToArray();
            int result = 0;
            // The connection is kept both in the local dbCon, which is disposed in finally, and in
            // the shared m_dbCon field, which m_Trans is begun on.
            DbConnection dbCon = m_dbCon = m_db.CreateConnection();
            try
            {
                m_dbCon.Open();
                // The delete and all the inserts run on m_Trans, so either the whole new layout is
                // saved or none of it is.
                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                string strQuery = string.Format(
                    "delete from cCore_MasterInfoPanelSeq where iUserId={0} and iPanelId in ({1}) and iMasterTypeId={2}",
                    iUserID, strCsv, iFormTypeId);
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                int res = m_db.ExecuteNonQuery(dbCmd, m_Trans);
                for (int i = 0; i < arrIPanels1.Length; i++)
                {
                    // For example, attached panels [7, 4] with row spans 2 and 1 produce the rows
                    // (user, 7, 0, 2, form) and (user, 4, 1, 1, form).
                    string strSql =
                        string.Format(
                            "insert into cCore_MasterInfoPanelSeq (iUserId,iPanelId,iSequence,iRowSpan,iMasterTypeId) values({0},{1},{2},{3},{4})",
                            iUserID, arrIPanels1[i].PanelId, i, arrIPanels1[i].RowSpan, iFormTypeId);
                    dbCmd = m_db.GetSqlStringCommand(strSql);
                    result = m_db.ExecuteNonQuery(dbCmd, m_Trans);
                }
                m_Trans.Commit();
            }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
                m_Trans.Rollback();
                return 0;
            }
            finally
            {
                // Disposing the connection closes it whether the transaction committed or rolled
                // back.
                if (dbCon != null)
                    dbCon.Dispose();
            }
            return 1;
        }

        ///  <summary>
        /// Getting Coulmns from Query executed
        ///  </summary>
        public FieldsDtls[] GetColumnsFromQuery(string strQuery, int iCompanyId, ref string strErrorMsg)
        {
            // Finds the column names a panel query would return by executing it and reading the
            // reader's column metadata, without reading any rows. FieldId is the zero-based column
            // position, and FieldName and Caption are both the column name.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            List<FieldsDtls> lstColumns = new List<FieldsDtls>();

            try
            {

                // Every occurrence of the text "@iFormId" is replaced with 0 before the query
                // runs, so no parameter needs binding. For example, "where iMasterTypeId=@iFormId"
                // runs as "where iMasterTypeId=0".
                strQuery = strQuery.Replace("@iFormId", "0");

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    // FieldCount is available straight after ExecuteReader, so a query that
                    // returns no rows still yields its full column list.
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        FieldsDtls objInfoPanel = new FieldsDtls
                                                      {
                                                          FieldId = i,
                                                          FieldName = dr.GetName(i),
                                                          Caption = dr.GetName(i)
                                                      };
                        lstColumns.Add(objInfoPanel);
                    }
                }

                return lstColumns.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                // On error, the columns gathered so far, usually none, are returned along with the
                // message, so callers get an empty array rather than null.
                return lstColumns.ToArray();
            }
            finally
            {
                if ((dbCmd != null) && (dbCmd.Connection != null) && (dbCmd.Connection.State == System.Data.ConnectionState.Open))
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// To Delete the InfoPanel.
        /// </summary>
        /// <param name="iPanelID">Info Panel id of the panel to be deleted</param>
        /// <param name="strErrorMsg">Error message field returned to if any</param>
        /// <returns>dashboards and dashlets that still use the panel</returns>
        public IdNamePair[] DeleteInfoPanel(int iPanelID, int iCompanyId, ref string strErrorMsg)
        {
            // Deletes a panel unless a dashlet still refers to it. The returned array holds the
            // blocking dashboard and dashlet names. An empty array means either that the delete
            // ran or that it failed, and the two cases are told apart only by strErrorMsg.
            DbCommand dbCmd = null;
            List<IdNamePair> lstCol = new List<IdNamePair>();
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                // Dashlets whose iCustomReportId equals the panel id block the delete. Each match
                // becomes ID = panel id, Name = dashboard title and Tag = dashlet title.
                string strSql = string.Format(@"select DB.sTitle DashboardName,cCore_DashletDetails.sTitle as DashletName from cCore_DashletDetails With (ReadUncommitted) 
join cCore_DashboardDef DB  With (ReadUncommitted) on DB.iDashboardId=cCore_DashletDetails.iDashboardId
where iCustomReportId={0}", iPanelID);
                dbCmd = m_db.GetSqlStringCommand(strSql);
                using (IDataReader dr=m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        lstCol.Add(new  IdNamePair(){ID=iPanelID,Name=dr[0].ToString(),Tag=dr[1].ToString()});
                    }
                }
                // A non-empty list returns before any delete statement runs, so nothing is
                // removed.
                if (lstCol.Count > 0)
                {
                    return lstCol.ToArray();
                }

                // One batch deletes the field rows, then the variable rows, then the panel row
                // itself, limited to iTypeId 1, so the child rows go before their parent.
                string strQuery = string.Format(@"delete from cCore_MasterInfoPanelFields 
WHERE iIndoPanelID={0}  delete from cCore_InfoPanelVariables WHERE iPanelId={0} delete from cCore_MasterInfoPanels where iPanelId={0} and iTypeId=1", iPanelID);
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                // res is the affected-row count reported for the batch; the zero and non-zero
                // outcomes both return the same empty array.
                int res = m_db.ExecuteNonQuery(dbCmd);
                if (res == 0)
                {
                    return lstCol.ToArray();
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return lstCol.ToArray();
            }
            finally
            {
                if ((dbCmd != null) && (dbCmd.Connection != null) && (dbCmd.Connection.State == System.Data.ConnectionState.Open))
                    dbCmd.Connection.Close();
            }
            return lstCol.ToArray();
        }

        public int getFieldValue(int iFormTypeId, string sFieldName,string sCaption, int BuildForm, int iCompanyId)
        {
            // Finds the iFieldId of a form field by its caption plus either its field name
            // (BuildForm 1) or its variable name (any other BuildForm value). Returns -1 for a
            // negative form id or any error, 0 when nothing matches, and the last row's id when
            // several rows match.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // strErrorMsg is a local variable here, so the error text is discarded and callers see
            // only -1.
            string strErrorMsg = string.Empty;
            int iFieldId = 0;
            DbCommand dbCmd = null;
            try
            {
                if (iFormTypeId < 0)
                {
                    return -1;
                }
                string strSql = string.Empty;
                if (BuildForm == 1)
                {
                    strSql = string.Format("select iFieldId from vmuCore_FormFields where iFormId={0} and sCaption=@sCaption and sFieldName=@sFieldName",
                   iFormTypeId);
                }
                else
                {
                    strSql = string.Format("select iFieldId from vmuCore_FormFields where iFormId={0} and sCaption=@sCaption and sVariableName=@sFieldName",
                    iFormTypeId);
                }
                dbCmd = m_db.GetSqlStringCommand(strSql);
                // The caption and name are bound as parameters, with null sent as an empty string,
                // which then matches only empty stored values.
                m_db.AddInParameter(dbCmd, "@sCaption", DbType.String, sCaption ?? string.Empty);
                m_db.AddInParameter(dbCmd, "@sFieldName", DbType.String, sFieldName ?? string.Empty);
                dbCmd.CommandTimeout = 0;
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        // Each row overwrites iFieldId, so the last row read decides the result.
                        iFieldId = Convert.ToInt32(dr["iFieldId"]);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return -1;
            }
            return iFieldId;
        }

        public FormDetail GetFormCustomizationDtls(int iUserID, int iFormTypeId, int iCompanyId, int iLanguageId,
                                                   int iAltLanguageId, ref string strErrorMsg, ExModType objExModType = ExModType.System)
        {
            // The alternate language id is stored in the m_iAtlLang field and also passed on, so
            // it stays set on this instance after the call. Both boolean arguments of
            // GetFormDetails are passed as true here.
            m_iAtlLang = iAltLanguageId;
            return GetFormDetails(iFormTypeId, iUserID, iCompanyId, iLanguageId, true, true, ref strErrorMsg, m_iAtlLang,
                                  objExModType);
        }

       
        private List<FormFields> getFieldsByFromexmapping(int iFormFieldId, int iCompanyId,ref string strErrorMsg)
        {
            // Builds one FormFields entry for each row of cCore_FormsExMapping that belongs to a
            // form field id, and each entry carries exactly one FormsExMapping with that row's
            // mapping type and value. Returns null with strErrorMsg set on error; otherwise it
            // returns a list, which may be empty.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            string strSql = string.Empty;
            List<FormFields> lstFields = new List<FormFields>();
            try
            {
                // FieldId comes from Fex.iFieldId, but sFieldName and the data type id come from
                // the mapped field, reached through cCore_FormFields and cCore_Fields. The inner
                // joins drop any mapping whose mapped field has no matching rows.
                string strQuery = string.Format("select Fex.iFieldId,FEx.iMapFieldId,Fex.iMappingType,Fex.sValue,FF.sFieldName,ccf.iDatatypeId from cCore_FormsExMapping Fex " +
                                                "                                                      inner join cCore_FormFields FF on " +
                                                "                                                      FF.iFieldId=Fex.iMapFieldId inner join cCore_Fields CCf on " +
                                                "\t\t\t\t\t\t\t\t\t\t\t\t\t  ccf.iFieldId=ff.iFieldId  where Fex.iFormFieldId = {0}", iFormFieldId);
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                using(IDataReader dr=m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        FormFields objField = new FormFields();
                        objField.FieldId = Convert.ToInt32(dr["iFieldId"]);
                        objField.FieldName = Convert.ToString(dr["sFieldName"]);
                        objField.DataTypeId = Convert.ToInt32(dr["iDataTypeId"]);
                        FormsExMapping objFieldMap=new FormsExMapping();
                        List<FormsExMapping> lstFieldMap=new List<FormsExMapping>();
                        // iMappingType is narrowed with Convert.ToByte, so a value above 255
                        // throws and the whole result becomes null.
                        objFieldMap.MappingType = Convert.ToByte(dr["iMappingType"]);
                        objFieldMap.Value = Convert.ToString(dr["sValue"]);
                        lstFieldMap.Add(objFieldMap);
                        // Each field gets a one-element FieldMap, so two mapping rows for the same
                        // field produce two separate FormFields entries rather than one merged
                        // entry.
                        objField.FieldMap = lstFieldMap.ToArray();
                        lstFields.Add(objField);
                    }
                }
                
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if ((dbCmd != null) && (dbCmd.Connection != null) && (dbCmd.Connection.State == System.Data.ConnectionState.Open))
                    dbCmd.Connection.Close();
            }
            return lstFields;
        }
    }
}
