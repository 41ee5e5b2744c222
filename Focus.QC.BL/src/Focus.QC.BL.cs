/*
 * Reads and updates the approval records that sit behind quality control and production documents,
 * for the partial class QCSettings. Each method picks one of two table sets: the
 * tCore_QualityControlAuth tables when the production screen is None, and the tCore_ProductionAuth
 * tables otherwise. All three methods share the m_objDB field. It is created lazily from the
 * company id on first use. The document id is not passed to GetAuthorizationIdBySequenceNo or
 * UpdateAuthorizationUserStatus. They read it from the iQualityControlAuthId field, so that field
 * and the screen type fields must be set before either is called. GetDocumentStatusByUser takes
 * its document and screen from its parameters instead.
 */
namespace Focus.QC.BL
{
    #region Namespaces
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;

    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Focus.DatabaseFactory;
    using Focus.Masters.DataStructs;
    using Focus.Masters.BL;

    using Focus.Common.DataStructs;
    using Focus.Common.Constants;
    using Focus.Common.BL;
    #endregion

    public partial class QCSettings
    {
        #region Get Authorization ID
        /// <summary>
        /// Get Authorization Level
        /// </summary>
        /// <returns>the <see cref="AuthorizationLevel"/>.</returns>
        AuthorizationLevel GetAuthorizationIdBySequenceNo(int iUserId, int iStatus, int iCompanyId, ref DbTransaction Trans, ref string strError, QC.DataStructs.QCScreen iQCScreenType, QC.DataStructs.ProductionScreen iProdScreen = QC.DataStructs.ProductionScreen.None)
        {
            try
            {
                // Holds an extra inner join to the header table of the chosen screen. Only
                // approval rows whose document still exists in that header table are returned. For
                // a screen type not listed in the switches it stays empty, no join is added, and
                // rows are not filtered by any header table.
                string strCondition = string.Empty;

                // The default production screen of None selects the quality control path. Any
                // other production screen uses the production tables, and iQCScreenType then plays
                // no part in the join.
                if (iProdScreen == QC.DataStructs.ProductionScreen.None)
                {
                    switch (iQCScreenType)
                    {
                        case QC.DataStructs.QCScreen.QualityControlTemplate:
                            {
                                strCondition = string.Format("{0}", "inner join mQC_TestDefinitionHeader Mast  With (ReadUncommitted) on Mast.iTestDefHeaderId=tCore_QualityControlAuth.iDocumentId");

                            }
                            break;

                        case QC.DataStructs.QCScreen.QVisualTestReport:
                            {
                                strCondition = string.Format("{0}", "inner join tQC_RequisitionHeader_0 Mast  With (ReadUncommitted) on Mast.iReqHeaderId=tCore_QualityControlAuth.iDocumentId");

                            }
                            break;
                        case QC.DataStructs.QCScreen.QVisualTestResult:
                            {
                                strCondition = string.Format("{0}", "inner join tQC_TestingHeader_0 Mast  With (ReadUncommitted) on Mast.iTestHeaderId=tCore_QualityControlAuth.iDocumentId");

                            }
                            break;
                        case QC.DataStructs.QCScreen.TotalPieces:
                            {
                                strCondition = string.Format("{0}", "inner join tQC_TotalTestHeader_0 Mast  With (ReadUncommitted) on Mast.iTotalTestHeaderId=tCore_QualityControlAuth.iDocumentId");

                            }
                            break;

                        case QC.DataStructs.QCScreen.QuantityBreakUp:
                            {
                                strCondition = string.Format("{0}", "inner join tQC_QuantityBreakupHeader_0 Mast  With (ReadUncommitted) on Mast.iBreakUpId=tCore_QualityControlAuth.iDocumentId");

                            }
                            break;

                        case QC.DataStructs.QCScreen.QualityControlFQC2:
                            {
                                // This header table is matched on its id column rather than on a
                                // named header id column like the other screens.
                                strCondition = string.Format("{0}", "inner join tQC_ModifyResult_0 Mast  With (ReadUncommitted) on Mast.id=tCore_QualityControlAuth.iDocumentId");
                            }
                            break;
                    }
                }
                else
                {
                    // These joins name tCore_ProductionAuth because the production query below
                    // selects from that table, not from tCore_QualityControlAuth.
                    switch (iProdScreen)
                    {
                        case QC.DataStructs.ProductionScreen.ProductionIssue:
                            {
                                strCondition = string.Format("{0}", "inner join tMrp_PIO_0 Mast  With (ReadUncommitted) on Mast.iPIOId=tCore_ProductionAuth.iDocumentId");

                            }
                            break;
                        case QC.DataStructs.ProductionScreen.Bom:
                            {
                                strCondition = string.Format("{0}", "inner join mMRP_BomHeader Mast  With (ReadUncommitted) on Mast.iBomId=tCore_ProductionAuth.iDocumentId");

                            }
                            break;
                        case QC.DataStructs.ProductionScreen.Routing:
                            {
                                strCondition = string.Format("{0}", "inner join mMRP_RoutingHeader Mast  With (ReadUncommitted) on Mast.iRoutingId=tCore_ProductionAuth.iDocumentId");

                            }
                            break;
                        case QC.DataStructs.ProductionScreen.ProductionOrder:
                            {
                                strCondition = string.Format("{0}", "inner join tMrp_ProdOrder_0 Mast  With (ReadUncommitted) on Mast.iProdOrderId=tCore_ProductionAuth.iDocumentId");

                            }
                            break;
                    }
                }

                Masters.BL.MasterCommon objCommon = new Masters.BL.MasterCommon(iCompanyId);
                #region Database Decalration
                // Creates the database object only once per instance. If a later call passes a
                // different iCompanyId, it still uses the database of the first call.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                #endregion

                // Status filters the status of the approval node row, and UserWhere filters the
                // status of the assigned user row. Both are spliced into SQL IN lists. For
                // example, Selected matches node rows with status 2 or 4 and user rows with status
                // 2, 4 or 5. Any other iStatus leaves both strings empty, giving an empty IN list.
                // SQL Server rejects that, so the call ends in the catch block and returns null.
                string UserWhere = "";
                string Status = "";
                if (iStatus == (int)Common.DataStructs.AuthorizationStatus.Authorized)//Get Sequence No for Authorized Status
                {
                    Status = "1";
                    UserWhere = "1";

                }
                else if (iStatus == (int)Common.DataStructs.AuthorizationStatus.Selected)//Get Sequence No for Selected Status
                {
                    Status = "2,4";
                    UserWhere = "2,4,5";
                }
                else if (iStatus == (int)Common.DataStructs.AuthorizationStatus.NotAuthorized)//Get Sequence No for Not Authorized Status
                {
                    Status = "3";
                    UserWhere = "3,6,7";
                }
                //get role of user
                int iRoleId = objCommon.GetRoleId(iUserId);
                #region Get Authorized ID

                // The role id fetched above lets the query match approvers assigned through the
                // user's role as well as those assigned to the user directly.
                String strSql = string.Empty;
                if (iProdScreen == QC.DataStructs.ProductionScreen.None)
                {
                    // For each assigned user row, the CASE compares iRoleOrUserId with the user id
                    // when bRole is 0 and with the user's role id otherwise. The node id and its
                    // level come from the authorization details table the node points to.
                    strSql = "Select tCore_QualityControlAuth.iAuthNodeId ,mCore_AuthorizationDetails_0.iLevel" +
                                    " from" +
                                    " tCore_QualityControlAuth  With (ReadUncommitted) " +
                                    " inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId" +
                                    " inner join mCore_AuthorizationDetails_0  With (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_QualityControlAuth.iAuthNodeId " + strCondition +
                                    " where tCore_QualityControlAuth.iStatus  in (" + Status + ") and iQualityControlScreenTypeId=" + (int)iQCScreenType +
                                    " and tCore_QualityControlAuthUser.iStatus in (" + UserWhere + ")" +
                                    " and tCore_QualityControlAuthUser.iRoleOrUserId = case when bRole = 0 then " + iUserId + " else " + iRoleId + " end" +
                                    " and tCore_QualityControlAuth.iDocumentId = " + iQualityControlAuthId + " ";
                }
                else
                {
                    // Same lookup as the quality control query, run against the production
                    // approval tables and filtered by the production screen type.
                    strSql = "Select tCore_ProductionAuth.iAuthNodeId ,mCore_AuthorizationDetails_0.iLevel" +
                                    " from" +
                                    " tCore_ProductionAuth  With (ReadUncommitted) " +
                                    " inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId" +
                                    " inner join mCore_AuthorizationDetails_0  With (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_ProductionAuth.iAuthNodeId " + strCondition +
                                    " where tCore_ProductionAuth.iStatus  in (" + Status + ") and iProductionScreenTypeId=" + (int)iProdScreen +
                                    " and tCore_productionAuthUser.iStatus in (" + UserWhere + ")" +
                                    " and tCore_productionAuthUser.iRoleOrUserId = case when bRole = 0 then " + iUserId + " else " + iRoleId + " end" +
                                    " and tCore_ProductionAuth.iDocumentId = " + iQualityControlAuthId + " ";
                }

                IDataReader objReader = null;
                DbCommand command = null;
                command = m_objDB.GetSqlStringCommand(strSql);
                // A CommandTimeout of 0 lets the query run without a time limit.
                command.CommandTimeout = 0;
                objReader = m_objDB.ExecuteReader(command);
                AuthorizationLevel objAuthorizationLevel = new AuthorizationLevel();
                // Every matching row overwrites both fields, so with several matches the last row
                // read wins. With no match, the freshly constructed AuthorizationLevel is returned
                // unchanged.
                while (objReader.Read())
                {
                    // The value is converted through its string form. A DBNull value becomes an
                    // empty string, which Convert.ToInt32 cannot parse, so the method then returns
                    // null through the catch block.
                    objAuthorizationLevel.iAuthId = Convert.ToInt32(objReader["iAuthNodeId"].ToString());
                    objAuthorizationLevel.iLevel = Convert.ToInt32(objReader["iLevel"].ToString());
                }
                objReader.Close();
                #endregion

                return objAuthorizationLevel;
            }
            catch (Exception objException)
            {
                // Failures are not thrown. They are reported through strError together with a null
                // result, so callers must check for null before using the level.
                strError = objException.Message;
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Update the authorization user table
        /// </summary>
        /// <param name="iStatus">The i status.</param>
        /// <param name="iUserId">The passed in user id</param>
        /// <param name="iCompanyId">The passd in company id</param>
        /// <param name="Trans">The trans.</param>
        /// <param name="strError">The str error.</param>
        /// <param name="iErrorNo">The i error no.</param>
        void UpdateAuthorizationUserStatus(int iStatus, int iUserId, int iCompanyId, ref DbTransaction Trans, ref string strError, ref int iErrorNo, string strAuthorizationReason)
        {
            try
            {
                MasterCommon objCommon = new MasterCommon(iCompanyId);
                #region Database Decalration
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                #endregion
                int iRoleId = objCommon.GetRoleId(iUserId);

                String strSql = string.Empty;
                // The iProductionScreenType, iQCScreenType and iQualityControlAuthId fields, not
                // parameters, decide which tables, screen and document are touched.
                if (iProductionScreenType == QC.DataStructs.ProductionScreen.None)
                {
                    // Reads the user selection flag of one pending node, meaning approval status
                    // 0. That node must still have a pending user row for this document and
                    // screen.
                    strSql = "  select top 1 [iUserSelectionFlag] from mCore_AuthorizationDetails_0 " +
                                "join tCore_QualityControlAuth on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId" +
                                " inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId" +
                                " where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId=" + (int)iQCScreenType + " and tCore_QualityControlAuthUser.iStatus =0" +
                                " and iDocumentId=" + iQualityControlAuthId + " ";
                }
                else
                {
                    strSql = "  select top 1 [iUserSelectionFlag] from mCore_AuthorizationDetails_0 " +
                                     "join tCore_ProductionAuth on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId" +
                                     " inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId" +
                                     " where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId=" + (int)iProductionScreenType + " and tCore_productionAuthUser.iStatus =0" +
                                     " and iDocumentId=" + iQualityControlAuthId + " ";
                }

                // When no row matches, ExecuteScalar returns null and Convert.ToInt32 turns it
                // into 0. If the flag says user selection is not required, the assigned rows keep
                // their role or user as they are. Otherwise the update below also rewrites them to
                // name the acting user.
                if (Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSql)) == (int)AuthorizationUserSelectionFlag.UserSelectionNotReq)
                {
                    if (iProductionScreenType == QC.DataStructs.ProductionScreen.None)
                    {
                        // Sets the new status, today's date, the current time and the reason on
                        // every pending user row of every pending node for this document and
                        // screen. The date and time are computed in code and embedded as literals.
                        // The role and user condition follows "--", so SQL Server treats it as a
                        // comment. The "\r\n" ends that comment, which keeps the iDocumentId
                        // condition active.
                        strSql = "update tCore_QualityControlAuthUser set iStatus=" + iStatus + " , iAuthDate = " + new Common.DataStructs.Date().GetToday(m_objCalType).Value + ", iAuthTime = " + Common.DataStructs.Time.Now.Value + ", sReason=@sReason" +
                        " from" +
                        " tCore_QualityControlAuth  With (ReadUncommitted) " +
                        " inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId" +
                        " where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId=" + (int)iQCScreenType +
                        " and tCore_QualityControlAuthUser.iStatus =0" +
                        " --and tCore_QualityControlAuthUser.iRoleOrUserId = case when bRole = 0 then " + iUserId + " else " + iRoleId + " end\r\n" +
                        " and iDocumentId = " + iQualityControlAuthId + " ";
                    }
                    else
                    {
                        // Production counterpart of the update above, with the same inactive role
                        // and user condition and the same document filter.
                        strSql = "update tCore_productionAuthUser set iStatus=" + iStatus + " , iAuthDate = " + new Common.DataStructs.Date().GetToday(m_objCalType).Value + ", iAuthTime = " + Common.DataStructs.Time.Now.Value + ", sReason=@sReason" +
                        " from" +
                        " tCore_ProductionAuth  With (ReadUncommitted) " +
                        " inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId" +
                        " where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId=" + (int)iProductionScreenType +
                        " and tCore_productionAuthUser.iStatus =0" +
                        " --and tCore_QualityControlAuthUser.iRoleOrUserId = case when bRole = 0 then " + iUserId + " else " + iRoleId + " end\r\n" +
                        " and iDocumentId = " + iQualityControlAuthId + " ";
                    }
                }
                else
                {
                    if (iProductionScreenType == QC.DataStructs.ProductionScreen.None)
                    {
                        // Besides the status, date, time and reason, sets bRole to 0 and
                        // iRoleOrUserId to the acting user. A row assigned to a role becomes a
                        // direct assignment to the user who acted on it.
                        strSql = "update tCore_QualityControlAuthUser set iStatus=" + iStatus + " , iAuthDate = " + new Common.DataStructs.Date().GetToday(m_objCalType).Value + ", iAuthTime = " + Common.DataStructs.Time.Now.Value + ", sReason=@sReason" +
                         ", bRole = 0, iRoleOrUserId = " + iUserId + "" +
                        " from" +
                        " tCore_QualityControlAuth  With (ReadUncommitted) " +
                        " inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId" +
                        " where tCore_QualityControlAuth.iStatus =0 and iQualityControlScreenTypeId=" + (int)iQCScreenType +
                        " and tCore_QualityControlAuthUser.iStatus =0" +
                        " --and tCore_QualityControlAuthUser.iRoleOrUserId = case when bRole = 0 then " + iUserId + " else " + iRoleId + " end\r\n" +
                        " and iDocumentId = " + iQualityControlAuthId + " ";
                    }
                    else
                    {
                        // Production counterpart of the update above. It likewise turns role
                        // assignments into a direct assignment to the acting user.
                        strSql = "update tCore_productionAuthUser set iStatus=" + iStatus + " , iAuthDate = " + new Common.DataStructs.Date().GetToday(m_objCalType).Value + ", iAuthTime = " + Common.DataStructs.Time.Now.Value + ", sReason=@sReason" +
                         ", bRole = 0, iRoleOrUserId = " + iUserId + "" +
                        " from" +
                        " tCore_ProductionAuth  With (ReadUncommitted) " +
                        " inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId" +
                        " where tCore_ProductionAuth.iStatus =0 and iProductionScreenTypeId=" + (int)iProductionScreenType +
                        " and tCore_productionAuthUser.iStatus =0" +
                        " --and tCore_productionAuthUser.iRoleOrUserId = case when bRole = 0 then " + iUserId + " else " + iRoleId + " end\r\n" +
                        " and iDocumentId = " + iQualityControlAuthId + " ";
                    }
                }



                DbCommand command = null;
                command = m_objDB.GetSqlStringCommand(strSql);
                command.CommandTimeout = 0;
                // The reason is the only value sent as a parameter; a null reason is stored as an
                // empty string. Every other value is written into the SQL text.
                m_objDB.AddInParameter(command, "@sReason", DbType.String, strAuthorizationReason ?? string.Empty);
                // The update runs inside the caller's Trans, so committing or rolling it back is
                // left to the caller.
                m_objDB.ExecuteNonQuery(command, Trans);
                // 1 signals success to the caller through iErrorNo.
                iErrorNo = 1;

            }
            catch (Exception objException)
            {
                // Sets strError and iErrorNo to -1 and then rethrows. Callers see both the output
                // values and the original exception.
                strError = objException.Message;
                iErrorNo = -1;
                throw;
            }
        }


