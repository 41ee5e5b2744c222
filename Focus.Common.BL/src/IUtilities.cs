/*
 * Declares an internal WCF contract for company utilities: master hierarchy checks, invoice
 * template generation and loading, and a closed-company check. Unlike the other operations,
 * IsCompanyClosed also takes an Enterprise Library Database object.
 */
using System.ServiceModel;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Common.BL
{
    [ServiceContract]
    internal interface IUtilities
    {

        [OperationContract]
        bool IsMasterHierarchy(int iMasterTypeId, int iChild, int iParent,int iCompId);

        [OperationContract]
        string GenerateTemplate(int iLayoutId, HeaderGroup[] arrHeaderGroup, int iCompanyId);

        [OperationContract]
        string LoadInvoiceHtmlSource(int iLayoutId, int iCompId);

        /// <summary>
        /// Returns true for closed company/period.
        /// </summary>
        [OperationContract]
        bool IsCompanyClosed(int iCompId, Database objDB);
    }
}
