/*
 * Declares the WCF operations for authorization flows: listing flow names, saving, reading and
 * deleting one flow, and looking up flows by authorization type, document and company. Every
 * operation reports failure through its ref error number and message pair.
 */
using System.Collections.Generic;
using System.ServiceModel;

using Focus.Masters.DataStructs;

namespace Focus.CoreMasters.BL
{
    [ServiceContract]
    public interface IAuthorizationFlow
    {
        [OperationContract]
        AllAuthorization[] getAllAuthorizationName(int iAuthorizationType, int iCompanyID, int iDocumentId, ref int iErrorNo, ref string strErrorMsg);       
        
        [OperationContract]
        void SaveAuthorizationFlow(int iCompanyId, AuthorizationMasterTrans objAuthorization, ref int iErrorNo, ref string strErrorMsg);
        
        [OperationContract]
        List<AuthorizationMasterTrans> GetAuthorizationFlow(int iAuthorizationId, int iCompanyID, bool bFrmAuthorizaton, ref int iErrorNo, ref string strErrorMsg);
        
        [OperationContract]
        void deleteAuthorizationFlow(int iAuthorizationId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Takes several document ids at once. GetAuthorization below takes a single document id.
        /// </summary>
        [OperationContract]
        AuthorizationMasterTrans[] getAllAuthorization(int iAuthorizationType, int[] iDocumentId, int iCompanyID,ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        AuthorizationMasterTrans[] getAllMasterAuthorization(int iAuthorizationType, int iCompanyID, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        AuthorizationMasterTrans[] GetAuthorization(int iAuthorizationType, int iDocumentId, int iCompanyID, ref int iErrorNo, ref string strErrorMsg);
    }
}
