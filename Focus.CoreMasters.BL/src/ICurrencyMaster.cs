/*
 * Declares the WCF operations for currency masters: saving, reading and deleting a currency's
 * details by company and currency id, and listing all currencies. Errors come back through the ref
 * error number and message.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    [ServiceContract]
    public interface ICurrencyMaster
    {
        /// <summary>
        /// To Save and Update CurrencyMaster Details
        /// </summary>
        [OperationContract]
        void SaveCurrencyMaster(int iCompanyId,  CurrencyMasterStruct objCurrencyMaster, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Fetch CurrencyMaster Details
        /// </summary>
        [OperationContract]
        CurrencyMasterStruct[] GetCurrencyMasterById(int iCompanyID, int iCurrencyId, ref int iErrorNo, ref string strErrorMsg);


        /// <summary>
        /// To Delete CurrencyMaster Details
        /// </summary>
        [OperationContract]
        void DeleteCurrencyMasterDet(int iCompanyId, int iCurrencyId, int iDenominalId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Unlike the other operations, the company id comes after the ref error parameters.
        /// </summary>
        [OperationContract]
        List<Currency> GetAllCurrencies(ref int iErrorNo, ref string strErrorMsg, int iCompanyId);
    }
}
