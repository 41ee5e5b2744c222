/*
 * Moves a budget or revised-budget record through its authorization levels by updating rows in
 * tCore_BudgetAuth and tCore_BudgetAuthUser under a caller-supplied DbTransaction. Most statements
 * read the budget type, revision id and level from class fields (bBudgetType, iBudgetAuthId,
 * m_iLevel), and GetBudgetAuthorization sets iBudgetAuthId before any of them run. A user's row is
 * matched either on the user id directly or on the user's role id, depending on its bRole flag.
 * Other methods confirm approved budget lines, raise or close alerts, and build company and user
 * header groups for printing.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.DatabaseFactory;
using Focus.Printing;
using System.Data.SqlClient;
using Focus.RD.DataStructs;
using Focus.RD.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;






namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        /// <summary>
        /// Sets iStatus on every tCore_BudgetAuth row held by this user for each detail id in the
        /// comma-separated strSeqNos field. A row belongs to the user when its bRole is 0 and
        /// iRoleOrUserId equals iUserId, or when bRole is nonzero and iRoleOrUserId equals the
        /// user's role id. Example: user 12 in role 3 matches a row (bRole 0, id 12) and a row
        /// (bRole 1, id 3). Nothing is caught here, so a database error or a non-numeric id goes
        /// back to the caller.
        /// </summary>
        private void UpdateStageStatusForAllSeqIds(int iUserId, int iStatus, ref DbTransaction Trans, ref string strError, int iCompanyId)
        {

            MasterCommon Cmn = new MasterCommon(iCompanyId);
            // The role id fills the role branch of the CASE in the subquery, so a user-based row
            // and a role-based row can both match in one statement.
            int iRoleId = Cmn.GetRoleId(iUserId);
            string sSql = string.Empty;
            // Splitting first gives the count that InListPlaceholders needs and the values that
            // AddInListParameters binds; the two must use the same prefix and array.
            string[] arrSeqNos = SplitIdList(strSeqNos);

            // Only the IN list is parameterized. The other values are formatted straight into the
            // text, with the budget type written as 1 or 0. An empty strSeqNos produces "in ()",
            // which the server rejects.
            sSql = string.Format(@"UPDATE tCore_BudgetAuth SET iStatus={4}
                                    WHERE tCore_BudgetAuth.iAuthId IN (Select tCore_BudgetAuth.iAuthId 
                                    from
                                    tCore_BudgetAuth  With (ReadUncommitted) 
                                    inner join tCore_BudgetAuthUser  With (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                    where bBudgetTypeId={0} and 
                                    iRevisonReviseId = {1} and iDetailId in ({5}) and iRoleOrUserId= case when bRole = 0 then {2} else {3} end)",
                            bBudgetType ? 1 : 0, iBudgetAuthId, iUserId, iRoleId, iStatus, InListPlaceholders("@SeqNo", arrSeqNos.Length));

            DbCommand objCmd = null;
            objCmd = m_objDB.GetSqlStringCommand(sSql);
            AddInListParameters(objCmd, "@SeqNo", arrSeqNos);
            // A CommandTimeout of 0 lets the statement wait with no time limit.
            objCmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(objCmd, Trans);
        }

        /// <summary>
        /// Splits on commas, trims each piece and drops empty ones. Example: " 3, ,7," gives
        /// ["3","7"]. A null input is treated as an empty string and gives an empty array.
        /// </summary>
        private static string[] SplitIdList(string strIds)
        {
            List<string> lstIds = new List<string>();
            foreach (string strId in (strIds ?? string.Empty).Split(','))
            {
                string strTrimmed = strId.Trim();
                if (strTrimmed.Length > 0)
                    lstIds.Add(strTrimmed);
            }
            return lstIds.ToArray();
        }

        private static string InListPlaceholders(string strPrefix, int iCount)
        {
            string[] arrNames = new string[iCount];
            for (int i = 0; i < iCount; i++)
                arrNames[i] = strPrefix + i;
            return string.Join(",", arrNames);
        }

        private void AddInListParameters(DbCommand objCmd, string strPrefix, string[] arrIds)
        {
            for (int i = 0; i < arrIds.Length; i++)
                m_objDB.AddInParameter(objCmd, strPrefix + i, DbType.Int32, Convert.ToInt32(arrIds[i]));
        }

        /// <summary>
        /// For one detail, finds the authorization nodes this user or role holds, widens them to
        /// every node of the same authorization at the same iLevel (the self-join on
        /// mCore_AuthorizationDetails_0), and remaps the status of all tCore_BudgetAuth rows on
        /// those nodes. Example: if the user acts on node A, and A and B are both level 2 of one
        /// authorization, the rows for A and B both change.
        /// </summary>
        private void UpdateStatusofSameLevel(int iSequenceNo, int iUserId, int iStatus, ref DbTransaction Trans, ref string strError, int iCompanyId)
        {
            MasterCommon Cmn = new MasterCommon(iCompanyId);
            int iRoleId = Cmn.GetRoleId(iUserId);
            string sSql = string.Empty;

            // Remapping: a row at 0 becomes 4 when iStatus is 2 and 6 when iStatus is 3. A row at
            // 1 becomes 5 or 7 in the same cases. Rows at any other status keep their value. For
            // rows at 0 or 1, an iStatus other than 2 or 3 leaves the inner CASE without a match,
            // so it yields NULL.
            sSql = string.Format(@"update tCore_BudgetAuth set iStatus=InnerQuery.InternalStatus
                                        from tCore_BudgetAuth  With (ReadUncommitted)  inner join 
                                        (
                                        Select case tCore_BudgetAuth.iStatus 
	                                        when 0 then case {4} when 2 then  4 when 3 then 6 end 
	                                        when 1 then case {4} when 2 then  5 when 3 then 7 end 
	                                        else
	                                        tCore_BudgetAuth.iStatus end InternalStatus, tCore_BudgetAuth.iAuthId
                                        from tCore_BudgetAuth  With (ReadUncommitted) 
                                        where iRevisonReviseId ={1} and iDetailId = {5}
                                        and tCore_BudgetAuth.iAuthNodeId  in (
                                        Select AllNodes.iAuthorizationDetailId
                                        from mCore_AuthorizationDetails_0 With (ReadUncommitted) 
                                        inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel
                                        where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId 
                                        from
                                        tCore_BudgetAuth  With (ReadUncommitted) 
                                        inner join tCore_BudgetAuthUser  With (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                        where bBudgetTypeId={0} and 
                                        iRevisonReviseId ={1} and iDetailId = {5} and iRoleOrUserId=case when bRole = 0 then {2} else {3} end))) InnerQuery on tCore_BudgetAuth.iAuthId=InnerQuery.iAuthId",
                                   bBudgetType ? 1 : 0, iBudgetAuthId, iUserId, iRoleId, iStatus, iSequenceNo);

            DbCommand objCmd = null;
            objCmd = m_objDB.GetSqlStringCommand(sSql);
            objCmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(objCmd, Trans);

        }

        /// <summary>
        /// Does the same same-level remap as UpdateStatusofSameLevel, but on tCore_BudgetAuthUser.
        /// It stamps iAuthDate with today's date in the m_objCalType calendar and iAuthTime with
        /// the current time. The outer join uses both iRoleOrUserId and iAuthId, so each user row
        /// is updated from its own old status.
        /// </summary>
        private void UpdateStatusUsersofSameLevel(int iSequenceNo, int iUserId, int iStatus, ref DbTransaction Trans, ref string strError, int iCompanyId)
        {
            MasterCommon Cmn = new MasterCommon(iCompanyId);
            int iRoleId = Cmn.GetRoleId(iUserId);
            string sSql = string.Empty;

            // The date and time are set on every joined row, including rows whose status is
            // carried over unchanged by the ELSE branch.
            sSql = string.Format(@"update tCore_BudgetAuthUser set iStatus=InnerQuery.InternalStatus,iAuthDate = {6}, iAuthTime = {7}
                                        from tCore_BudgetAuthUser  With (ReadUncommitted) inner join 
                                        (
                                        Select case tCore_BudgetAuthUser.iStatus 
	                                        when 0 then case {4} when 2 then  4 when 3 then 6 end 
	                                        when 1 then case {4} when 2 then  5 when 3 then 7 end 
	                                        else
	                                        tCore_BudgetAuthUser.iStatus end InternalStatus, tCore_BudgetAuthUser.iRoleOrUserId, tCore_BudgetAuthUser.iAuthId
                                        from tCore_BudgetAuth  With (ReadUncommitted) 
                                        inner join tCore_BudgetAuthUser  With (ReadUncommitted) on tCore_BudgetAuthUser.iAuthId=tCore_BudgetAuth.iAuthId
                                        where iRevisonReviseId ={1} and iDetailId ={5}
                                        and tCore_BudgetAuth.iAuthNodeId  in (
                                        Select AllNodes.iAuthorizationDetailId
                                        from mCore_AuthorizationDetails_0  With (ReadUncommitted) 
                                        inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel
                                        where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId 
                                        from
                                        tCore_BudgetAuth  With (ReadUncommitted) 
                                        inner join tCore_BudgetAuthUser  With (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                        where bBudgetTypeId={0} and 
                                        iRevisonReviseId ={1} and iDetailId ={5} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end))) 
                                        InnerQuery on tCore_BudgetAuthUser.iRoleOrUserId=InnerQuery.iRoleOrUserId and tCore_BudgetAuthUser.iAuthId = InnerQuery.iAuthId",
                          bBudgetType ? 1 : 0, iBudgetAuthId, iUserId, iRoleId, iStatus, iSequenceNo, (new Date().GetToday(m_objCalType).Value), (Time.Now.Value));

            DbCommand objCmd = null;
            objCmd = m_objDB.GetSqlStringCommand(sSql);
            objCmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(objCmd, Trans);
        }
        /// <summary>
        /// Resets iStatus to 0 on every tCore_BudgetAuth row for this budget type, revision and
        /// detail whose node sits at the given iLevel. This is not limited to the current user's
        /// nodes.
        /// </summary>
        private void UpdateStatusofPreviousLevel(int iSequenceNo, int iLevel, ref DbTransaction Trans, ref string strError)
        {
            string sSql = string.Empty;

            sSql = string.Format(@"update tCore_BudgetAuth set iStatus=0
                                        from tCore_BudgetAuth  With (ReadUncommitted) inner join 
                                        (Select tCore_BudgetAuth.iAuthId
                                        from mCore_AuthorizationDetails_0  With (ReadUncommitted) 
                                        inner join tCore_BudgetAuth  With (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_BudgetAuth.iAuthNodeId
                                        where mCore_AuthorizationDetails_0.iLevel ={2} and bBudgetTypeId={0} and iRevisonReviseId ={1} and iDetailId = {3}) InnerQuery on tCore_BudgetAuth.iAuthId=InnerQuery.iAuthId
                                        ",
            bBudgetType ? 1 : 0, iBudgetAuthId, iLevel, iSequenceNo);

            DbCommand objCmd = null;
            objCmd = m_objDB.GetSqlStringCommand(sSql);
            objCmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(objCmd, Trans);
        }

        /// <summary>
        /// Reads the iKeepUnpostedInitialRejection setting from the active, not-deleted
        /// authorization of type 1 whose iDocumentId equals the budget-type flag, either 1 or 0.
        /// </summary>
        public int GetAuthorizationInitialRejectionStatus(ref string strError)
        {
            try
            {
                DbCommand cmdGetAuthStatus;
                string sSql = string.Format(@" Select isnull(iKeepUnpostedInitialRejection,0) iKeepUnpostedInitialRejection from mCore_Authorization_0 With (ReadUncommitted) 
                                                            WHERE isnull(bMarkDeleted,0)=0 and bActive=1 
                                                            and iAuthorizationType = 1 And iDocumentId ={0}", bBudgetType ? 1 : 0);
                cmdGetAuthStatus = m_objDB.GetSqlStringCommand(sSql);
                cmdGetAuthStatus.CommandTimeout = 0;
                object objAuthStatus = m_objDB.ExecuteScalar(cmdGetAuthStatus);
                // No matching row gives null, and a NULL column gives DBNull. Both come back as 0.
                return (objAuthStatus == DBNull.Value || objAuthStatus == null) ? (int)0 : Convert.ToInt32(objAuthStatus);
            }
            catch (Exception ex)
            {
                // On any failure the message goes to strError and 0 is returned, which looks the
                // same to the caller as a stored 0.
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Marks the Budget authorization alert for this record as completed. It first asks whether
        /// the approver entry matched for iRoleOrUserId is role-based. If so, it completes the
        /// alert for every user in that role; otherwise it completes it only for iUserId.
        /// </summary>
        private void UpdateAlertStatus(ref string strError, int iUserId, int iCompanyId, ref DbTransaction Trans, int iTypeId, int iDetailId, int iRoleOrUserId)
        {
            try
            {
                // Opens the company database lazily, so this method also works when no earlier
                // call has set m_objDB.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                MasterCommon Cmn = new MasterCommon(iCompanyId);
                // The role lookup uses iRoleOrUserId, not iUserId, so the role branch of the CASE
                // matches that entry's role.
                int iRoleId = Cmn.GetRoleId(iRoleOrUserId);
                Focus.Masters.BL.Alert objAlert = new Focus.Masters.BL.Alert();
                DbCommand objCmd = null;
                // ExecuteScalar returns only the first bRole found. If no row matches, the result
                // is null, Convert.ToBoolean gives false, and the else branch runs.
                string strSql = string.Format(@"select bRole from tCore_BudgetAuthUser
                    join tCore_BudgetAuth on tCore_BudgetAuth.iAuthId =  tCore_BudgetAuthUser.iAuthId
                    where tCore_BudgetAuth.bBudgetTypeId = {0} AND tCore_BudgetAuth.iRevisonReviseId = {1} 
                        AND iDetailId = {2} AND tCore_BudgetAuthUser.iRoleOrUserId = Case when bRole = 0 then {3} else {4} end ", 
                                      bBudgetType ? 1 : 0, iBudgetAuthId, iDetailId, iRoleOrUserId,iRoleId);

                objCmd = m_objDB.GetSqlStringCommand(strSql);
                if (Convert.ToBoolean(m_objDB.ExecuteScalar(objCmd, Trans)))
                {
                    List<int> lstUserIds = new List<int>();

                    // iYearId = 0 limits this to the role assignments stored under year 0.
                    strSql = string.Format(@"select iUserId from mSec_Users_Roles With (ReadUncommitted) 
                                        where iYearId = 0 AND iERPRole = {0}", iRoleId);
                    objCmd = m_objDB.GetSqlStringCommand(strSql);
                    objCmd.CommandTimeout = 0;
                    IDataReader IdrRole = m_objDB.ExecuteReader(objCmd, Trans);
                    while (IdrRole.Read())
                    {
                        lstUserIds.Add(Convert.ToInt32(IdrRole[0]));
                    }
                    // The reader is closed before the alert updates, because it shares the
                    // transaction's connection.
                    if (IdrRole != null && (!IdrRole.IsClosed))
                    {
                        IdrRole.Close();
                    }

                    // Each role member gets its own UpdateAlertStatus call for the same module,
                    // screen type and detail id.
                    for (int i = 0; i < lstUserIds.Count; i++)
                    {
                        objAlert.UpdateAlertStatus(AlertStatus.Completed, lstUserIds[i], (int)ControlType.Budget, iTypeId, iDetailId, iCompanyId, AlertPurpose.Authorisation);
                    }
                }
                else
                {
                    objAlert.UpdateAlertStatus(AlertStatus.Completed, iUserId, (int)ControlType.Budget, iTypeId, iDetailId, iCompanyId, AlertPurpose.Authorisation);
                }
            }
            catch (Exception ex)
            {

                // Errors are only recorded in strError and are not rethrown, so the caller must
                // check strError.
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Reads the company details for the current year and returns them as a "Company"
        /// HeaderGroup of 13 named fields. Each field holds one value per row read, in row order,
        /// so the arrays line up by index. Any exception gives null instead of a group.
        /// </summary>
        public HeaderGroup GetCompanyData(int iCompanyId)
        {
            List<string> strFile = new List<string>();
            DbCommand cmd = null;
            try
            {
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                List<object> mCompanyName = new List<object>();
                List<object> mCompanyCode = new List<object>();
                List<object> mAccountingDate = new List<object>();

                List<object> mAddress1 = new List<object>();
                List<object> mAddress2 = new List<object>();
                List<object> mCity = new List<object>();
                List<object> mZipCode = new List<object>();
                List<object> mCountry = new List<object>();

                List<object> mphoneNo1 = new List<object>();
                List<object> mphone_No2 = new List<object>();
                List<object> mFax = new List<object>();
                List<object> mTaxRegno = new List<object>();
                List<object> mExciseRegno = new List<object>();
                // The year id comes from FConvert.GetYearId for this company and is joined
                // straight into the query text. iAccountingDate is turned into a date by
                // dbo.IntToDate before it is read as a string.
                string strQuery = string.Format(@"select sCompanyName ,sCompanyCode ,dbo.IntToDate(iAccountingDate) iAccountingDate,sAddress1 ,sAddress2 ,sCity ,sZipCode ,sCountry ,sPhoneNo1 ,
                                                        sPhoneNo2 ,sFax ,sTaxRegistrationNumber ,sExciseRegistrationNumber  from  dbo.tCore_Company_Details With (ReadUncommitted) 
                                                    join mCore_Company  With (ReadUncommitted) on mCore_Company.iCompanyId=tCore_Company_Details.iCompanyId where iYearId=" + FConvert.GetYearId(iCompanyId));
                cmd = m_objDB.GetSqlStringCommand(strQuery);
                // Convert.ToString turns DBNull columns into empty strings, so a value array never
                // holds nulls.
                using (IDataReader idr = m_objDB.ExecuteReader(cmd))
                {
                    while (idr.Read())
                    {
                        mCompanyName.Add(Convert.ToString(idr["sCompanyName"]));
                        mCompanyCode.Add(Convert.ToString(idr["sCompanyCode"]));
                        mAccountingDate.Add(Convert.ToString(idr["iAccountingDate"]));
                        mAddress1.Add(Convert.ToString(idr["sAddress1"]));
                        mAddress2.Add(Convert.ToString(idr["sAddress2"]));
                        mCity.Add(Convert.ToString(idr["sCity"]));
                        mZipCode.Add(Convert.ToString(idr["sZipCode"]));
                        mCountry.Add(Convert.ToString(idr["sCountry"]));
                        mphoneNo1.Add(Convert.ToString(idr["sPhoneNo1"]));
                        mphone_No2.Add(Convert.ToString(idr["sPhoneNo2"]));
                        mFax.Add(Convert.ToString(idr["sFax"]));
                        mTaxRegno.Add(Convert.ToString(idr["sTaxRegistrationNumber"]));
                        mExciseRegno.Add(Convert.ToString(idr["sExciseRegistrationNumber"]));
                    }
                    idr.Close();
                }
                // Node Values
                List<TemplateFields> objhg = new List<TemplateFields>();

                // The Name strings are the field labels the print template refers to, so renaming
                // one changes what the template can find.
                objhg.Add(new TemplateFields { Name = "Company Name", Values = mCompanyName.ToArray() });
                objhg.Add(new TemplateFields { Name = "Company Code", Values = mCompanyCode.ToArray() });
                objhg.Add(new TemplateFields { Name = "Accounting Date", Values = mAccountingDate.ToArray() });
                objhg.Add(new TemplateFields { Name = "Address1", Values = mAddress1.ToArray() });
                objhg.Add(new TemplateFields { Name = "Address2", Values = mAddress2.ToArray() });
                objhg.Add(new TemplateFields { Name = "City", Values = mCity.ToArray() });
                objhg.Add(new TemplateFields { Name = "Zip Code", Values = mZipCode.ToArray() });
                objhg.Add(new TemplateFields { Name = "Country", Values = mCountry.ToArray() });
                objhg.Add(new TemplateFields { Name = "Phone No1", Values = mphoneNo1.ToArray() });
                objhg.Add(new TemplateFields { Name = "Phone No2", Values = mphone_No2.ToArray() });
                objhg.Add(new TemplateFields { Name = "Fax", Values = mFax.ToArray() });
                objhg.Add(new TemplateFields { Name = "Tax Registration Number", Values = mTaxRegno.ToArray() });
                objhg.Add(new TemplateFields { Name = "Excise Registration Number", Values = mExciseRegno.ToArray() });
                return new HeaderGroup { GroupName = "Company", Fields = objhg.ToArray() };
            }
            catch
            {
                return null;
            }
            finally
            {
                // Closes the command's connection if it is still open, whether the method
                // succeeded or failed.
                if (cmd != null)
                {
                    if (cmd.Connection != null)
                    {
                        if (cmd.Connection.State == ConnectionState.Open)
                            cmd.Connection.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the login name and abbreviation of one user as a "Users" HeaderGroup. If no user
        /// row exists, the group still has its three fields, but every array is empty.
        /// </summary>
        public HeaderGroup GetUserData(int iCompanyId, int iUserId)
        {
            List<string> strFile = new List<string>();
            DbCommand cmd = null;
            try
            {
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                List<object> mloginName = new List<object>();
                List<object> mLoginAbbr = new List<object>();
                List<object> mEndUser = new List<object>();
                // A missing sLoginAbbr becomes an empty string through isnull in SQL.
                string strQuery = string.Format(@"select sLoginName ,isnull(sLoginAbbr,'') sLoginAbbr from dbo.mSec_Users  With (ReadUncommitted) where iUserId=" + iUserId);
                cmd = m_objDB.GetSqlStringCommand(strQuery);
                using (IDataReader idr = m_objDB.ExecuteReader(cmd))
                {
                    while (idr.Read())
                    {
                        mloginName.Add(Convert.ToString(idr["sLoginName"]));
                        mLoginAbbr.Add(Convert.ToString(idr["sLoginAbbr"]));
                        // "End User" always gets an empty string, one for each row read, so its
                        // array stays the same length as the other two.
                        mEndUser.Add("");
                    }
                    idr.Close();
                }
                // Node Values
                List<TemplateFields> objhg = new List<TemplateFields>();

                objhg.Add(new TemplateFields { Name = "Logged in Username", Values = mloginName.ToArray() });
                objhg.Add(new TemplateFields { Name = "Logged in Login Abbreviation", Values = mLoginAbbr.ToArray() });
                objhg.Add(new TemplateFields { Name = "End User", Values = mEndUser.ToArray() });
                // The field order here is the order the template receives them.
                return new HeaderGroup { GroupName = "Users", Fields = objhg.ToArray() };
            }
            catch
            {
                return null;
            }
            finally
            {
                if (cmd != null)
                {
                    if (cmd.Connection != null)
                    {
                        if (cmd.Connection.State == ConnectionState.Open)
                            cmd.Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Builds and saves one alert for the Budget module addressed to every user in lstUserIds.
        /// Each recipient's entry carries the current time, the selection flag and the record's
        /// DetailId. The alert parameters are [RevisonReviseId, DetailId], in that order.
        /// </summary>
        private void SendAlerts(int iCompanyId, BudgetAuth objBudgetAuth, string strMessage, List<IdNamePair> lstUserIds, int iUserSelectionFlag, AlertPurpose eAlertPurpose, int iTypeId)
        {
            string strToAddresses = string.Format("");
            // The array is sized to the recipient count. An empty list produces an alert with no
            // detail entries.
            AlertDetailsStruct[] objAlertDetailsUser = new AlertDetailsStruct[lstUserIds.Count];
            for (int i = 0; i < lstUserIds.Count; i++)
            {
                objAlertDetailsUser[i] = new AlertDetailsStruct();
                objAlertDetailsUser[i].UserId = lstUserIds[i].ID;
                // NowLong is called once per recipient, so the timestamps can differ slightly
                // between entries.
                objAlertDetailsUser[i].DateTime = new FDateTime().NowLong(m_objCalType);
                objAlertDetailsUser[i].iUserSelectionFlag = iUserSelectionFlag;
                objAlertDetailsUser[i].RecordId = objBudgetAuth.DetailId;
            }
            // The parameter order (revision id, then detail id) is what identifies the record when
            // the alert is read back.
            List<int> univeralParams = new List<int>();
            univeralParams.Add(objBudgetAuth.RevisonReviseId);
            univeralParams.Add(objBudgetAuth.DetailId);


            Focus.Masters.BL.Alert objAlert = new Focus.Masters.BL.Alert();
            AlertStruct objAlertStruct = new AlertStruct();
            objAlertStruct.Message = strMessage;
            objAlertStruct.ModuleId = (int)ControlType.Budget;
            objAlertStruct.ScreenId = iTypeId;
            objAlertStruct.AlertPurpose = eAlertPurpose;
            objAlertStruct.Params = univeralParams;
            // SaveAlert takes iLevel and strResult by ref. Their returned values are not read
            // here, so a failure reported through strResult is not passed on to the caller.
            int iLevel = 0;
            objAlertStruct.AlertDetails = objAlertDetailsUser;
            string strResult = string.Empty;
            objAlert.SaveAlert(objAlertStruct, ref iLevel, ref strResult, iCompanyId);
        }
        /// <summary>
        /// Writes objBudgetAuth.Status to the budget detail rows for this revision and detail id.
        /// Rows already at status 5 are left unchanged. On an error it returns false and puts the
        /// message in strError, and it returns true otherwise.
        /// </summary>
        private bool AuthorizeBudgetStatus(int iCompanyId, BudgetAuth objBudgetAuth, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strSql = string.Empty;
                string strCondition = string.Empty;
                // When BudgetType is false the target is mCore_Budget_Details keyed by iRevisionId
                // and iBudgetDetailId. When it is true the target is mCore_ReviseBudget_Details
                // keyed by iReviseId and iReviseDetailId.
                if (!objBudgetAuth.BudgetType)
                {
                    // DetailId is formatted into an IN list that holds a single value.
                    strCondition = string.Format(" and iBudgetDetailId in ({0}) ", objBudgetAuth.DetailId);
                    strSql = string.Format(" update mCore_Budget_Details set iStatus={0} where iRevisionId = {1} and iStatus<>5 {2}", objBudgetAuth.Status, objBudgetAuth.RevisonReviseId,strCondition);
                }
                else
                {
                    strCondition = string.Format("  and iReviseDetailId in ({0}) ", objBudgetAuth.DetailId);
                    strSql = string.Format(" update mCore_ReviseBudget_Details set iStatus={0} where iReviseId = {1} and iStatus<>5 {2} ", objBudgetAuth.Status, objBudgetAuth.RevisonReviseId, strCondition);
                }
                DbCommand objCmd = null;
                objCmd = m_objDB.GetSqlStringCommand(strSql);
                objCmd.CommandTimeout = 0;
                m_objDB.ExecuteNonQuery(objCmd, Trans);

                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Resets iStatus to 0 on tCore_BudgetAuth, and then on tCore_BudgetAuthUser, for every
        /// given authorization node id of this record. Both statements take no DbTransaction
        /// argument. An error in either is only recorded in strError.
        /// </summary>
        private void UpdateStatusIfLevelAlreadyExist(string striAuthorizationDetailId, BudgetAuth objBudgetAuth, ref string strError)
        {
            try
            {
                string strSql = string.Empty;
                // Example: "5,9" becomes @AuthDetailId0=5 and @AuthDetailId1=9, and both
                // statements reuse the same placeholder text. An empty string produces "in ()",
                // which the server rejects, and that error message ends up in strError.
                string[] arrAuthDetailIds = SplitIdList(striAuthorizationDetailId);
                string strAuthDetailIdList = InListPlaceholders("@AuthDetailId", arrAuthDetailIds.Length);

                // The tCore_BudgetAuth update runs first. The user-table update selects its rows
                // through tCore_BudgetAuth with the same filter, which does not use iStatus, so it
                // finds the same rows either way.
                strSql = string.Format(@"update tCore_BudgetAuth 
                                                set iStatus=0
                                                where iAuthNodeId in ({0})
                                                and bBudgetTypeId = {1} and iRevisonReviseId = {2} and iDetailId = {3}",
                                        strAuthDetailIdList, objBudgetAuth.BudgetType ? 1 : 0, objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId);

                DbCommand objCmd = null;
                objCmd = null;

                objCmd = m_objDB.GetSqlStringCommand(strSql);
                AddInListParameters(objCmd, "@AuthDetailId", arrAuthDetailIds);
                objCmd.CommandTimeout = 0;
                m_objDB.ExecuteNonQuery(objCmd);

                // Each command needs its own parameter set, so the same id list is bound again on
                // the new command.
                strSql = string.Format(@"update tCore_BudgetAuthUser set iStatus=0
                                                where iAuthId in (select iAuthId from tCore_BudgetAuth  With (ReadUncommitted) where iAuthNodeId in ({0})
                                                and bBudgetTypeId = {1} and iRevisonReviseId = {2} and iDetailId = {3})",
                                       strAuthDetailIdList, objBudgetAuth.BudgetType ? 1 : 0, objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId);

                objCmd = m_objDB.GetSqlStringCommand(strSql);
                AddInListParameters(objCmd, "@AuthDetailId", arrAuthDetailIds);
                objCmd.CommandTimeout = 0;
                m_objDB.ExecuteNonQuery(objCmd);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Update/Insert Confirm Details
        /// </summary>
        private bool UpdateConfirmDetails(int iCompanyId, ConfimedBudgetDetails objConfirmBudgetDetails, ref DbTransaction Trans, ref string strError, bool bNew, bool bActive)
        {
            // If bNew is set, the confirmed row is marked active. Otherwise Quantity and Value are
            // added to the stored totals; for example, a stored fQuantity of 10 plus a Quantity of
            // 5 gives 15. In both cases the revised-budget rows linked to that iBudgetConfirmId
            // are set to status 1. Both statements run as one batch in the caller's transaction.
            try
            {
                string strSql = "";
                if (bNew)
                {//If New,update Status as Active
                    strSql = string.Format("update mCore_ConfirmedBudget_Details set bActive=1 where iBudgetConfirmId={0};\r\n " +
                                            "update mCore_ReviseBudget_Details set iStatus=1 where iBudgetConfirmId ={1}",
                                            objConfirmBudgetDetails.BudgetConfirmId, objConfirmBudgetDetails.BudgetConfirmId);
                }
                else
                { //Update Confirm Details
                    strSql = string.Format(@"update mCore_ConfirmedBudget_Details set fQuantity=(fQuantity+{0}),fValue=(fValue+{1}) where iBudgetConfirmId={2};
                                  update mCore_ReviseBudget_Details set iStatus=1 where iBudgetConfirmId ={3}",
                                             objConfirmBudgetDetails.Quantity,  objConfirmBudgetDetails.Value,
                                             objConfirmBudgetDetails.BudgetConfirmId, objConfirmBudgetDetails.BudgetConfirmId);
                }
                DbCommand objCmd = null;
                objCmd = m_objDB.GetSqlStringCommand(strSql);
                objCmd.CommandTimeout = 0;
                m_objDB.ExecuteNonQuery(objCmd, Trans);
                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Insert Confirm details
        /// </summary>
        private bool InsertConfirmDetails(int iCompanyId, ConfimedBudgetDetails objConfirmBudgetDetails, ref DbTransaction Trans, ref string strError, bool bNew, bool bActive, List<SplitDBudget> lstSplitDetails = null)
        {
            // Inserts one confirmed budget row and reads its new identity through @@IDENTITY. It
            // then writes the split rows, if there are any. iRevisionId comes from the
            // iBudgetAuthId field, not from objConfirmBudgetDetails.
            try
            {
                string strSql = string.Format(@" Insert Into mCore_ConfirmedBudget_Details (iRevisionId,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iSplitType,bNew,bActive,iBudgetType,iSpillOver)
                                                    Values({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12});
                                                    Select @@IDENTITY; ",
                                                    iBudgetAuthId, objConfirmBudgetDetails.AccountId, objConfirmBudgetDetails.ProductId, objConfirmBudgetDetails.Tag1, objConfirmBudgetDetails.Tag2, objConfirmBudgetDetails.Tag3, objConfirmBudgetDetails.Quantity, objConfirmBudgetDetails.Value, objConfirmBudgetDetails.SplitType, (bNew ? 1 : 0), (bActive ? 1 : 0), objConfirmBudgetDetails.BudgetType, objConfirmBudgetDetails.SpillOver);
                DbCommand objCmd = null;
                objCmd = m_objDB.GetSqlStringCommand(strSql);

                objCmd.CommandTimeout = 0;
                // The identity value links the split rows written below. A value of 0 or less is
                // treated as a failed insert.
                int iConfirmId = Convert.ToInt32(m_objDB.ExecuteScalar(objCmd, Trans));
                if (iConfirmId > 0)
                {//Insert Inside Split Up
                    // Split rows are written only when SplitType is above 0 and a list was passed.
                    // Otherwise the single confirmed row counts as success.
                    if ((objConfirmBudgetDetails.SplitType > 0) && ((lstSplitDetails != null)))
                    {
                        // Quarterly splits go to mCore_Budget_Quarterly. Any other positive
                        // SplitType goes to mCore_Budget_Monthly.
                        string strTableName = objConfirmBudgetDetails.SplitType == (int)BudgetSplitType.Quarterly ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly";
                        for (int iCount = 0; iCount < lstSplitDetails.Count; iCount++)
                        {
                            // There is no column list, so the values go in table column order:
                            // confirm id, from date, quantity, budget value.
                            strSql = string.Format(" Insert Into {4} Values({0},{1},{2},{3})", iConfirmId, lstSplitDetails[iCount].FromDate, lstSplitDetails[iCount].Quantity, lstSplitDetails[iCount].BudgetValue, strTableName);
                            objCmd = null;
                            objCmd = m_objDB.GetSqlStringCommand(strSql);
                            objCmd.CommandTimeout = 0;
                            // The first split insert that affects no rows stops the loop with
                            // false. Rows already written stay in the caller's transaction, and
                            // the caller decides whether to roll them back.
                            if (m_objDB.ExecuteNonQuery(objCmd, Trans) <= 0)
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }



        /// <summary>
        /// Entry point for one authorization step. It stores the record's RevisonReviseId in
        /// iBudgetAuthId, computes the next level, and then calls CheckNextLevel with the same
        /// transaction and alert template.
        /// </summary>
        public void GetBudgetAuthorization(int iCompanyId, BudgetAuth objBudgetAuth, ref DbTransaction Trans, ref int iErrorNo, ref string strError, string strTemplateMessage, int iTypeId)
        {
            try
            {
                // This must come first, because the status and confirm methods read iBudgetAuthId
                // instead of taking it as a parameter.
                iBudgetAuthId = objBudgetAuth.RevisonReviseId;

                // GetNextLevel catches its own errors into strError, so CheckNextLevel still runs
                // after a failed level lookup, with m_iLevel left as it was.
                GetNextLevel(iCompanyId, objBudgetAuth, ref Trans, ref strError);
                CheckNextLevel(iCompanyId, objBudgetAuth, ref Trans, ref iErrorNo, ref strError, strTemplateMessage, iTypeId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Stores in m_iLevel one more than the highest authorization level already recorded for
        /// this record. Example: existing rows at levels 1 and 2 give 3. With no rows, max is NULL
        /// and isnull turns the result into 0.
        /// </summary>
        private void GetNextLevel(int iCompanyId, BudgetAuth objBudgetAuth, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                // Left at 0, this picks the mCore_AuthorizationDetails_0 table through the {2}
                // suffix.
                int iAuthorizationType = 0;
                string strSql = "";
                strSql = string.Format(@" Select isnull(max(iLevel)+1,0) iLevel from mCore_AuthorizationDetails_{2} with (readuncommitted)
                                                        inner join tCore_BudgetAuth with (readuncommitted) on mCore_AuthorizationDetails_{2}.iAuthorizationDetailId=tCore_BudgetAuth.iAuthNodeId
                                                        where bBudgetTypeId={0} and iRevisonReviseId={1} and iDetailId = {3}
                                                        ",
                                                objBudgetAuth.BudgetType ? 1 : 0, objBudgetAuth.RevisonReviseId, iAuthorizationType, objBudgetAuth.DetailId);
                DbCommand objCmd = null;
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // The command from CreateCommand is replaced on the next line by the one from
                // GetSqlStringCommand.
                objCmd = m_objDB.DbProviderFactory.CreateCommand();
                objCmd = m_objDB.GetSqlStringCommand(strSql);
                objCmd.CommandTimeout = 0;
                // This read uses no DbTransaction, so it runs separately from the caller's
                // transaction and cannot see rows that transaction has not committed.
                m_iLevel = Convert.ToInt32(m_objDB.ExecuteScalar(objCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;

            }
        }


    }
}
