/*
 * Persists and reads an AI assistant configuration for a company: one header row in cCore_AISetUp,
 * its entity rows in cCore_Entities and per-entity field rows in cCore_EntityDetails. Each write
 * method opens a connection from the lazily created company database and runs its statements in
 * one ReadUncommitted transaction. On success, SaveAISetUp, UpdateAISetUp, UpdateAISetUpHeader and
 * UpdateAccessToken then copy token, agent and project values into mCore_Company through
 * UpdateCompanyAIDetails, in the database returned for id -2. The loaders rebuild the setup tree,
 * and the other readers turn master definitions, menus and fixed phrases into IdNamePair lists of
 * names and comma-separated synonyms. Connection, transaction and database handles live in fields
 * that every call reuses, so an instance runs one operation at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;


namespace Focus.Masters.BL
{
    /// <summary>
    /// Apart from the database handle, the class caches no data between calls. The data methods
    /// take the company id on each call and report failures through a ref error string. LoadAISetUp
    /// is the exception: its header read is not wrapped in a catch.
    /// </summary>
    public class AI
    {
        private int m_iCompanyId = 0;
        public CalendarType m_objCalType = CalendarType.Gregorian;
        /// <summary>
        /// Holds the transaction of whichever method is running. Each write method reassigns it,
        /// and so does UpdateCompanyAIDetails, which runs only after the caller's own transaction
        /// has been committed and its connection disposed.
        /// </summary>
        private DbTransaction m_Trans = null;
        /// <summary>
        /// Holds the connection of the running write. The using blocks dispose it at the end of
        /// each method, but the field keeps referring to that disposed object until the next call
        /// replaces it.
        /// </summary>
        private DbConnection m_dbCon = null;
        /// <summary>
        /// Created on first use from the iCompanyId passed to that call and kept afterwards. Later
        /// calls on the same instance use this first database even when they pass a different
        /// company id.
        /// </summary>
        private Database m_db = null;
        /// <summary>
        /// Only stores the id; no database handle or connection is created until a method runs.
        /// </summary>
        public AI(int iCompanyId)
        {
            m_iCompanyId = iCompanyId;
        }
        /// <summary>
        /// Inserts a new setup when AISetUpId is 0 and returns the new id, or returns -1 with
        /// strErrorMsg set on failure. Any other AISetUpId skips the insert, still runs the company
        /// update further down, and returns that id unchanged.
        /// </summary>
        public int SaveAISetUp(int iCompanyId, AISetUp objAISetUp, ref string strErrorMsg)
        {
            // The handle is built once per instance; the same check opens every public data method
            // below.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            if (objAISetUp != null)
            {
                if (objAISetUp.AISetUpId == 0)
                {
                    // The using disposes the connection even when the try block returns early.
                    using (m_dbCon = m_db.CreateConnection())
                    {
                        try
                        {
                            m_dbCon.Open();
                            // The header and entity inserts share this transaction, so a failed
                            // entity insert also rolls back the header.
                            m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                            // Numbers and the flag are formatted into the SQL text, while strings
                            // go through the parameters added by AddSetUpParameters. The trailing
                            // SELECT returns @@Identity, or 0 through isnull. Example:
                            // NoOfResultsToDisplay 5, TokenCreatedDate 0 and IsOverrideServerIP
                            // true put 5, 0 and 1 into the values list.
                            sqlStr = string.Format("Insert into cCore_AISetUp (sAccessToken,iNoOfResults,sAgentName,sProjectId,iTokenCreatedDate,sServiceAccountFileName,bOverrideServerIP,sIPAddressFulfillment) values (@sAccessToken,{0},@sAgentName,@sProjectId,{1},@sServiceAccountFileName,{2},@sIPAddressFulfillment)\r\n                                 Select isnull(@@Identity,0) iAiSetUpId", objAISetUp.NoOfResultsToDisplay, objAISetUp.TokenCreatedDate, (objAISetUp.IsOverrideServerIP ? 1 : 0));
                            sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                            AddSetUpParameters(sqlcmd, objAISetUp);
                            // ExecuteScalar yields the first column of the SELECT that follows the
                            // insert, because the insert itself returns no result set.
                            int iAISetUpId = Convert.ToInt32(m_db.ExecuteScalar(sqlcmd, m_Trans));
                            // The new id is written back into the caller's object before
                            // InsertEntities runs, because InsertEntities reads it as the parent
                            // key of every cCore_Entities row.
                            objAISetUp.AISetUpId = iAISetUpId;
                            if (iAISetUpId > 0 && objAISetUp.AISetUpEntities?.Count > 0)
                            {
                                // A rollback happens when InsertEntities returns false or leaves
                                // any text in strErrorMsg, so the caller is expected to pass an
                                // empty string. If a null string arrives, reading Length throws
                                // and the catch below rolls back instead.
                                if (!InsertEntities(ref sqlcmd, ref m_Trans, objAISetUp, ref strErrorMsg) || strErrorMsg.Length > 0)
                                {
                                    m_Trans.Rollback();
                                    return -1;
                                }
                            }
                            // Reached only when the header, and any entities with their details,
                            // were all written.
                            m_Trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            strErrorMsg = ex.Message;
                            if (m_Trans != null) m_Trans.Rollback();
                            return -1;
                        }
                        finally
                        {
                            if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                            {
                                m_dbCon.Close();
                            }
                        }
                    }
                }
            }
            else if (objAISetUp == null)
            {
                strErrorMsg = "can not proceed with null object";
                return -1;
            }
            // The company copy runs in its own transaction after the commit above. A failure there
            // leaves the saved setup in place, only sets strErrorMsg, and the id is still returned
            // because the result is not checked. With IsRasa only AgentName must be non-empty.
            // Otherwise AccessToken, AgentName and ProjectId must all be non-empty, and they must
            // be non-null because Length is read directly.
            if (objAISetUp.IsRasa)
            {
                if (objAISetUp != null && objAISetUp.AgentName.Length > 0)
                {
                    UpdateCompanyAIDetails(iCompanyId, objAISetUp, true, ref strErrorMsg);
                }
            }
            else
            {
                if (objAISetUp != null && objAISetUp.AccessToken.Length > 0 && objAISetUp.AgentName.Length > 0 && objAISetUp.ProjectId.Length > 0)
                {
                    UpdateCompanyAIDetails(iCompanyId, objAISetUp, true, ref strErrorMsg);
                }
            }
            return objAISetUp.AISetUpId;
        }

        /// <summary>
        /// Adds the five string parameters shared by the insert and both header updates. Null
        /// values are stored as empty strings rather than NULL.
        /// </summary>
        private void AddSetUpParameters(DbCommand sqlcmd, AISetUp objAISetUp)
        {
            m_db.AddInParameter(sqlcmd, "@sAccessToken", DbType.String, objAISetUp.AccessToken ?? string.Empty);
            m_db.AddInParameter(sqlcmd, "@sAgentName", DbType.String, objAISetUp.AgentName ?? string.Empty);
            m_db.AddInParameter(sqlcmd, "@sProjectId", DbType.String, objAISetUp.ProjectId ?? string.Empty);
            m_db.AddInParameter(sqlcmd, "@sServiceAccountFileName", DbType.String, objAISetUp.ServiceAccountFileName ?? string.Empty);
            m_db.AddInParameter(sqlcmd, "@sIPAddressFulfillment", DbType.String, objAISetUp.IPAddressFulfillment ?? string.Empty);
        }

        /// <summary>
        /// Rewrites an existing header (AISetUpId above 0) and, when the object carries entities,
        /// replaces all of that setup's stored entities and details. Returns the id, or -1 on
        /// failure. An id of 0 or less skips the database work but still runs the company update.
        /// </summary>
        public int UpdateAISetUp(int iCompanyId, AISetUp objAISetUp, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            if (objAISetUp != null)
            {
                if (objAISetUp.AISetUpId > 0)
                {
                    using (m_dbCon = m_db.CreateConnection())
                    {
                        try
                        {
                            m_dbCon.Open();
                            // The header update, the deletes and the reinserts all run in this one
                            // transaction, so a failed reinsert restores the previous entities on
                            // rollback.
                            m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                            // The WHERE on iAiSetUpId limits the update to the header row being
                            // edited; the numeric values are formatted in just as in the insert.
                            sqlStr = string.Format(@"update cCore_AISetUp set sAccessToken=@sAccessToken,iNoOfResults={0},sAgentName=@sAgentName,sProjectId=@sProjectId,iTokenCreatedDate={1},sServiceAccountFileName=@sServiceAccountFileName,
                                        bOverrideServerIP={2},sIPAddressFulfillment=@sIPAddressFulfillment where iAiSetUpId={3}", objAISetUp.NoOfResultsToDisplay, objAISetUp.TokenCreatedDate, (objAISetUp.IsOverrideServerIP ? 1 : 0), objAISetUp.AISetUpId);
                            sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                            AddSetUpParameters(sqlcmd, objAISetUp);
                            m_db.ExecuteNonQuery(sqlcmd, m_Trans);
                            // A null or empty entity list leaves the stored entities untouched;
                            // only a non-empty list triggers delete-and-reinsert.
                            if (objAISetUp.AISetUpEntities?.Count > 0)
                            {
                                // Only the cCore_EntityDetails rows of this setup's entities are
                                // cleared. The detail rows are deleted before their parent entities.
                                sqlStr = string.Format("delete from cCore_EntityDetails where iEntityId in (select iEntityId from cCore_Entities where iAiSetUpId={0})", objAISetUp.AISetUpId);
                                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                                m_db.ExecuteNonQuery(sqlcmd, m_Trans);

                                sqlStr = string.Format("delete from cCore_Entities where iAiSetUpId={0}", objAISetUp.AISetUpId);
                                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                                m_db.ExecuteNonQuery(sqlcmd, m_Trans);
                                // InsertEntities creates fresh rows, so entity and detail ids
                                // change on every update with entities, while the header id is
                                // kept.
                                if (!InsertEntities(ref sqlcmd, ref m_Trans, objAISetUp, ref strErrorMsg) || strErrorMsg.Length > 0)
                                {
                                    m_Trans.Rollback();
                                    return -1;
                                }
                            }
                            m_Trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            strErrorMsg = ex.Message;
                            if (m_Trans != null) m_Trans.Rollback();
                            return -1;
                        }
                        finally
                        {
                            if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                            {
                                m_dbCon.Close();
                            }
                        }
                    }
                }
            }
            else if (objAISetUp == null)
            {
                strErrorMsg = "can not proceed with null object";
                return -1;
            }
            // Unlike SaveAISetUp, a Rasa setup reaches the company update without an AgentName
            // check.
            if (objAISetUp != null && objAISetUp.IsRasa)
            {
                UpdateCompanyAIDetails(iCompanyId, objAISetUp, true, ref strErrorMsg);
            }
            else if (objAISetUp != null && objAISetUp.AccessToken.Length > 0 && objAISetUp.AgentName.Length > 0 && objAISetUp.ProjectId.Length > 0)
            {
                UpdateCompanyAIDetails(iCompanyId, objAISetUp, true, ref strErrorMsg);
            }
            return objAISetUp.AISetUpId;
        }
        /// <summary>
        /// Runs the same header update as UpdateAISetUp but never touches cCore_Entities or
        /// cCore_EntityDetails, so stored entities survive whatever list the object carries. There
        /// is no IsRasa branch here: the company copy runs only when access token, agent name and
        /// project id are all non-empty.
        /// </summary>
        public int UpdateAISetUpHeader(int iCompanyId, AISetUp objAISetUp, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            if (objAISetUp != null)
            {
                if (objAISetUp.AISetUpId > 0)
                {
                    using (m_dbCon = m_db.CreateConnection())
                    {
                        try
                        {
                            m_dbCon.Open();
                            m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                            sqlStr = string.Format(@"update cCore_AISetUp set sAccessToken=@sAccessToken,iNoOfResults={0},sAgentName=@sAgentName,sProjectId=@sProjectId,iTokenCreatedDate={1},sServiceAccountFileName=@sServiceAccountFileName,
                                        bOverrideServerIP={2},sIPAddressFulfillment=@sIPAddressFulfillment where iAiSetUpId={3}", objAISetUp.NoOfResultsToDisplay, objAISetUp.TokenCreatedDate, (objAISetUp.IsOverrideServerIP ? 1 : 0), objAISetUp.AISetUpId);
                            sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                            AddSetUpParameters(sqlcmd, objAISetUp);
                            // Commits the header alone; there are no child rows to keep in step.
                            m_db.ExecuteNonQuery(sqlcmd, m_Trans);
                            m_Trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            strErrorMsg = ex.Message;
                            if (m_Trans != null) m_Trans.Rollback();
                            return -1;
                        }
                        finally
                        {
                            if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                            {
                                m_dbCon.Close();
                            }
                        }
                    }
                }
            }
            else if (objAISetUp == null)
            {
                strErrorMsg = "can not proceed with null object";
                return -1;
            }
            if (objAISetUp != null && objAISetUp.AccessToken.Length > 0 && objAISetUp.AgentName.Length > 0 && objAISetUp.ProjectId.Length > 0)
            {
                UpdateCompanyAIDetails(iCompanyId, objAISetUp, true, ref strErrorMsg);
            }
            return objAISetUp.AISetUpId;
        }


        /// <summary>
        /// Writes a new token and its creation date into cCore_AISetUp, then into mCore_Company
        /// with FromAISetupScreen false, so only those two columns change there. A null token does
        /// nothing and returns true. False comes only from a failure in the first update, because
        /// the result of the company update is not checked.
        /// </summary>
        public bool UpdateAccessToken(int iCompanyId, string sAccessToken, long iTokenCreatedDate, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            if (sAccessToken != null)
            {
                using (m_dbCon = m_db.CreateConnection())
                {
                    try
                    {
                        m_dbCon.Open();
                        m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                        // The date is formatted into the SQL text as a number; the token goes in
                        // as a parameter.
                        sqlStr = string.Format(@"update cCore_AISetUp set sAccessToken=@sAccessToken,iTokenCreatedDate={0}",
                             iTokenCreatedDate);
                        sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                        m_db.AddInParameter(sqlcmd, "@sAccessToken", DbType.String, sAccessToken);
                        int iAISetUpId = Convert.ToInt32(m_db.ExecuteNonQuery(sqlcmd, m_Trans));

                        m_Trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        strErrorMsg = ex.Message;
                        if (m_Trans != null) m_Trans.Rollback();
                        return false;
                    }
                    finally
                    {
                        if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                        {
                            m_dbCon.Close();
                        }
                    }
                }
                // The new object carries only the token and date; with FromAISetupScreen false,
                // its agent, project and file-name fields are never read.
                AISetUp objAiSetUp = new AISetUp();
                objAiSetUp.AccessToken = sAccessToken;
                objAiSetUp.TokenCreatedDate = iTokenCreatedDate;
                UpdateCompanyAIDetails(iCompanyId, objAiSetUp, false, ref strErrorMsg);
            }
            return true;
        }

        /// <summary>
        /// Copies setup values into the mCore_Company row of iCompanyId, in a transaction of its
        /// own. With FromAISetupScreen true it sets token, agent name, project id, token date and
        /// service account file name; with false it sets only token and token date. Returns false
        /// with strErrorMsg set on failure.
        /// </summary>
        private bool UpdateCompanyAIDetails(int iCompanyId, AISetUp objAISetUp, bool FromAISetupScreen, ref string strErrorMsg)
        {
            // A local handle is used so that m_db, which serves the company database, stays as it
            // is; m_dbCon and m_Trans are still reused.
            Database m_odb = DatabaseWrapper.GetDatabase(-2, -1, false);
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            using (m_dbCon = m_odb.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (FromAISetupScreen)
                    {
                        sqlStr = string.Format(@"update mCore_Company set sAccessToken=@sAccessToken,sAgentName=@sAgentName,sProjectId=@sProjectId,iTokenCreatedDate={0},sServiceAccountFileName=@sServiceAccountFileName where iCompanyId={1}",
                          objAISetUp.TokenCreatedDate, iCompanyId);
                    }
                    else
                    {
                        sqlStr = string.Format(@"update mCore_Company set sAccessToken=@sAccessToken,iTokenCreatedDate={0} where iCompanyId={1}",
                          objAISetUp.TokenCreatedDate, iCompanyId);
                    }
                    sqlcmd = m_odb.GetSqlStringCommand(sqlStr);
                    m_odb.AddInParameter(sqlcmd, "@sAccessToken", DbType.String, objAISetUp.AccessToken ?? string.Empty);
                    // The extra parameters are added only for the statement that names them,
                    // matching the branch chosen above.
                    if (FromAISetupScreen)
                    {
                        m_odb.AddInParameter(sqlcmd, "@sAgentName", DbType.String, objAISetUp.AgentName ?? string.Empty);
                        m_odb.AddInParameter(sqlcmd, "@sProjectId", DbType.String, objAISetUp.ProjectId ?? string.Empty);
                        m_odb.AddInParameter(sqlcmd, "@sServiceAccountFileName", DbType.String, objAISetUp.ServiceAccountFileName ?? string.Empty);
                    }
                    int i = Convert.ToInt32(m_odb.ExecuteNonQuery(sqlcmd, m_Trans));

                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null) m_Trans.Rollback();
                    return false;
                }
                finally
                {
                    if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                    {
                        m_dbCon.Close();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts every entity of objAISetUp under its AISetUpId, and each entity's field rows,
        /// inside the caller's open transaction. It neither commits nor rolls back. Statements run
        /// with m_db and the m_Trans field the callers have just set. It returns false, leaving the
        /// rollback to the caller, when an insert throws or an entity gets no positive id or has no
        /// detail rows.
        /// </summary>
        private bool InsertEntities(ref DbCommand sqlcmd, ref DbTransaction m_trans, AISetUp objAISetUp, ref string strErrorMsg)
        {
            string sqlStr = string.Empty;
            try
            {
                for (int i = 0; i < objAISetUp.AISetUpEntities.Count; i++)
                {
                    // The flags become 0 or 1 through Convert.ToByte, the type numbers are
                    // formatted in, and the name goes as a parameter; the trailing SELECT returns
                    // the new iEntityId.
                    sqlStr = string.Format(@"Insert into cCore_Entities (iAiSetUpId,iType,iTypeId,sEntityName,bUploadEntity,bUploadOnline) values ({0},{1},{2},@sEntityName,{3},{4})
                                    Select isnull(@@Identity,0) iEntityId", objAISetUp.AISetUpId, objAISetUp.AISetUpEntities[i].Type, objAISetUp.AISetUpEntities[i].TypeId, Convert.ToByte(objAISetUp.AISetUpEntities[i].IsUploadEntity), Convert.ToByte(objAISetUp.AISetUpEntities[i].IsUploadOnline));
                    sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                    m_db.AddInParameter(sqlcmd, "@sEntityName", DbType.String, objAISetUp.AISetUpEntities[i].EntityName ?? string.Empty);
                    int iEntityId = Convert.ToInt32(m_db.ExecuteScalar(sqlcmd, m_Trans));
                    if (iEntityId > 0 && objAISetUp.AISetUpEntities[i].AIEntityDetails?.Count > 0)
                    {
                        for (int j = 0; j < objAISetUp.AISetUpEntities[i].AIEntityDetails.Count; j++)
                        {
                            // iIndex stores the detail's position j in the list, which
                            // GetAIEntitiesDetails later reads back as FieldIndex. Example:
                            // details A, B and C are stored with iIndex 0, 1 and 2.
                            sqlStr = string.Format(@"Insert into cCore_EntityDetails (iEntityId,iFieldId,sFieldName,iIndex) values ({0},{1},@sFieldName,{2})", iEntityId, objAISetUp.AISetUpEntities[i].AIEntityDetails[j].FieldId, j);
                            sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                            m_db.AddInParameter(sqlcmd, "@sFieldName", DbType.String, objAISetUp.AISetUpEntities[i].AIEntityDetails[j].FieldName ?? string.Empty);
                            m_db.ExecuteNonQuery(sqlcmd, m_Trans);
                        }
                    }
                    else
                    {
                        // Reached both when the entity insert returned no id and when the entity
                        // has no details, so one entity with an empty detail list fails the whole
                        // save or update. Entities inserted before it are removed only by the
                        // caller's rollback.
                        strErrorMsg = "No Entitydetails found for " + objAISetUp.AISetUpEntities[i].EntityName;
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds an AISetUp from cCore_AISetUp and its stored entities. If several rows exist, the
        /// last one read wins. If none exist, the new object keeps its defaults and the entity
        /// lookup uses that default AISetUpId. Entity errors come back through strErrorMsg, with
        /// AISetUpEntities then null.
        /// </summary>
        public AISetUp LoadAISetUp(int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            AISetUp objAiSetUp = new AISetUp();
            // isnull turns missing values into empty strings or 0, so the Convert calls below
            // never see DBNull.
            sqlStr = "select iAiSetUpId,isnull(sAccessToken,'') sAccessToken ,isnull(iNoOfResults,0) iNoOfResults,isnull(sAgentName,'') sAgentName,isnull(sProjectId,'') sProjectId, isnull(iTokenCreatedDate,0) iTokenCreatedDate, isnull(sServiceAccountFileName,'') sServiceAccountFileName ,isnull(bOverrideServerIP,0) bOverrideServerIP,isnull(sIPAddressFulfillment,'') sIPAddressFulfillment from cCore_AISetUp";
            sqlcmd = m_db.GetSqlStringCommand(sqlStr);
            IDataReader idr = m_db.ExecuteReader(sqlcmd);
            while (idr.Read())
            {
                objAiSetUp.AISetUpId = Convert.ToInt32(idr["iAiSetUpId"]);
                objAiSetUp.AccessToken = Convert.ToString(idr["sAccessToken"]);
                objAiSetUp.NoOfResultsToDisplay = Convert.ToInt32(idr["iNoOfResults"]);
                objAiSetUp.AgentName = Convert.ToString(idr["sAgentName"]);
                objAiSetUp.ProjectId = Convert.ToString(idr["sProjectId"]);
                objAiSetUp.TokenCreatedDate = Convert.ToInt64(idr["iTokenCreatedDate"]);
                objAiSetUp.ServiceAccountFileName = Convert.ToString(idr["sServiceAccountFileName"]);
                objAiSetUp.IsOverrideServerIP = Convert.ToBoolean(idr["bOverrideServerIP"]);
                objAiSetUp.IPAddressFulfillment = Convert.ToString(idr["sIPAddressFulfillment"]);
            }
            // The header reader is closed before the entity queries start.
            idr.Close();
            objAiSetUp.AISetUpEntities = GetAIEntities(objAiSetUp.AISetUpId, ref strErrorMsg);
            return objAiSetUp;
        }

        /// <summary>
        /// Reads the entity rows of one setup and fills each with its field details, one extra
        /// query per entity, opened while this reader is still open. Returns null and sets strError
        /// on any exception.
        /// </summary>
        private List<AISetUpEntity> GetAIEntities(int AISetUpId, ref string strError)
        {
            try
            {
                List<AISetUpEntity> lstAISetUpEntities = new List<AISetUpEntity>();
                AISetUpEntity objAiSetupEntity = null;
                DbCommand sqlcmd = null;
                string sqlStr = string.Format("select iEntityId,iType,iTypeId, isnull(sEntityName,'') sEntityName,isnull(bUploadEntity,0) bUploadEntity,isnull(bUploadOnline,0) bUploadOnline from cCore_Entities where iAiSetUpId={0}", AISetUpId);
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                while (idr.Read())
                {
                    objAiSetupEntity = new AISetUpEntity();
                    objAiSetupEntity.AIEntityId = Convert.ToInt32(idr["iEntityId"]);
                    objAiSetupEntity.Type = Convert.ToInt32(idr["iType"]);
                    objAiSetupEntity.TypeId = Convert.ToInt32(idr["iTypeId"]);
                    objAiSetupEntity.EntityName = Convert.ToString(idr["sEntityName"]);
                    objAiSetupEntity.IsUploadEntity = Convert.ToBoolean(idr["bUploadEntity"]);
                    objAiSetupEntity.IsUploadOnline = Convert.ToBoolean(idr["bUploadOnline"]);
                    // A failed detail read leaves this entity with null details and a message in
                    // strError, but the loop goes on to the next entity.
                    objAiSetupEntity.AIEntityDetails = GetAIEntitiesDetails(objAiSetupEntity.AIEntityId, ref strError);
                    lstAISetUpEntities.Add(objAiSetupEntity);
                }
                idr.Close();
                return lstAISetUpEntities;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the fields of one entity, with FieldIndex taken from the iIndex that
        /// InsertEntities stored. The list follows the order in which the database returns rows.
        /// Returns null and sets strError on any exception.
        /// </summary>
        private List<AISetUpEntityDetails> GetAIEntitiesDetails(int AIEntityId, ref string strError)
        {
            try
            {
                List<AISetUpEntityDetails> lstAISetUpEntitiesDetails = new List<AISetUpEntityDetails>();
                AISetUpEntityDetails objAiSetupEntityDetails = null;
                DbCommand sqlcmd = null;
                string sqlStr = string.Format("select iFieldId, isnull(sFieldName,'') sFieldName,iIndex from cCore_EntityDetails where iEntityId={0}", AIEntityId);
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                while (idr.Read())
                {
                    objAiSetupEntityDetails = new AISetUpEntityDetails();
                    objAiSetupEntityDetails.FieldId = Convert.ToInt32(idr["iFieldId"]);
                    objAiSetupEntityDetails.FieldName = Convert.ToString(idr["sFieldName"]);
                    objAiSetupEntityDetails.FieldIndex = Convert.ToInt32(idr["iIndex"]);
                    lstAISetUpEntitiesDetails.Add(objAiSetupEntityDetails);
                }
                idr.Close();
                return lstAISetUpEntitiesDetails;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// For each entity of Type 0 that has details, reads its master view and keeps one record
        /// per cleaned name; entities of another Type or without details add nothing. Each outer
        /// pair has ID = TypeId and Tag = a list of record pairs. Each record pair has Name = the
        /// first selected column's value, Tag = a list of the other columns' name and value pairs,
        /// and ExtraInfo = account type and raw sName joined by a comma.
        /// </summary>
        public List<IdNamePair> GetEntityValues(int iCompanyId, AISetUp objAiSetUp, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            List<AISetUpEntity> lstAiSetupEntity = objAiSetUp.AISetUpEntities;
            List<IdNamePair> lstEntityMaster = new List<IdNamePair>();
            IdNamePair objIDNameList = null;
            if (lstAiSetupEntity?.Count > 0)
            {
                for (int iCount = 0; iCount < lstAiSetupEntity.Count; iCount++)
                {
                    if (lstAiSetupEntity[iCount].Type == 0)
                    {
                        objIDNameList = new IdNamePair();
                        // Name is the lower-cased entity name for TypeId 1, the fixed word
                        // "product" for TypeId 2, and the unchanged entity name for any other
                        // type.
                        if (lstAiSetupEntity[iCount].TypeId == 1)
                        {
                            objIDNameList.Name = lstAiSetupEntity[iCount].EntityName.ToLower();
                        }
                        else if (lstAiSetupEntity[iCount].TypeId == 2)
                        {
                            objIDNameList.Name = "product";
                        }
                        else
                        {
                            objIDNameList.Name = lstAiSetupEntity[iCount].EntityName;
                        }
                        objIDNameList.ID = lstAiSetupEntity[iCount].TypeId;
                        // The view name is 'vm' + sModule + '_' + sMasterName. A TypeId with no
                        // cCore_MasterDef row makes ExecuteScalar return null, which
                        // Convert.ToString turns into an empty string in the FROM clause of the
                        // query below.
                        sqlStr = string.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", lstAiSetupEntity[iCount].TypeId);
                        sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                        string strMasterDefRef = Convert.ToString(m_db.ExecuteScalar(sqlcmd));
                        if (lstAiSetupEntity[iCount].AIEntityDetails?.Count > 0)
                        {
                            if (lstAiSetupEntity[iCount].TypeId == 1)
                            {
                                // Field names are joined and re-split on commas, so one FieldName
                                // holding "a,b" yields two columns; each name is then
                                // bracket-quoted. At least two names are needed because the second
                                // is rewritten below. The list must include sName and iMasterId,
                                // since the ranking and the final ORDER BY refer to them.
                                string[] AISetupFields = string.Join(",", lstAiSetupEntity[iCount].AIEntityDetails.Select(s => s.FieldName)).Split(',').Select(QuoteIdentifier).ToArray();
                                string strAISetupFields = string.Join(",", AISetupFields);
                                // The second field becomes a cleaned copy under its own alias,
                                // plus sNameCopy with every space removed. Example:
                                // iMasterId,sName,sCode give an inner list of [iMasterId],
                                // REPLACE(dbo.RemoveSpecialChars([sName]),'  ',' ')[sName],
                                // REPLACE(dbo.RemoveSpecialChars([sName]),' ','') sNameCopy,
                                // [sCode]. The outer list keeps the plain
                                // [iMasterId],[sName],[sCode].
                                string strsName = "REPLACE(dbo.RemoveSpecialChars(" + AISetupFields[1] + "),'  ',' ')" + AISetupFields[1] + ",REPLACE(dbo.RemoveSpecialChars(" + AISetupFields[1] + "),' ','') sNameCopy";
                                AISetupFields[1] = strsName;
                                string strAISetupInnerJoinFields = string.Join(",", AISetupFields);
                                // The inner query reads rows with iTreeId 0, iMasterId above 0 and
                                // iStatus other than 5, and keeps the raw sName as
                                // sProngHornValue. For records whose names match once spaces are
                                // dropped, row_number keeps the one with the shortest cleaned
                                // sName, then the lowest iMasterId. The result is ordered by
                                // iMasterId.
                                sqlStr = string.Format(@"select {0}, iAccountType,sProngHornValue from (
                                            SELECT {0}, iAccountType, sProngHornValue, row_number() over (partition by sNameCopy order by len(sName),iMasterId) as RowNbr FROM 
                                            (select {1}, iAccountType, sName as sProngHornValue
                                            from {2} where iTreeId=0 and iMasterId>0  and iStatus<>5) A 
                                            ) source where RowNbr = 1 order by iMasterId asc", strAISetupFields, strAISetupInnerJoinFields, strMasterDefRef);
                                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                                // A CommandTimeout of 0 lets the query run without a time limit
                                // while it reads every qualifying record of the master.
                                sqlcmd.CommandTimeout = 0;
                                IDataReader dr = m_db.ExecuteReader(sqlcmd);
                                List<IdNamePair> lstFieldDetails = null;
                                List<IdNamePair> lstGrpVal = new List<IdNamePair>();
                                while (dr.Read())
                                {
                                    IdNamePair objIDNameList2 = new IdNamePair();
                                    int cusAccountType = Convert.ToInt32(dr["iAccountType"]);
                                    string prongHornValue = Convert.ToString(dr["sProngHornValue"]);
                                    objIDNameList2.Name = dr[0].ToString();
                                    lstFieldDetails = new List<IdNamePair>();
                                    // Column 0 and the last column (sProngHornValue) are skipped,
                                    // so for TypeId 1 the entries are the other fields plus
                                    // iAccountType. Example: with [iMasterId],[sName],[sCode] the
                                    // row has five columns, and entries are made for sName, sCode
                                    // and iAccountType.
                                    for (int j = 0; j < dr.FieldCount; j++)
                                    {
                                        if (j != 0 && j != dr.FieldCount - 1)
                                        {
                                            IdNamePair objIDNameList3 = new IdNamePair();
                                            objIDNameList3.Name = dr.GetName(j).ToString();
                                            objIDNameList3.Tag = dr[j].ToString();
                                            objIDNameList3.ExtraInfo = cusAccountType + "," + prongHornValue;
                                            lstFieldDetails.Add(objIDNameList3);
                                        }
                                    }
                                    objIDNameList2.Tag = lstFieldDetails;
                                    objIDNameList2.ExtraInfo = cusAccountType + "," + prongHornValue;
                                    lstGrpVal.Add(objIDNameList2);
                                }
                                dr.Close();
                                objIDNameList.Tag = lstGrpVal;
                                lstEntityMaster.Add(objIDNameList);
                            }
                            else
                            {
                                // Same as the TypeId 1 branch except that no iAccountType column
                                // is selected. The entries are therefore only the fields after the
                                // first, and ExtraInfo always starts with 0.
                                string[] AISetupFields = string.Join(",", lstAiSetupEntity[iCount].AIEntityDetails.Select(s => s.FieldName)).Split(',').Select(QuoteIdentifier).ToArray();
                                string strAISetupFields = string.Join(",", AISetupFields);
                                string strsName = "REPLACE(dbo.RemoveSpecialChars(" + AISetupFields[1] + "),'  ',' ')" + AISetupFields[1] + ",REPLACE(dbo.RemoveSpecialChars(" + AISetupFields[1] + "),' ','') sNameCopy";
                                AISetupFields[1] = strsName;
                                string strAISetupInnerJoinFields = string.Join(",", AISetupFields);
                                sqlStr = string.Format(@"select {0},sProngHornValue from (
                                            SELECT {0},sProngHornValue, row_number() over (partition by sNameCopy order by len(sName),iMasterId) as RowNbr FROM 
                                            (select {1},sName as sProngHornValue
                                            from {2} where iTreeId=0 and iMasterId>0  and iStatus<>5) A 
                                            ) source where RowNbr = 1 order by iMasterId asc", strAISetupFields, strAISetupInnerJoinFields, strMasterDefRef);
                                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                                sqlcmd.CommandTimeout = 0;
                                IDataReader dr = m_db.ExecuteReader(sqlcmd);
                                List<IdNamePair> lstFieldDetails = null;
                                List<IdNamePair> lstGrpVal = new List<IdNamePair>();
                                while (dr.Read())
                                {
                                    IdNamePair objIDNameList2 = new IdNamePair();
                                    int iAccountType = 0;
                                    string prongHornValue = Convert.ToString(dr["sProngHornValue"]);
                                    objIDNameList2.Name = dr[0].ToString();
                                    lstFieldDetails = new List<IdNamePair>();
                                    for (int j = 0; j < dr.FieldCount; j++)
                                    {
                                        if (j != 0 && j != dr.FieldCount - 1)
                                        {
                                            IdNamePair objIDNameList3 = new IdNamePair();
                                            objIDNameList3.Name = dr.GetName(j).ToString();
                                            objIDNameList3.Tag = dr[j].ToString();
                                            objIDNameList3.ExtraInfo = iAccountType + "," + prongHornValue;
                                            lstFieldDetails.Add(objIDNameList3);
                                        }
                                    }
                                    objIDNameList2.Tag = lstFieldDetails;
                                    objIDNameList2.ExtraInfo = iAccountType + "," + prongHornValue;
                                    lstGrpVal.Add(objIDNameList2);
                                }
                                dr.Close();
                                objIDNameList.Tag = lstGrpVal;
                                lstEntityMaster.Add(objIDNameList);
                            }
                            
                        }
                    }
                }
            }
            return lstEntityMaster;
        }

        /// <summary>
        /// Wraps a name in square brackets after trimming it and doubling any ']' so it stays a
        /// single identifier; null becomes []. Example: " Net]Value " becomes [Net]]Value].
        /// </summary>
        private static string QuoteIdentifier(string strName)
        {
            return "[" + (strName ?? string.Empty).Trim().Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Returns the connection values of the setup: agent, token, project, token date, account
        /// file, IP override and fulfillment address. Id, result count and entities are not
        /// included. The last row read wins, and an empty table gives a new default object. Returns
        /// null and sets strError on any exception.
        /// </summary>
        public AISetUp GetAIGlobalValues(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                sqlStr = "select sAgentName,sAccessToken,sProjectId,iTokenCreatedDate,sServiceAccountFileName,isnull(bOverrideServerIP,0) bOverrideServerIP,isnull(sIPAddressFulfillment,'') sIPAddressFulfillment from cCore_AISetUp ";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                AISetUp objAiSetUp = new AISetUp();
                while (idr.Read())
                {
                    objAiSetUp.AgentName = Convert.ToString(idr["sAgentName"]);
                    objAiSetUp.AccessToken = Convert.ToString(idr["sAccessToken"]);
                    objAiSetUp.ProjectId = Convert.ToString(idr["sProjectId"]);
                    objAiSetUp.TokenCreatedDate = Convert.ToInt64(idr["iTokenCreatedDate"]);
                    objAiSetUp.ServiceAccountFileName = Convert.ToString(idr["sServiceAccountFileName"]);
                    objAiSetUp.IsOverrideServerIP = Convert.ToBoolean(idr["bOverrideServerIP"]);
                    objAiSetUp.IPAddressFulfillment = Convert.ToString(idr["sIPAddressFulfillment"]);
                }
                idr.Close();
                return objAiSetUp;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Treats the token as expired when no positive creation date is stored. Otherwise it
        /// shifts the stored Gregorian date with FDateTime.Add(1, 0, 0) and reports the token as
        /// not expired only while the current time is still before that value. An exception sets
        /// strError and returns false.
        /// </summary>
        public bool IsAITokenExpired(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                sqlStr = "select isnull(iTokenCreatedDate,0) iTokenCreatedDate from cCore_AISetUp";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                long iToken = Convert.ToInt64(m_db.ExecuteScalar(sqlcmd));
                if (iToken > 0)
                {
                    FDateTime Token = new FDateTime(iToken, CalendarType.Gregorian);
                    long l = Token.Add(1, 0, 0).Value;
                    long m = new FDateTime().NowLong(CalendarType.Gregorian);
                    if (m < l)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the listed entities by AIEntityId in one transaction, removing details before
        /// each entity; the header row stays. A null object returns false with a message, and a
        /// setup id of 0 or less returns true without deleting anything. With a null entity list
        /// the lifted comparison i &lt; null is false, so the loop never runs and an empty
        /// transaction is committed.
        /// </summary>
        public bool DeleteEntities(int iCompanyId, AISetUp objAISetUp, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand sqlcmd = null;
            string sqlStr = string.Empty;
            if (objAISetUp != null)
            {
                if (objAISetUp.AISetUpId > 0)
                {
                    using (m_dbCon = m_db.CreateConnection())
                    {
                        try
                        {
                            m_dbCon.Open();
                            m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                            for (int i = 0; i < objAISetUp.AISetUpEntities?.Count; i++)
                            {
                                // Details go first so that no detail row is left pointing at a
                                // removed entity.
                                sqlStr = string.Format(@"delete from cCore_EntityDetails where iEntityId={0}", objAISetUp.AISetUpEntities[i].AIEntityId);
                                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                                m_db.ExecuteNonQuery(sqlcmd, m_Trans);

                                sqlStr = string.Format(@"delete from cCore_Entities where iEntityId={0}", objAISetUp.AISetUpEntities[i].AIEntityId);
                                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                                m_db.ExecuteNonQuery(sqlcmd, m_Trans);
                            }
                            m_Trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            strErrorMsg = ex.Message;
                            if (m_Trans != null) m_Trans.Rollback();
                            return false;
                        }
                        finally
                        {
                            if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                            {
                                m_dbCon.Close();
                            }
                        }
                    }
                }
            }
            else if (objAISetUp == null)
            {
                strErrorMsg = "can not proceed with null object";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Produces "group by" phrases: one row per master type that has a configured entity, plus
        /// four fixed rows with ID 0 for month, year, batch and transaction. Name is the
        /// lower-cased phrase, and Tag holds the comma-separated synonyms with their case kept.
        /// Returns null and sets strError on any exception.
        /// </summary>
        public List<IdNamePair> GetAIGroupByEntities(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                // The plural follows the last letter: s keeps the name, y becomes ies, f becomes
                // ves, and any other letter adds s. Example: City gives "by City" with synonyms
                // "by City,City wise,by Cities,Cities wise", and type 1 also gets the customer and
                // vendor phrases. The inner join limits rows to types used in cCore_Entities, and
                // DISTINCT folds repeats from several entity rows.
                sqlStr = @"Select distinct +cast(cCore_MasterDef.iMasterTypeId as varchar(20)) [iEntityValue],'by '+ sMasterName [sEntityValue] , 
                            'by '+ sMasterName +','+ sMasterName +' wise '+
                            ',by '+Case substring(sMasterName, len(sMasterName),1) when 's' then sMasterName when 'y' then substring(sMasterName, 1 ,len(sMasterName)-1)+'ies' when 'f' then  substring(sMasterName, 1 ,len(sMasterName)-1)+'ves' else sMasterName+'s' end+
                            ','+Case substring(sMasterName, len(sMasterName),1) when 's' then sMasterName when 'y' then substring(sMasterName, 1 ,len(sMasterName)-1)+'ies' when 'f' then  substring(sMasterName, 1 ,len(sMasterName)-1)+'ves' else sMasterName+'s' end +' wise'  
                            + case when cCore_MasterDef.iMasterTypeId=1 then ',by Customer,Customer wise,by Customers,Customers wise,by Vendor,Vendor wise,by Vendors,Vendors wise'  else '' end
                            [sEntitySynonyms]
                            from cCore_MasterDef
                            inner join cCore_Entities on  cCore_MasterDef.iMasterTypeId = cCore_Entities.iTypeId
                            union all
                            Select '0' [iEntityValue], 'by Month'[sEntityValue] ,'by Month,Month wise,by Months,Months wise' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'by Year'[sEntityValue] ,'by Year,Year wise,by Years,Years wise' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'by Batch'[sEntityValue] ,'by Batch,Batch wise,by Batchs,Batchs wise' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'transaction'[sEntityValue] ,'bill,invoice,payment,receipt,transaction' [sEntitySynonyms]
                            ";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                List<IdNamePair> lstGroupByEntitiesMaster = new List<IdNamePair>();
                while (idr.Read())
                {
                    IdNamePair objIDNameList = new IdNamePair();
                    // The fixed rows carry '0' as text, which Convert.ToInt32 turns into 0 just
                    // like the cast type ids.
                    objIDNameList.ID = Convert.ToInt32(idr["iEntityValue"]);
                    objIDNameList.Name = idr["sEntityValue"].ToString().ToLower();
                    objIDNameList.Tag = (idr["sEntitySynonyms"].ToString());
                    lstGroupByEntitiesMaster.Add(objIDNameList);
                }
                idr.Close();
                return lstGroupByEntitiesMaster;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Produces "what to show" phrases: each configured master type with question forms of its
        /// name, plus fixed rows with ID 0 for amount, quantity, ageing, counts, comparisons, rate,
        /// difference and dates. Example: City gives "City,name the City,what is the City,what
        /// City,which is the City,which City", and type 1 adds customer, vendor and who forms. Name
        /// is lower-cased and Tag keeps its case; on an exception it returns null and sets
        /// strError.
        /// </summary>
        public List<IdNamePair> GetAIDisplayValueEntities(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                sqlStr = @"Select distinct +cast(cCore_MasterDef.iMasterTypeId as varchar(20)) [iEntityValue], sMasterName [sEntityValue] , 
                            sMasterName +',name the '+ sMasterName+',what is the '+ sMasterName+',what '+ sMasterName+',which is the '+ sMasterName+',which '+ sMasterName    
                            + case when cCore_MasterDef.iMasterTypeId=1 then ',what customer,what vendor,which customer,which is the customer,which is the vendor,which vendor,who'  else '' end
                            [sEntitySynonyms]
                            from cCore_MasterDef
                            inner join cCore_Entities on  cCore_MasterDef.iMasterTypeId = cCore_Entities.iTypeId
                            union all
                            Select '0' [iEntityValue], 'Amount'[sEntityValue] ,'Amount,how much,value,valued' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'Quantity'[sEntityValue] ,'Quantity,pieces,qty' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'ageing'[sEntityValue] ,'ageing' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'are there'[sEntityValue] ,'are there,any,count,how many,is there' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'how much less'[sEntityValue] ,'how much less,how much lesser' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'how much more'[sEntityValue] ,'how much more' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'rate'[sEntityValue] ,'rate,price' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'what is the difference'[sEntityValue] ,'what is the difference,what''s the difference' [sEntitySynonyms]
                            union all
                            Select '0' [iEntityValue], 'when'[sEntityValue] ,'when,how long,what date,when,which date' [sEntitySynonyms]
                            ";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                List<IdNamePair> lstDisplayValueEntities = new List<IdNamePair>();
                while (idr.Read())
                {
                    IdNamePair objIDNameList = new IdNamePair();
                    objIDNameList.ID = Convert.ToInt32(idr["iEntityValue"]);
                    objIDNameList.Name = idr["sEntityValue"].ToString().ToLower();
                    objIDNameList.Tag = (idr["sEntitySynonyms"].ToString());
                    lstDisplayValueEntities.Add(objIDNameList);
                }
                idr.Close();
                return lstDisplayValueEntities;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Produces tag names for configured master types: the name and its plural, built with the
        /// same last-letter rule as the group-by list. Example: Unit gives "Unit,Units". The extra
        /// words for type 1 (debtor, creditor, customer, payee, supplier, vendor and their plurals)
        /// and for type 2 (item, items) sit inside the ELSE of the plural CASE. They are therefore
        /// added only when the name ends in a letter other than s, y or f.
        /// </summary>
        public List<IdNamePair> GetAITagNameEntities(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                sqlStr = @"Select distinct + cast(cCore_MasterDef.iMasterTypeId as varchar(20)) [iEntityValue], sMasterName [sEntityValue],
                ISNULL(sMasterName,'')+ ','+ Case substring(sMasterName, len(sMasterName),1) when 's' then sMasterName when 'y' then 
                substring(sMasterName, 1 ,len(sMasterName)-1)+'ies' when 'f' then  substring(sMasterName, 1 ,len(sMasterName)-1)+'ves' 
                else sMasterName+'s' + Case when cCore_MasterDef.iMasterTypeId =1 then ',debtor,debtors,creditor,creditors,customer,customers,payee,payees,supplier,suppliers,vendor,vendors' else case when cCore_MasterDef.iMasterTypeId =2 then ',item,items' else '' end end  end   [sEntitySynonyms]  
                from cCore_MasterDef
                inner join cCore_Entities on  cCore_MasterDef.iMasterTypeId = cCore_Entities.iTypeId";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                List<IdNamePair> lstTagsValueEntities = new List<IdNamePair>();
                while (idr.Read())
                {
                    IdNamePair objIDNameList = new IdNamePair();
                    objIDNameList.ID = Convert.ToInt32(idr["iEntityValue"]);
                    objIDNameList.Name = idr["sEntityValue"].ToString().ToLower();
                    objIDNameList.Tag = (idr["sEntitySynonyms"].ToString());
                    lstTagsValueEntities.Add(objIDNameList);
                }
                idr.Close();
                return lstTagsValueEntities;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Lists menu captions as command phrases: language 0 captions of non-group menu entries
        /// whose iType is not 1, 2 or 5, with underscores removed. Example: Sales_Invoice becomes
        /// SalesInvoice. Name and Tag both get that caption, and ID is not set.
        /// </summary>
        public List<IdNamePair> GetAIMenuCommandEntities(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                sqlStr = @"select cast(iType as varchar(20))+'-'+cast(iTypeId as varchar(20)) [iEntityValue], replace (sCaption, '_','') [sEntitySynonyms]  
                            from mCore_Menu
                            inner join cCore_MenuLanguages on mCore_Menu.iMenuId=cCore_MenuLanguages.iMenuId
                            where iLanguageId=0 and bGroup=0 and iType not in(1,2,5)";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                List<IdNamePair> lstMenuMaster = new List<IdNamePair>();
                while (idr.Read())
                {
                    IdNamePair objIDNameList = new IdNamePair();
                    objIDNameList.Name = idr["sEntitySynonyms"].ToString();
                    objIDNameList.Tag = (idr["sEntitySynonyms"].ToString());
                    lstMenuMaster.Add(objIDNameList);
                }
                idr.Close();
                return lstMenuMaster;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        public List<IdNamePair> GetAIVoucherTags(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                sqlStr = @"Select  distinct cCore_VoucherMasters_0.iMasterType ,sMasterName [sMasterName],'@'+ sMasterName sMeta from cCore_VoucherMasters_0
                            inner join cCore_MasterDef on cCore_VoucherMasters_0.iMasterType=cCore_MasterDef.iMasterTypeId
                            inner join cCore_Entities on  cCore_MasterDef.iMasterTypeId = cCore_Entities.iTypeId";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                List<IdNamePair> lstVoucherMaster = new List<IdNamePair>();
                while (idr.Read())
                {
                    IdNamePair objIDNameList = new IdNamePair();
                    objIDNameList.ID = Convert.ToInt32(idr["iMasterType"]);
                    objIDNameList.Name = idr["sMasterName"].ToString();
                    objIDNameList.Tag = (idr["sMeta"].ToString());
                    lstVoucherMaster.Add(objIDNameList);
                }
                idr.Close();

                // The two fixed entries are added after the query rows, so they always sit at the
                // end of the list.
                for (int i = 0; i <= 1; i++)
                {
                    IdNamePair objIDNameList1 = new IdNamePair();
                    objIDNameList1.ID = i == 0 ? 1 : 2;
                    objIDNameList1.Name = i == 0 ? "Account" : "Product";
                    objIDNameList1.Tag = (i == 0 ? "@Account" : "@Product");
                    lstVoucherMaster.Add(objIDNameList1);
                }

                // An exception in any of these lookups sends the whole call to the catch below,
                // which returns null instead of a partial list.
                for (int i=0;i< lstVoucherMaster.Count; i++)
                {
                    lstVoucherMaster[i].ExtraInfo = GetFirstMasterRecord(lstVoucherMaster[i].ID, iCompanyId, ref strError);
                }

                return lstVoucherMaster;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds a tag of the form "M" + three letters for the master type + the lowest qualifying
        /// iMasterId. For type 1, only ids above 3 with iAccountType 5 qualify; other types take
        /// any id above 0, and iStatus 5 is excluded in both cases. Example: type 2 with lowest id
        /// 14 gives "MAAB14". When no row qualifies, the id part is empty and the result is "MAAB".
        /// </summary>
        private string GetFirstMasterRecord(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            int iMasterId = 0;
            string tempstr = string.Empty;

            if (iMasterTypeId == 1)
            {
                iMasterId = 3;
                tempstr = "and iAccountType=5";
            }

            MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
            string strMasterName = objMasterCommon.GetMasterNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strError);
            string Id = "";


            // The name returned by MasterCommon is placed directly in the FROM clause as the table
            // name, and tempstr adds the type 1 filter only for that type.
            string sqlQuery = string.Format("Select Top 1 iMasterId from {0} where iMasterId>{1} and iStatus<>5 {2}  order by iMasterId asc", strMasterName, iMasterId, tempstr);
            DbCommand sqlcmd = null;
            sqlcmd = m_db.GetSqlStringCommand(sqlQuery);
            IDataReader idr = m_db.ExecuteReader(sqlcmd);
            List<IdNamePair> lstMenuMaster = new List<IdNamePair>();
            // Top 1 yields at most one row, so the loop runs once or not at all.
            while (idr.Read())
            {  
                Id = idr["iMasterId"].ToString();
            }
            idr.Close();
            string Name = "M" + GetAlphabetFromBase10(iMasterTypeId) + Id;

            return Name;
        }

        /// <summary>
        /// Converts a 1-based number to three letters in base 26, with A as the zero digit and the
        /// most significant letter first. Example: 1 gives AAA, 26 gives AAZ, 27 gives ABA and 28
        /// gives ABB. Inputs above 17576 wrap because each digit is taken modulo 26, and an input
        /// of 0 gives AA@.
        /// </summary>
        public string GetAlphabetFromBase10(int iNumber)
        {
            iNumber--;
            int temp3 = Convert.ToInt32(iNumber % 26 + 65);
            int temp2 = Convert.ToInt32(iNumber / 26 % 26 + 65);
            int temp1 = Convert.ToInt32(iNumber / 26 / 26 % 26 + 65);

            string Alphabet = ((char)temp1).ToString() + ((char)temp2).ToString() + ((char)temp3).ToString();
            return Alphabet;
        }

        /// <summary>
        /// Lists every master definition with Tag "1" when the type appears in
        /// cCore_VoucherMasters_0 or its id is below 3, and "0" otherwise. Example: type 2 unused
        /// in vouchers still gets 1, while an unused type 7 gets 0. The left join can repeat a type
        /// once per voucher row, and DISTINCT folds those repeats. Returns null and sets strError
        /// on any exception.
        /// </summary>
        public List<IdNamePair> GetAllVoucherTags(int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                DbCommand sqlcmd = null;
                string sqlStr = string.Empty;
                sqlStr = @"Select distinct cCore_MasterDef.iMasterTypeId, sMasterName, 
                            Case when cCore_VoucherMasters_0.iMasterType is null then case when cCore_MasterDef.iMasterTypeId<3 then 1 else  0 end  else 1 end Recomended 
                            from cCore_MasterDef
                            left join cCore_VoucherMasters_0 on cCore_MasterDef.iMasterTypeId=cCore_VoucherMasters_0.iMasterType";
                sqlcmd = m_db.GetSqlStringCommand(sqlStr);
                IDataReader idr = m_db.ExecuteReader(sqlcmd);
                List<IdNamePair> lstVoucherMaster = new List<IdNamePair>();
                while (idr.Read())
                {
                    IdNamePair objIDNameList = new IdNamePair();
                    objIDNameList.ID = Convert.ToInt32(idr["iMasterTypeId"]);
                    objIDNameList.Name = idr["sMasterName"].ToString();
                    objIDNameList.Tag = (idr["Recomended"].ToString());
                    lstVoucherMaster.Add(objIDNameList);
                }
                idr.Close();
                return lstVoucherMaster;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }
    }
}
