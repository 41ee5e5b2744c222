/*
 * Reads and records quality-control and production authorization setup from the company database.
 * SaveQualityControlAuthorization opens a connection, either joins the caller's transaction or
 * starts its own, and loads the configured authorization detail rows through
 * GetQualityControlAuthDetails. Only when such rows exist and the document id is positive does it
 * call GetQualityControlAuthorization. That method stores the document id, has GetNextLevel put
 * the next level number in m_iLevel, and then calls CheckNextLevel. The lazily created m_objDB,
 * m_Trans, iTypeId, menuTypes and the screen-type fields are instance state that these calls set
 * and read in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;
namespace Focus.QC.BL
{
    using MRP = Focus.Common.DataStructs;
    public partial class QCSettings
    {
        /// <summary>
        /// Created on first need by whichever method runs first and then reused by the rest, so
        /// every query on one instance goes to the company database of the first call.
        /// </summary>
        Database m_objDB;
        Int32 iQualityControlAuthId;
        QCScreen iQCScreenType;
        ProductionScreen iProductionScreenType;
        MRP.MenuTypes menuTypes;
        Boolean bLevelAvailable;
        /// <summary>
        /// Next authorization level, written by GetNextLevel from the max-plus-one query.
        /// </summary>
        Int32 m_iLevel;
        public MRP.CalendarType m_objCalType;

        Int32 m_iApplicableLevel;
        Boolean bChkAuth;
        Int32 m_iTypeId;

        /// <summary>
        /// Transaction used by the save path: either the caller's or one this instance began.
        /// </summary>
        System.Data.Common.DbTransaction m_Trans;

        /// <summary>
        /// Returns six counts of non-deleted authorization rows of type 7, one row per document id
        /// in the fixed order 1, 3, 4, 6, 5, 8, so callers must index the list by that position. On
        /// success iErrorNo is set to 0 and strErrorMsg is left untouched.
        /// </summary>
        public List<Int32> GetQCAuthCount(Int32 iCompanyId, ref String strErrorMsg, ref Int32 iErrorNo)
        {
            List<Int32> lstCount = new List<Int32>();

            String strSql = String.Empty;
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                strSql = string.Format(@"
                                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 1 and ISNULL(bMarkDeleted, 0) = 0
                                    Union all
                                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 3 and ISNULL(bMarkDeleted, 0) = 0
                                    Union all
                                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 4 and ISNULL(bMarkDeleted, 0) = 0
                                    Union all
                                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 6 and ISNULL(bMarkDeleted, 0) = 0
                                    Union all
                                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 5 and ISNULL(bMarkDeleted, 0) = 0 
                                    Union all
                                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 8 and ISNULL(bMarkDeleted, 0) = 0"
                                    , 7);
                DbCommand oCmd = null;
                oCmd = objDB.GetSqlStringCommand(strSql);
                // A timeout of 0 makes ADO.NET wait without limit for the UNION query.
                oCmd.CommandTimeout = 0;
                IDataReader reader = objDB.ExecuteReader(oCmd);
                while (reader.Read())
                {
                    // Each UNION ALL branch yields exactly one row, so the list gains one entry
                    // per branch in query order.
                    lstCount.Add(Convert.ToInt32(reader["Count"]));
                }
                reader.Close();
                iErrorNo = 0;
                return lstCount;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iErrorNo = -1;
                return lstCount;
            }
        }
        public object GetQCScreensApproveDetails(QCScreen ScreenName, int ompanyId, int LoginId, int iReviseId, ref Int32 iErrorNo, ref String strErrorMsg)
        {
            switch (ScreenName)
            {
                case QCScreen.Goods_Receipt_QC:
                case QCScreen.Return_to_GRN:
                    break;
                case QCScreen.On_Spot_QC:
                case QCScreen.Production_QC:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Returns true only when authorization rows are configured for the screen, iDocId is
        /// positive and GetQualityControlAuthorization leaves strError empty. The transaction is
        /// committed or rolled back here only if this method began it.
        /// </summary>
        public Boolean SaveQualityControlAuthorization(Int32 iCompanyId, QCScreen objQCScreenType, Int32 iDocId, String sVoucherNo, ref String strError, System.Data.Common.DbTransaction objTrans, ProductionScreen objProductionScreenType = ProductionScreen.NONE)
        {
            String sDocNo = string.Empty;
            Int32 iLevel = 0;
            Int32 iYearId = FConvert.GetYearId(iCompanyId);
            String strTemplateMessage = String.Empty;
            // The screen choice picks the type id and menu type together. With no production
            // screen, the QC screen enum value becomes iTypeId under the QC authorization menu;
            // otherwise the production screen value is used under the production authorization
            // menu.
            if (objProductionScreenType == ProductionScreen.NONE)
            {
                iTypeId = (int)objQCScreenType;
                menuTypes = MenuTypes.QualityControlAuthorization;
            }
            else
            {
                iTypeId = (int)objProductionScreenType;
                menuTypes = MenuTypes.Production_AuthorizationScreen;
            }

            iQCScreenType = objQCScreenType;
            iProductionScreenType = objProductionScreenType;

            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = m_objDB.CreateConnection();
            Boolean bFlag = false;
            objConn.Open();
            // bFlag marks that this method owns the transaction, so the commit and rollbacks below
            // only act on one it began itself.
            if (objTrans == null)
            {
                m_Trans = objConn.BeginTransaction(IsolationLevel.ReadUncommitted);
                bFlag = true;

            }
            else
                m_Trans = objTrans;
            try
            {
                // This lookup runs through m_objDB outside the transaction and may write a message
                // into strError.
                List<Focus.Masters.DataStructs.AuthorizationDetails> lCheckTableCount = GetQualityControlAuthDetails(iCompanyId, objQCScreenType, ref strError, objProductionScreenType);
                // With no configured rows or a non-positive document id, the else branch clears
                // strError and returns false, so a missing setup is reported as a plain false with
                // no message.
                if ((iDocId > 0) && (lCheckTableCount != null) && (lCheckTableCount.Count() > 0))
                {
                    QualityControlAuth objQualityControlAuth = new QualityControlAuth();
                    objQualityControlAuth.QCScreenType = objQCScreenType;
                    objQualityControlAuth.ProductionScreenType = objProductionScreenType;
                    objQualityControlAuth.DocumentId = iDocId;
                    objQualityControlAuth.sDocumentNO = sVoucherNo;
                    if (objProductionScreenType == ProductionScreen.NONE)
                    {
                        // The message pairs the enum name with the voucher, e.g. Goods_Receipt_QC
                        // with voucher "G-5" gives "Goods_Receipt_QC:G-5".
                        strTemplateMessage = objQualityControlAuth.QCScreenType + ":" + sVoucherNo;
                    }
                    else
                    {
                        strTemplateMessage = objQualityControlAuth.ProductionScreenType + ":" + sVoucherNo;
                    }
                    // The local iLevel is passed into the iErrorNo slot, and the iTypeId field set
                    // above is passed as the type id.
                    GetQualityControlAuthorization(iCompanyId, objQualityControlAuth, ref m_Trans, ref iLevel, ref strError, strTemplateMessage, iTypeId);
                    // Failure inside GetQualityControlAuthorization shows up only as text in
                    // strError, because exceptions there are caught and turned into messages.
                    if (strError.Length > 0)
                    {
                        if (bFlag)
                        {
                            m_Trans.Rollback();
                        }
                        return false;
                    }
                }
                else
                {
                    strError = "";
                    if (bFlag)
                    {
                        m_Trans.Rollback();
                    }
                    return false;
                }
                if (bFlag)
                {
                    m_Trans.Commit();
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                if (m_Trans != null)
                {
                    m_Trans.Rollback();
                }
                return false;
            }
            finally
            {
                // The connection is closed on every path, including the early returns.
                if (objConn.State == System.Data.ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one AuthorizationDetails per active, non-deleted detail row of the matching
        /// authorization, each with its list of user, role or designation selections. It returns
        /// null on an exception or a non-positive detail id, and an empty list with "Authorization
        /// Details not found" when nothing matches.
        /// </summary>
        public List<Focus.Masters.DataStructs.AuthorizationDetails> GetQualityControlAuthDetails(Int32 iCompanyId, QCScreen DocumentId, ref string strError, ProductionScreen ProductionScreenId)
        {
            Int32 iQualityControlScreen = 0;
            Int32 iAuthorizationType = 0;
            // QCScreen.NONE switches the lookup to the production screen id under the
            // ProductionQADocuments authorization type; any other value uses the QC screen id
            // under QAScreen.
            if (DocumentId == QCScreen.NONE)
            {
                iQualityControlScreen = (int)ProductionScreenId;
                iAuthorizationType = (int)MRP.AuthType.ProductionQADocuments;
            }
            else
            {
                iQualityControlScreen = (int)DocumentId;
                iAuthorizationType = (int)MRP.AuthType.QAScreen;
            }
            if (m_objDB == null)
            { m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false); }
            DbCommand oCmd = null;
            String strSql = string.Empty;
            Int32 iYearId = FConvert.GetYearId(iCompanyId);
            try
            {
                Focus.Masters.DataStructs.AuthorizationDetails objAuthorizationDetails = null;
                List<Focus.Masters.DataStructs.AuthorizationDetails> lstAuthorizationDetails = new List<Focus.Masters.DataStructs.AuthorizationDetails>();
                List<Focus.Masters.DataStructs.AuthorizationUserSelection> lstAuthorizationUserSelection = null;
                Focus.Masters.DataStructs.AuthorizationUserSelection objAuthorizationUserSelection = null;
                // This prefix is spliced in front of the selection query's WHERE clause, so it
                // must end with "and".
                string strOrWhere = " isnull(AUS.bMarkDeleted,0)=0 and ";
                // Year-specific tables are chosen by suffix, e.g. year id 3 reads
                // mCore_Authorization_3 and mCore_AuthorizationDetails_3.
                strSql = string.Format(@"select distinct D.iAuthorizationDetailId, D.iLevel from mCore_Authorization_{0} A
                        join mCore_AuthorizationDetails_{1} D on D.iAuthorizationId=A.iAuthorizationId
                        where A.iAuthorizationType={2} and A.iDocumentId={3} and A.bActive=1 and isnull(D.bMarkDeleted,0)=0 and isnull(A.bMarkDeleted,0)=0",
                             new object[] { iYearId, iYearId, iAuthorizationType, iQualityControlScreen });
                oCmd = m_objDB.GetSqlStringCommand(strSql);
                IDataReader reader = m_objDB.ExecuteReader(oCmd);
                // Only the detail id is copied from each row into a new entry.
                while (reader.Read())
                { objAuthorizationDetails = new Focus.Masters.DataStructs.AuthorizationDetails(); objAuthorizationDetails.AuthorizationDetailId = Convert.ToInt32(reader["iAuthorizationDetailId"]); lstAuthorizationDetails.Add(objAuthorizationDetails); }
                reader.Close();
                Int32 iAuthorizationDetailId = 0;
                if (lstAuthorizationDetails?.Count > 0)
                {
                    for (Int32 i = 0; i < lstAuthorizationDetails.Count; i++)
                    {
                        iAuthorizationDetailId = lstAuthorizationDetails[i].AuthorizationDetailId;
                        // A non-positive detail id abandons the whole lookup and returns null
                        // rather than skipping that entry.
                        if (iAuthorizationDetailId > 0)
                        {
                            lstAuthorizationUserSelection = new List<Focus.Masters.DataStructs.AuthorizationUserSelection>();
                            strSql = string.Format(@"SELECT AUS.iAuthorizationDetailId,iAuthorizationUserSelectionId,iUserOrRoleOrDesignationId ,dLimitValue,iLimitOn
    	                              ,iFrequencyId,isnull(AUS.bMarkDeleted, 0) bMarkDeleted,AD.iUserSelectionFlag
                                       FROM dbo.mCore_AuthorizationUserSelection_{1} AUS  WITH (READUNCOMMITTED) 
                                       join mCore_AuthorizationDetails_{1} AD   WITH (READUNCOMMITTED) on AD.iAuthorizationDetailId = AUS.iAuthorizationDetailId
                                        where {2} AUS.iAuthorizationDetailId = {0} and isnull(iUserOrRoleOrDesignationId,0)>0 and isnull(AUS.bMarkDeleted,0)=0",
                                  iAuthorizationDetailId, iYearId, strOrWhere);
                            reader = m_objDB.ExecuteReader(System.Data.CommandType.Text, strSql);
                            while (reader.Read())
                            {
                                objAuthorizationUserSelection = new Focus.Masters.DataStructs.AuthorizationUserSelection();
                                objAuthorizationUserSelection.AuthorizationDetailId = Convert.ToInt32(reader["iAuthorizationDetailId"]);
                                objAuthorizationUserSelection.AuthorizationUserSelectionId = Convert.ToInt32(reader["iAuthorizationUserSelectionId"]);
                                objAuthorizationUserSelection.UserSelectionFlagId = Convert.ToInt32(reader["iUserSelectionFlag"].ToString());
                                // iUserSelectionFlag decides which field receives the shared id
                                // column: 0 sets UserId, 1 sets RoleId and 2 sets DesignationId.
                                // Any other flag leaves all three unset.
                                if (objAuthorizationUserSelection.UserSelectionFlagId == 0)
                                    objAuthorizationUserSelection.UserId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                                else if (objAuthorizationUserSelection.UserSelectionFlagId == 1)
                                    objAuthorizationUserSelection.RoleId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                                else if (objAuthorizationUserSelection.UserSelectionFlagId == 2)
                                    objAuthorizationUserSelection.DesignationId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                                objAuthorizationUserSelection.LimitValue = Convert.ToDecimal(reader["dLimitValue"]);
                                objAuthorizationUserSelection.LimitOn = Convert.ToByte(reader["iLimitOn"]);
                                objAuthorizationUserSelection.FrequencyId = Convert.ToByte(reader["iFrequencyId"]);
                                objAuthorizationUserSelection.MarkDeleted = Convert.ToBoolean(reader["bMarkDeleted"]);

                                lstAuthorizationUserSelection.Add(objAuthorizationUserSelection);
                            }
                            reader.Close();
                        }
                        else
                        {
                            strError = "Authorization not found";
                            return null;
                        }

                        // Each detail gets its own fresh list, which may be empty when no
                        // selections pass the filters.
                        lstAuthorizationDetails[i].ListAuthorizationUserSelection = lstAuthorizationUserSelection;
                    }
                }
                else
                {
                    strError = "Authorization Details not found";
                }

                // The list is never null here, so this always returns it, possibly empty.
                return lstAuthorizationDetails == null ? null : lstAuthorizationDetails;
            }

            catch (Exception ex)
            { strError = ex.Message; return null; }
        }

        /// <summary>
        /// Public state carried on the instance, not used by the methods here.
        /// </summary>
        public MRP.ActionSource iActionSource;
        public int LogId;

        /// <summary>
        /// Set by SaveQualityControlAuthorization. The parameter of the same name in
        /// GetQualityControlAuthorization hides it inside that method.
        /// </summary>
        Int32 iTypeId;


        /// <summary>
        /// The two calls must run in this order because GetNextLevel fills m_iLevel before
        /// CheckNextLevel runs. iErrorNo is the caller's level variable passed by reference.
        /// Exceptions become text in strError, which is the only failure signal the caller checks.
        /// </summary>
        public void GetQualityControlAuthorization(Int32 iCompanyId, QualityControlAuth objQualityControlAuth, ref System.Data.Common.DbTransaction Trans, ref Int32 iErrorNo, ref string strError, string strTemplateMessage, Int32 iTypeId)
        {
            try
            {
                // The document id is kept in a field so that it stays available after this call.
                iQualityControlAuthId = objQualityControlAuth.DocumentId;
                GetNextLevel(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                CheckNextLevel(iCompanyId, objQualityControlAuth, ref Trans, ref iErrorNo, ref strError, strTemplateMessage, iTypeId);
            }
            catch (Exception ex)
            { strError = ex.Message; }
        }

        /// <summary>
        /// Sets m_iLevel to one more than the highest authorization level already recorded for this
        /// screen type, document and detail, or 0 when none is recorded. For example, recorded
        /// levels 1 and 2 give 3.
        /// </summary>
        private void GetNextLevel(Int32 iCompanyId, QualityControlAuth objQualityControlAuth, ref System.Data.Common.DbTransaction Trans, ref String strError)
        {
            try
            {
                Int32 iYearId = 0;
                String strSql = "";
                // QC screens read tCore_QualityControlAuth and production screens read
                // tCore_ProductionAuth. Both are joined to the details table on iAuthNodeId to
                // reach iLevel.
                if (objQualityControlAuth.ProductionScreenType == ProductionScreen.NONE)
                {
                    // In the format arguments, index {2} is the table suffix and {3} is the detail
                    // id, which is why the arguments are not in placeholder order.
                    strSql = String.Format(@" Select isnull(max(iLevel)+1,0) iLevel from mCore_AuthorizationDetails_{2} with (readuncommitted)
                                                        inner join tCore_QualityControlAuth with (readuncommitted) on mCore_AuthorizationDetails_{2}.iAuthorizationDetailId=tCore_QualityControlAuth.iAuthNodeId
                                                        where iQualityControlScreenTypeId={0} and iDocumentId={1} and iDetailId = {3}
                                                        "
                            , (Int32)objQualityControlAuth.QCScreenType, objQualityControlAuth.DocumentId, iYearId, objQualityControlAuth.DetailId);
                }

                else
                {
                    strSql = String.Format(@" Select isnull(max(iLevel)+1,0) iLevel from mCore_AuthorizationDetails_{2} with (readuncommitted)
                                                        inner join tCore_ProductionAuth with (readuncommitted) on mCore_AuthorizationDetails_{2}.iAuthorizationDetailId=tCore_ProductionAuth.iAuthNodeId
                                                        where iProductionScreenTypeId={0} and iDocumentId={1} and iDetailId = {3}
                                                        "
                            , (Int32)objQualityControlAuth.ProductionScreenType, objQualityControlAuth.DocumentId, iYearId, objQualityControlAuth.DetailId);
                }
                DbCommand oCmd = null;
                if (m_objDB == null)
                { m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false); }
                oCmd = m_objDB.DbProviderFactory.CreateCommand();
                oCmd = m_objDB.GetSqlStringCommand(strSql);
                oCmd.CommandTimeout = 0;
                // ISNULL makes the query return 0 rather than DBNull when no rows match. On an
                // exception m_iLevel keeps its previous value and only strError is set.
                m_iLevel = Convert.ToInt32(m_objDB.ExecuteScalar(oCmd));
            }
            catch (Exception ex)
            { strError = ex.Message; }
        }
    }
}
