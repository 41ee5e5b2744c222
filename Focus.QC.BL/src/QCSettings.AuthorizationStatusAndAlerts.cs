using System;
using System.Collections.Generic;
using System.Data.Common;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;
using Focus.CoreTransaction.DataStructs;

namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        /// <summary>
        /// Approves (1) or rejects (2) the listed QC or production documents for the user: the
        /// user's pending rows take the status and the reason; an approval lets the other users of
        /// the level follow their selection rule and re-evaluates the stages, which finalises the
        /// document or raises the next level; a rejection closes the level's other nodes and the
        /// user's stages, marks the document rejected and tells its creator. With bOwnTransaction
        /// it opens the company database and its own transaction and commits or rolls back;
        /// otherwise it runs on the caller's Trans and leaves that to the caller.
        /// </summary>
        public bool SetAuthorizationStatus(byte iStatus, int iUserId, int iCompanyId, ref int iErrorNo, ref string strError, QCScreen eQCScreenType, List<QualityControlAuth> lstQualityControlAuth, bool bOwnTransaction, DbTransaction Trans, ProductionScreen eProductionScreenType = ProductionScreen.NONE)
        {
            DbConnection cn = null;
            try
            {
                if (m_objDB == null)
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                if (bOwnTransaction)
                {
                    cn = m_objDB.CreateConnection();
                    cn.Open();
                    Trans = cn.BeginTransaction();
                }
                iQCScreenType = eQCScreenType;
                iProductionScreenType = eProductionScreenType;
                foreach (QualityControlAuth objQualityControlAuth in lstQualityControlAuth)
                {
                    objQualityControlAuth.QCScreenType = eQCScreenType;
                    objQualityControlAuth.ProductionScreenType = eProductionScreenType;
                    iQualityControlAuthId = objQualityControlAuth.DocumentId;
                    UpdateAuthorizationUserStatus(iStatus, iUserId, iCompanyId, ref Trans, ref strError, ref iErrorNo, objQualityControlAuth.Remarks ?? string.Empty);
                    if (iStatus == (byte)AuthorizationStatus.Authorized)
                    {
                        UpdateStatusUsersofSameLevel(iUserId, iStatus, ref Trans, ref strError, iCompanyId);
                        UpdateAuthorizationDetailsStatus(iUserId, ref Trans, ref iErrorNo, ref strError, iCompanyId,
                            string.Format("{0} to be authorized", objQualityControlAuth.sDocumentNO), eQCScreenType, objQualityControlAuth, eProductionScreenType);
                    }
                    else if (iStatus == (byte)AuthorizationStatus.Rejected)
                    {
                        UpdateStatusofSameLevel(iUserId, iStatus, ref Trans, ref strError, iCompanyId);
                        UpdateStageStatusForAllSeqIds(iUserId, iStatus, ref Trans, ref strError, iCompanyId);
                        objQualityControlAuth.Status = iStatus;
                        AuthorizeQualityControlStatus(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                        if (objQualityControlAuth.QualityControlApproveRejectObj != null)
                            SendAlertsToOwner(iCompanyId, objQualityControlAuth, ref Trans, ref strError);
                    }
                }
                if (bOwnTransaction)
                {
                    Trans.Commit();
                    Trans = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                if (bOwnTransaction && Trans != null)
                    Trans.Rollback();
                strError = ex.Message;
                iErrorNo = -1;
                return false;
            }
            finally
            {
                if (cn != null && cn.State == System.Data.ConnectionState.Open)
                    cn.Close();
            }
        }

        /// <summary>
        /// Writes one alert with one detail per recipient for the QC or production document being
        /// authorized. Module, screen and record are what UpdateAlertStatus later matches to close
        /// these alerts: module 25 with the QC screen, or module 20 with the production screen, and
        /// the document id.
        /// </summary>
        private void SendAlerts(int iCompanyId, QualityControlAuth objQualityControlAuth, string strMessage, List<IdNamePair> lstUserIds, int iUserSelectionFlag, AlertPurpose eAlertPurpose, QCScreen eQCScreenType, ProductionScreen eProductionScreenType)
        {
            AlertDetailsStruct[] objAlertDetail = new AlertDetailsStruct[lstUserIds.Count];
            for (int i = 0; i < lstUserIds.Count; i++)
            {
                objAlertDetail[i] = new AlertDetailsStruct();
                objAlertDetail[i].UserId = lstUserIds[i].ID;
                objAlertDetail[i].DateTime = new FDateTime().NowLong(m_objCalType);
                objAlertDetail[i].iUserSelectionFlag = iUserSelectionFlag;
                objAlertDetail[i].RecordId = objQualityControlAuth.DocumentId;
            }

            AlertStruct objAlertStruct = new AlertStruct();
            objAlertStruct.Message = strMessage;
            if (eProductionScreenType == ProductionScreen.NA)
            {
                objAlertStruct.ModuleId = (int)MenuTypes.QualityControl;
                objAlertStruct.ScreenId = (int)eQCScreenType;
            }
            else
            {
                objAlertStruct.ModuleId = (int)MenuTypes.Production;
                objAlertStruct.ScreenId = (int)eProductionScreenType;
            }
            objAlertStruct.AlertPurpose = eAlertPurpose;
            objAlertStruct.Params = new List<int> { objQualityControlAuth.DocumentId };
            objAlertStruct.AlertDetails = objAlertDetail;

            int iTblNo = 0;
            string strError = string.Empty;
            new Focus.Masters.BL.Alert().SaveAlert(objAlertStruct, ref iTblNo, ref strError, iCompanyId);
        }
    }
}
