/*
 * WCF service contract for password policies: save, load, and delete them for a company, and check
 * whether a policy name is already taken.
 */
using System.ServiceModel;
using Focus.Security.DataStructs;

namespace Focus.Security.BL
{
    [ServiceContract]
    public interface IPwdPolicy
    {
        #region Password Policy
        [OperationContract]
        int SavePasswordPolicy(PasswordPolicyData objPasswordPolicy, int iCompanyId);

        [OperationContract]
        PasswordPolicyData[] LoadPasswordPolicy(int iCompanyId);

        [OperationContract]
        string DeletePasswordPolicy(int iPwdPolicyID, int iCompanyId);

        /// <summary>
        /// The policy id is passed by reference, so the implementation can both read it and hand a
        /// value back to the caller alongside the boolean name check.
        /// </summary>
        [OperationContract]
        bool CheckPolicyName(string strPolicyName, ref int iPwdPolicyId, int iCompanyId);
        #endregion
    }
}
