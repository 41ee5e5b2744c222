using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;
using Focus.CoreTransaction.DataStructs;

namespace Focus.QC.BL
{
    public partial class QCSettings
    {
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
