using System.Collections.Generic;
using Focus.CoreMasters.DataStructs;

using System.ServiceModel;


namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// WCF contract for exchange adjustment entries. Errors are reported through iErrorNo and
    /// strErrorMsg.
    /// </summary>
    [ServiceContract]
    public interface IExchangeAdjustment
    {
        /// <summary>
        /// To Save ExchangeAdjustment Details
        /// </summary>
        [OperationContract]
        void saveExAdjustmentDetails(ExAdjustmentStruct objExAdjustment, ref int iErrorNo, ref string strErrorMsg, int iCompanyId);

        /// <summary>
        /// To Get All the Accounts from masters
        /// </summary>
        [OperationContract]
        List<Accounts> getAllAccounts(ref int iErrorNo, ref string strErrorMsg, int iCompanyId);
    }
}
