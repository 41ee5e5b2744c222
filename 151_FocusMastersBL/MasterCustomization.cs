using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Members of the master customisation that its pieces (018) and their callers use and no
    /// piece holds: saving a tab and an extra field, the master's info panels, the rebuild of a
    /// master's internal views and the GST setup's log.
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Adds a tab to a master and the table behind it. An existing tab name gives
        /// "Tab already exist" (the message the callers test) and 0; otherwise the new tab id,
        /// also written back into iTabid.
        /// </summary>
        public int SaveTab(int iFieldMasterID, int iMasterId, string strCaption, string strName, ref int iTabid, int iTabType,
                           string strAlias, string strTabFieldName, string strTabFieldCaption, ref string strErrorMsg, int iCompanyId,
                           bool bTableType = false, bool bDefault = false)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            string strTabName = (strName ?? "").Length == 0 ? (strCaption ?? "").Trim().Replace(' ', '_') : strName;
            if (CheckTabExist(strTabName, iMasterId))
            {
                strErrorMsg = "Tab already exist";
                return 0;
            }
            int iNewTabId = CreateMasterTabNew(strCaption, strTabName, strAlias ?? "", (TabType)iTabType, iFieldMasterID,
                                               strTabFieldName, strTabFieldCaption, iMasterId, iCompanyId, ref strErrorMsg);
            if (iNewTabId == 0)
            {
                return 0;
            }
            iTabid = iNewTabId;

            int iTableId = 0;
            string strTableName = string.Empty;
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (!SaveMasterTableNew(iMasterId, iNewTabId, bTableType, bDefault, ref iTableId, ref strTableName, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null) m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
            return iNewTabId;
        }

        /// <summary>
        /// Saves an extra field of a master in one transaction: a field whose table is not known
        /// yet (TableId 0) first gets its tab's table, then the field, its increment parts,
        /// captions, rules and external modules are saved (SaveField). Returns the field id, 0
        /// with strErrorMsg set when the save failed.
        /// </summary>
        public int SaveExtraField(AddField objAddField, ref string strErrorMsg, int iCompanyId, bool SavefromIE = false)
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
                    if (objAddField.TableId == 0)
                    {
                        int iTableId = 0;
                        string strTableName = objAddField.TableName ?? string.Empty;
                        if (!SaveMasterTableNew(objAddField.MasterTypeId, objAddField.TabId, objAddField.TableType,
                                                objAddField.FieldsDetails.IsDefault, ref iTableId, ref strTableName, ref strErrorMsg))
                        {
                            m_Trans.Rollback();
                            return 0;
                        }
                        objAddField.TableId = iTableId;
                        objAddField.TableName = strTableName;
                    }
                    if (!SaveField(ref objAddField, ref strErrorMsg, iCompanyId, SavefromIE))
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null) m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
            return objAddField.FieldsDetails.FieldId;
        }

        /// <summary>
        /// Rebuilds the internal views of a master type after one of its fields changed
        /// (pCore_CreateInternalViews), in the caller's transaction.
        /// </summary>
        private bool ExecutingCreateInternalViews(int iMasterTypeId, int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                DbCommand dbCmd = m_db.GetSqlStringCommand("exec pCore_CreateInternalViews @iMasterTypeId");
                m_db.AddInParameter(dbCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                if (m_Trans != null)
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);
                else
                    m_db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The info panels of a master (cCore_MasterInfoPanels of type 0; forms' panels are type 1)
        /// with the place and height the user gave each attached one; attached panels first, in
        /// their sequence. Null with strErrorMsg set when the read fails.
        /// </summary>
        public InfoPanel[] GetInfoPanels(int iMasterID, int iUserID, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            List<InfoPanel> lstPanels = new List<InfoPanel>();
            try
            {
                string strSql = @"SELECT P.iPanelId, P.sPanelName, P.sDesc, P.iMasterTypeId, P.iPanelType, P.iTime, P.iTypeId, P.bRecordChange, P.iBuildfrom,
                                    isnull(P.sQuery,'') as sQuery, isnull(P.sUrl,'') as sUrl, isnull(S.iUserId,0) as bAttach,
                                    'vm'+D.sModule+'_'+D.sMasterName as TableName, isnull(S.iSequence,0) as iRow, isnull(S.iRowSpan,1) as iRowSpan
                                  FROM cCore_MasterInfoPanels P With (ReadUncommitted)
                                  LEFT OUTER JOIN (select * from cCore_MasterInfoPanelSeq With (ReadUncommitted) where iUserId=@iUserId and iMasterTypeId=@iMasterTypeId) S on S.iPanelId = P.iPanelId
                                  JOIN cCore_MasterDef D With (ReadUncommitted) on D.iMasterTypeId = P.iMasterTypeId
                                  WHERE P.iMasterTypeId=@iMasterTypeId and isnull(P.iTypeId,0)=0
                                  ORDER BY isnull(S.iUserId,0) desc, isnull(S.iSequence,0)";
                dbCmd = m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(dbCmd, "@iUserId", DbType.Int32, iUserID);
                m_db.AddInParameter(dbCmd, "@iMasterTypeId", DbType.Int32, iMasterID);
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        lstPanels.Add(new InfoPanel
                        {
                            PanelId = Convert.ToInt32(dr["iPanelId"]),
                            PanelName = dr["sPanelName"].ToString(),
                            Caption = dr["sPanelName"].ToString(),
                            PanelType = (IPanelType)Convert.ToInt32(dr["iPanelType"]),
                            Desc = dr["sDesc"].ToString(),
                            MasterTypeId = Convert.ToInt32(dr["iMasterTypeId"]),
                            RecordChange = Convert.ToBoolean(dr["bRecordChange"]),
                            IsAdded = Convert.ToInt32(dr["bAttach"]) != 0,
                            Buildfrom = Convert.ToByte(dr["iBuildfrom"]),
                            Time = Convert.ToInt32(dr["iTime"]),
                            Query = dr["sQuery"].ToString(),
                            Url = dr["sUrl"].ToString(),
                            Row = Convert.ToInt32(dr["iRow"]),
                            RowSpan = Convert.ToInt32(dr["iRowSpan"]),
                            TypeID = Convert.ToInt32(dr["iTypeId"] == DBNull.Value ? 0 : dr["iTypeId"]),
                            TableName = dr["TableName"].ToString()
                        });
                    }
                }
                foreach (InfoPanel objPanel in lstPanels)
                {
                    objPanel.FieldsColumns = getInfoPanelFields(objPanel.PanelId);
                    objPanel.VariableColumns = objPanel.Buildfrom == 3 ? getInfoPanelVariables(objPanel.PanelId) : null;
                }
                return lstPanels.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// The GST setup's log (EnableGST and the GST field creations write each step's message).
        /// </summary>
        private void GSTErrorLogWriting(string strErrorMsg)
        {
            FConvert.LogFile("GSTFieldCreation.txt", DateTime.Now.ToString() + " " + strErrorMsg);
        }
    }
}
