/*
 * WCF service contract for saving and loading one company's network policy, with every call scoped
 * by a company id.
 */
using System.ServiceModel;
using Focus.Security.DataStructs;
namespace Focus.Security.BL
{
    [ServiceContract]
    public interface INetworkPolicy
    {
        #region Network Policy

        [OperationContract]
        bool SaveNetworkPolicy(NetworkPolicyData objNetworkPolicyData,int iCompanyId);

        [OperationContract]
        NetworkPolicyData LoadNetworkPolicy(int iCompanyId);

        #endregion
    }
}
