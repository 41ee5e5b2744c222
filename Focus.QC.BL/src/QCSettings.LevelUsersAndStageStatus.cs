/*
 * Maintains the approval workflow rows of one QC or production document and works out which users
 * belong to a given approval level. The two update methods rewrite iStatus in
 * tCore_QualityControlAuth or tCore_ProductionAuth inside the caller's transaction; the fields
 * iProductionScreenType and iQCScreenType choose the table and screen filter. The instance field
 * iQualityControlAuthId is used as the document id throughout. GetLevelUserIds gathers user ids
 * from the authorization definition and the document creator, whom GetCreatedByUserId finds. It
 * then resolves those ids to email and name pairs through m_objDB.
 */
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.QC.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Focus.QC.BL
{
    public partial class QCSettings
    {

        #region Workflow

        /// <summary>
        /// Finds the authorization nodes on this document that are assigned to the user or the
        /// user's role, widens them to every node at the same iLevel of the same authorization, and
        /// remaps those rows. For example, with iStatus 2 a row at 0 becomes 4 and a row at 1
        /// becomes 5; with iStatus 3 they become 6 and 7. Rows with any other status keep it. The
        /// SQL only gives a mapping for iStatus 2 and 3. It runs on Trans, so it commits or rolls
        /// back with the caller's other work.
        /// </summary>
        private void UpdateStatusofSameLevel(int iUserId, int iStatus, ref DbTransaction Trans, ref string strError, int iCompanyId)
        {
            // The role id is needed because assignments can be role-based: the SQL matches
            // iRoleOrUserId against the user id when bRole = 0 and against this role id otherwise.
            int iRoleId = new Masters.BL.MasterCommon(iCompanyId).GetRoleId(iUserId);
            string strQuery = string.Empty;
            // The else branch is the exact complement of this test, so exactly one query is always
            // built, and any non-QC screen type goes to the production tables.
            if (iProductionScreenType == Focus.QC.DataStructs.ProductionScreen.QualityControl)
            {
                // Placeholders are {0} QC screen type, {1} document id, {2} user id, {3} role id
                // and {4} requested status.
                strQuery = String.Format(@"update tCore_QualityControlAuth set iStatus=InnerQuery.InternalStatus
                                            from tCore_QualityControlAuth  With (ReadUncommitted)  inner join 
                                            (
                                            Select case tCore_QualityControlAuth.iStatus 
                                             when 0 then case {4} when 2 then  4 when 3 then 6 end 
                                             when 1 then case {4} when 2 then  5 when 3 then 7 end 
                                             else
                                             tCore_QualityControlAuth.iStatus end InternalStatus, tCore_QualityControlAuth.iAuthId
                                            from tCore_QualityControlAuth  With (ReadUncommitted) 
                                            where iDocumentId ={1} 
                                            and tCore_QualityControlAuth.iAuthNodeId  in (
                                            Select AllNodes.iAuthorizationDetailId
                                            from mCore_AuthorizationDetails_0 With (ReadUncommitted) 
                                            inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel
                                            where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId 
                                            from
                                            tCore_QualityControlAuth  With (ReadUncommitted) 
                                            inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId
                                            where iQualityControlScreenTypeId={0} and 
                                            iDocumentId ={1} and iRoleOrUserId=case when bRole = 0 then {2} else {3} end))) InnerQuery on tCore_QualityControlAuth.iAuthId=InnerQuery.iAuthId", (short)iQCScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus, 0);
            }
            else if(iProductionScreenType != Focus.QC.DataStructs.ProductionScreen.QualityControl)
            {
                // Same same-level remapping as the QC branch, run against the production
                // authorization tables and filtered by iProductionScreenTypeId instead.
                strQuery = String.Format(@"update tCore_ProductionAuth set iStatus=InnerQuery.InternalStatus
                                            from tCore_ProductionAuth  With (ReadUncommitted)  inner join 
                                            (
                                            Select case tCore_ProductionAuth.iStatus 
                                            when 0 then case {4} when 2 then  4 when 3 then 6 end 
                                            when 1 then case {4} when 2 then  5 when 3 then 7 end 
                                            else
                                            tCore_ProductionAuth.iStatus end InternalStatus, tCore_ProductionAuth.iAuthId
                                            from tCore_ProductionAuth  With (ReadUncommitted) 
                                            where iDocumentId ={1} 
                                            and tCore_ProductionAuth.iAuthNodeId  in (
                                            Select AllNodes.iAuthorizationDetailId
                                            from mCore_AuthorizationDetails_0 With (ReadUncommitted) 
                                            inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel
                                            where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId 
                                            from
                                            tCore_ProductionAuth  With (ReadUncommitted) 
                                            inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId
                                            where iProductionScreenTypeId={0} and 
                                            iDocumentId ={1} and iRoleOrUserId=case when bRole = 0 then {2} else {3} end))) InnerQuery on tCore_ProductionAuth.iAuthId=InnerQuery.iAuthId", (short)iProductionScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus, 0);
            }
            DbCommand DbCmd = null;
            DbCmd = m_objDB.GetSqlStringCommand(strQuery);
            // A timeout of 0 lets the update run with no time limit, so a large document cannot
            // fail midway on a timeout.
            DbCmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(DbCmd, Trans);
        }

        /// <summary>
        /// Sets iStatus to the given value directly on each authorization row of this document and
        /// screen type that is assigned to the user, or to the user's role where bRole is nonzero.
        /// Unlike UpdateStatusofSameLevel, it neither widens to other nodes at the same level nor
        /// remaps by the current status.
        /// </summary>
        private void UpdateStageStatusForAllSeqIds(int iUserId, int iStatus, ref DbTransaction Trans, ref string strError, int iCompanyId)
        {
            int iRoleId = new Masters.BL.MasterCommon(iCompanyId).GetRoleId(iUserId);
            string strQuery = string.Empty;
            if (iProductionScreenType == Focus.QC.DataStructs.ProductionScreen.QualityControl)
            {
                // Placeholders are {0} screen type, {1} document id, {2} user id, {3} role id and
                // {4} the value written.
                strQuery = String.Format(@"UPDATE tCore_QualityControlAuth SET iStatus={4}
                                        WHERE tCore_QualityControlAuth.iAuthId IN (Select tCore_QualityControlAuth.iAuthId 
                                        from
                                        tCore_QualityControlAuth  With (ReadUncommitted) 
                                        inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId
                                        where iQualityControlScreenTypeId={0} and 
                                        iDocumentId = {1} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end)",
                                   (short)iQCScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus);
            }
            else if(iProductionScreenType != Focus.QC.DataStructs.ProductionScreen.QualityControl)
            {
                strQuery = String.Format(@"UPDATE tCore_ProductionAuth SET iStatus={4}
                                        WHERE tCore_ProductionAuth.iAuthId IN (Select tCore_ProductionAuth.iAuthId 
                                        from
                                        tCore_ProductionAuth  With (ReadUncommitted) 
                                        inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId
                                        where iProductionScreenTypeId={0} and 
                                        iDocumentId = {1} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end)",
                                       (short)iProductionScreenType, iQualityControlAuthId, iUserId, iRoleId, iStatus);
            }
            // Runs on the caller's transaction with no command timeout, like the same-level
            // update.
            DbCommand DbCmd = null;
            DbCmd = m_objDB.GetSqlStringCommand(strQuery);
            DbCmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(DbCmd, Trans);
        }

        /// <summary>
        /// Collects user ids for the requested level type, then returns one IdNamePair per user
        /// found, with ID as the user id, Name as the email and Tag as the user name. It returns
        /// null for NotAssigned, and for PreviousLevel at level 0. It returns an empty list when no
        /// ids were gathered.
        /// </summary>
        private List<IdNamePair> GetLevelUserIds(UserLevelTypes objLevelType, int iAuthDetailId, int iCurrentLevel,QCScreen iQCST,ProductionScreen iProdScreen = 0)
        {
            DbCommand DbCmd = null;
            string sQuery = string.Empty;
            string sLevelCheck = string.Empty;
            List<int> lUsers = new List<int>();

            switch (objLevelType)
            {
                case UserLevelTypes.NotAssigned:
                    return null;
                // At level 0 there is no earlier level, so there is nobody to return.
                case UserLevelTypes.PreviousLevel:
                    if (iCurrentLevel == 0)
                        return null;

                    // For example, iCurrentLevel 3 gives the filter " and iLevel = 2".
                    sLevelCheck = string.Format(" and iLevel = {0}", iCurrentLevel - 1);
                    break;
                case UserLevelTypes.AllPreviousLevelsExceptUser:
                    // At level 0 the filter "iLevel < 0" matches no authorization rows, so the
                    // creator added below is then the only source of users.
                    sLevelCheck = string.Format(" and iLevel < {0}", iCurrentLevel);
                    if (iCurrentLevel == 0)
                    {
                        // The creator is added here and again at the shared check below. The
                        // repeated id only repeats a value in the SQL IN list, which still returns
                        // that user once.
                        lUsers.Add(GetCreatedByUserId(iQualityControlAuthId, iQCST,iProdScreen));
                    }
                    break;
                case UserLevelTypes.CurrentLevel:
                    // Uses the field m_iLevel rather than the iCurrentLevel parameter.
                    sLevelCheck = string.Format(" and iLevel = {0}", m_iLevel);
                    break;
                case UserLevelTypes.User:
                    // Only the creator is added, and sLevelCheck stays empty, so no authorization
                    // lookup runs.
                    lUsers.Add(GetCreatedByUserId(iQualityControlAuthId, iQCST,iProdScreen));
                    break;
                case UserLevelTypes.AllLevels:
                    lUsers.Add(GetCreatedByUserId(iQualityControlAuthId, iQCST,iProdScreen));
                    // Adds the creator here and again below, and restricts the authorization
                    // lookup to level 0.
                    sLevelCheck = " and iLevel = 0";
                    break;
            }

            // None has no case in the switch, so for None the creator is the only user.
            if (objLevelType == UserLevelTypes.AllPreviousLevelsExceptUser ||
                objLevelType == UserLevelTypes.None ||
                objLevelType == UserLevelTypes.AllLevels)
            {
                lUsers.Add(GetCreatedByUserId(iQualityControlAuthId, iQCST,iProdScreen));
            }

            // The authorization tables are read only when a case set a level filter.
            if (sLevelCheck != string.Empty)
            {
                StringBuilder sbDupUsers = new StringBuilder("(");
                // Reads the user-selection entries of every node in the authorization that owns
                // iAuthDetailId, narrowed by the level clause appended as {1}.
                sQuery = string.Format(@"select iUserSelectionFlag, iUserOrRoleOrDesignationId from mCore_AuthorizationDetails_0 a With (ReadUncommitted) 
                                        join mCore_AuthorizationUserSelection_0 b With (ReadUncommitted) 
                                        on a.iAuthorizationDetailId = b.iAuthorizationDetailId
                                        where iAuthorizationId = (select iAuthorizationId from mCore_AuthorizationDetails_0  WITH (READUNCOMMITTED)  where iAuthorizationDetailId = {0}) 
                                        --where a.iAuthorizationDetailId = {0} 
                                        {1}", iAuthDetailId, sLevelCheck);
                DbCmd = m_objDB.GetSqlStringCommand(sQuery);
                DbCmd.CommandTimeout = 0;
                IDataReader Records = m_objDB.ExecuteReader(DbCmd);
                while (Records.Read())
                {
                    // Flag 0 means the id is a user, who is added directly. Any other flag
                    // collects the id into a parenthesised list that is later matched against
                    // iERPRole.
                    if (Convert.ToInt32(Records[0]) == 0)
                    {
                        lUsers.Add(Convert.ToInt32(Records[1])); // for multi users
                    }
                    else
                    {
                        sbDupUsers.Append(Records[1].ToString() + ",");
                    }
                }

                if (sbDupUsers.ToString() != "(")
                {
                    // Turns the trailing comma into the closing bracket: for example, "(5,9,"
                    // becomes "(5,9)". When no ids were appended, the builder is still "(" and the
                    // role lookup below is skipped.
                    sbDupUsers.Replace(',', ')', sbDupUsers.Length - 1, 1);
                }
                if (Records != null && !Records.IsClosed)
                    Records.Close();

                if (sbDupUsers.ToString() != "(")
                {
                    // Expands the collected ids to every user whose iERPRole is in the list, for
                    // iYearId = 0.
                    sQuery = string.Format(@"select iUserId from mSec_Users_Roles With (ReadUncommitted) 
                                            where iYearId = 0 AND iERPRole in {0}", sbDupUsers.ToString());
                    DbCmd = m_objDB.GetSqlStringCommand(sQuery);
                    DbCmd.CommandTimeout = 0;
                    Records = m_objDB.ExecuteReader(DbCmd);
                    while (Records.Read())
                    {
                        lUsers.Add(Convert.ToInt32(Records[0]));

                    }
                    if (Records != null && !Records.IsClosed)
                        Records.Close();
                }
            }
            // Builds a comma list such as "12,40,40". With no users gathered nothing is looked up
            // and an empty list is returned.
            string sUsers = "";
            for (int i = 0; i < lUsers.Count; i++)
            {
                if (i > 0)
                    sUsers += ",";
                sUsers += lUsers[i].ToString();
            }
            if (lUsers.Count == 0)
                return new List<IdNamePair>();
            // ISNULL makes missing emails and names come back as empty strings, so the ToString
            // calls below give "" rather than a null.
            sQuery = string.Format(@"select isnull(sEmail, '') sEmail, iUserId,isnull(sUserName, '') sUserName from mSec_Users With (ReadUncommitted) 
                                            where iUserId in ({0}) ", sUsers);
            DbCmd = m_objDB.GetSqlStringCommand(sQuery);
            DbCmd.CommandTimeout = 0;
            IDataReader UserRecords = m_objDB.ExecuteReader(DbCmd);

            List<IdNamePair> lIdNamePairs = new List<IdNamePair>();

            while (UserRecords.Read())
            {
                IdNamePair obj = new IdNamePair();
                // The direct cast requires iUserId to come back as an int column.
                obj.ID = (int)UserRecords[1];
                obj.Name = UserRecords[0].ToString();
                obj.Tag = UserRecords[2].ToString();
                lIdNamePairs.Add(obj);
            }

            if (UserRecords != null || !UserRecords.IsClosed)
                UserRecords.Close();
            // Duplicates are removed only as far as IdNamePair's own equality treats two entries
            // as equal.
            return lIdNamePairs.Distinct().ToList();
        }

        //Get CreatedBy UserId
        private int GetCreatedByUserId(int iRevisionId, QCScreen iType,ProductionScreen iProdScreenType = 0)
        {
            try
            {
                string strQuery = string.Empty;
                // The default 0 means no production screen, so iType picks among the QC header
                // tables. Any nonzero production screen takes priority over iType.
                if (iProdScreenType == 0)
                {
                    switch (iType)
                    {
                        case QCScreen.TestDefinition:
                            strQuery = String.Format(@"Select iUserId from mQC_TestDefinitionHeader With (ReadUncommitted)  where iTestDefHeaderId = {0}
                                    ", iRevisionId);
                            break;
                        case QCScreen.RequestForInformation:
                            strQuery = String.Format(@"Select iUserId from tQC_RequisitionHeader_0 With (ReadUncommitted)  where iReqHeaderId = {0}
                                    ", iRevisionId);
                            break;
                        case QCScreen.Testing:
                            strQuery = String.Format(@"Select iUserId from tQC_TestingHeader_0 With (ReadUncommitted)  where iTestHeaderId = {0}
                                    ", iRevisionId);
                            break;
                        case QCScreen.TotalTesting:
                            strQuery = String.Format(@"Select iUserId from tQC_TotalTestHeader_0 With (ReadUncommitted)  where iTotalTestHeaderId = {0}
                                    ", iRevisionId);
                            break;
                        case QCScreen.QuantityBreakup:
                            strQuery = String.Format(@"Select iUserId from tQC_QuantityBreakupHeader_0 With (ReadUncommitted)  where iBreakUpId = {0}
                                    ", iRevisionId);
                            break;
                        case QCScreen.ModifyResult:
                            // This screen's table is keyed by a column named id rather than a
                            // header id.
                            strQuery = String.Format(@"Select iUserId from tQC_ModifyResult_0 With (ReadUncommitted)  where id = {0}
                                    ", iRevisionId);
                            break;
                    }
                }
                else
                {
                    switch (iProdScreenType)
                    {
                        case ProductionScreen.ProductionIndent:
                            strQuery = String.Format(@"Select iUserId from tMrp_PIO_0 With (ReadUncommitted)  where iPIOId = {0}", iRevisionId);
                            break;
                        case ProductionScreen.ProductionBOM:
                            strQuery = String.Format(@"Select iUserId from mMRP_BomHeader With (ReadUncommitted)  where iBomId = {0}", iRevisionId);
                            break;
                        case ProductionScreen.ProductionRouting:
                            strQuery = String.Format(@"Select iUserId from mMRP_RoutingHeader With (ReadUncommitted)  where iRoutingId = {0}", iRevisionId);
                            break;
                        case ProductionScreen.StationBOM:
                            strQuery = String.Format(@"", iRevisionId);
                            break;
                    }
                }
                DbCommand DbCmd = null;
                DbCmd = m_objDB.GetSqlStringCommand(strQuery);
                DbCmd.CommandTimeout = 0;
                // When no row matches, ExecuteScalar returns null, which Convert.ToInt32 turns
                // into 0. A DBNull value, or any failure while building or running the query,
                // throws and is caught below. So callers get 0 rather than an exception.
                return Convert.ToInt32(m_objDB.ExecuteScalar(DbCmd));
            }
            catch (Exception)
            {
                // Callers such as GetLevelUserIds then add 0 to their id list. It matches a user
                // only if one has that id.
                return 0;
            }
        }


        #endregion Workflow
    }
}