        /// <summary>
        /// Check weather doc already authorized by a user.
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iDocumentId"></param>
        /// <param name="iScreenTypeId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public bool GetDocumentStatusByUser(int iUserId, int iDocumentId, int iScreenTypeId, int iCompanyId, ref string strErrorMsg, QC.DataStructs.ProductionScreen ProdScreenTypeId = QC.DataStructs.ProductionScreen.None)
        {
            // Returns true when the user has no pending approval row left on the document, and
            // false when one remains or the check fails.
            try
            {
                bool retValue = false;

                DbConnection conn = null;
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                conn = m_objDB.CreateConnection();
                conn.Open();

                MasterCommon objCommon = new MasterCommon(iCompanyId);
                int iRoleId = objCommon.GetRoleId(iUserId);

                String strSql = string.Empty;
                // The quality control path uses the iScreenTypeId parameter as the screen type.
                // The production path uses ProdScreenTypeId and ignores iScreenTypeId.
                if (ProdScreenTypeId == QC.DataStructs.ProductionScreen.None)
                {
                    // Counts user rows still pending (iStatus 0) for this document and screen that
                    // belong to the user directly, or to the user's role when bRole is set. The
                    // line starting with "--" is a SQL comment, so only the CASE condition filters
                    // by user.
                    strSql = string.Format(@"select count(*) from tCore_QualityControlAuthUser TU with (readuncommitted) 
                                            inner join tCore_QualityControlAuth  with (readuncommitted) on TU.iAuthId = tCore_QualityControlAuth.iAuthId
                                            where tCore_QualityControlAuth.iDocumentId = {0} and tCore_QualityControlAuth.iQualityControlScreenTypeId = {1}
                                            --and TU.iRoleOrUserId = {2}
                                            and TU.iRoleOrUserId= case when bRole = 0 then {2} else {3} end and TU.iStatus=0 ", iDocumentId, iScreenTypeId, iUserId, iRoleId);
                }
                else
                {
                    // Same count against the production approval tables, with the production
                    // screen enum cast to its integer value.
                    strSql = string.Format(@"select count(*) from tCore_productionAuthUser TU with (readuncommitted) 
                                        inner join tCore_ProductionAuth  with (readuncommitted) on TU.iAuthId = tCore_ProductionAuth.iAuthId
                                        where tCore_ProductionAuth.iDocumentId = {0} and tCore_ProductionAuth.iProductionScreenTypeId = {1}
                                        --and TU.iRoleOrUserId = {2}
                                        and TU.iRoleOrUserId= case when bRole = 0 then {2} else {3} end and TU.iStatus=0 ", iDocumentId, (int)ProdScreenTypeId, iUserId, iRoleId);
                }
                // A count of zero gives true and the message "Already Authorized.". This also
                // happens for a user who was never assigned to the document. A count of 2, for
                // example, gives false and leaves strErrorMsg unchanged.
                if (Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSql)) <= 0)
                {
                    retValue = true;
                    strErrorMsg = "Already Authorized.";
                }

                conn.Close();
                return retValue;
            }
            catch (Exception objExp)
            {
                // An exception also returns false, the same value as a pending row. Callers can
                // tell the two apart only through strErrorMsg.
                strErrorMsg = objExp.Message;
                return false;
            }
        }
    }
}
