/*
 * Declares the alert operations a WCF service exposes for saving, listing, snoozing,
 * status-changing and counting alerts. Only members marked OperationContract are part of the WCF
 * service contract, so GetAlertDetails stays outside what the service publishes. Every method
 * takes a company id.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Masters.BL 
{
    /// <summary>
    /// Interface for alert contracts
    /// </summary>
    [ServiceContract]
    public interface IAlert
    {
        #region ServiceContracts        
        /// <summary>
        /// The ref error number and message let the callee hand failure details back to the caller
        /// next to the bool result.
        /// </summary>
        [OperationContract]
        bool SaveAlert(Focus.CoreTransaction.DataStructs.AlertStruct objAlert, ref int iErrorNo, ref string strErrorMsg, int iCompanyId);
        /// <summary>
        /// Besides the returned alerts, the ref list lets the callee hand back alert types in the
        /// same call.
        /// </summary>
        [OperationContract]
        List<Focus.CoreTransaction.DataStructs.OnScreenAlerts> GetAlerts(int iUserId, int iCompanyId, ref List<Focus.CoreTransaction.DataStructs.AlertTypes> lstAlertTypes);
        [OperationContract]
        bool UpdateAlertSnooze(long iSnooze, int iAlertId, int iUserId, AlertStatus AlertStatus, int iCompanyId);
        [OperationContract]
        bool UpdateAlertStatus(AlertStatus iStatus, int iUserId, int iAlertId, int iCompanyId);
        [OperationContract]
        List<Focus.CoreTransaction.DataStructs.AlertModules> GetAlertModules(int iCompanyId, int iUserId, ref string strErrorMsg);
        [OperationContract]
        List<Focus.CoreTransaction.DataStructs.AlertCategories> GetAlertPurposeList(int iCompanyId, int iUserId, int iNotityType, ref string strErrorMsg);
        [OperationContract]
        List<Focus.CoreTransaction.DataStructs.OnScreenAlerts> GetAlertsPurposeWise(int iCompanyId, int iUserId, Focus.CoreTransaction.DataStructs.AlertCategories objAlertType, ref string strErrorMsg);
        [OperationContract]
        Int32[] GetAlertApprovalsCount(int iCompanyId, int iUserId, ref string strErrorMsg);
        #endregion ServiceContracts

        #region Non ServiceContracts
        /// <summary>
        /// Carries no OperationContract attribute, so WCF does not publish it as a service
        /// operation.
        /// </summary>
        Focus.CoreTransaction.DataStructs.OnScreenAlerts GetAlertDetails(int iCompanyId, int iUserId, int iAlertId, ref int iErrorNo, ref string strErrorMsg);
        #endregion Non ServiceContracts
    }
}
