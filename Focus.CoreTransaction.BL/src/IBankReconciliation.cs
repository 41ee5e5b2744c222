/*
 * Defines the WCF service contract for bank reconciliation: fetching entries for a BRSGet request,
 * posting reconciled details per company, saving and reading tree customization, listing fields,
 * updating cheque numbers and computing credit and debit balances. Every member except
 * CheckBRSUserFieldExistance carries OperationContract, so that one method is callable only
 * in-process through the interface.
 */
using Focus.DatabaseFactory;
using System.Data.SqlClient;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common;
using System.ServiceModel;


namespace Focus.CoreTransaction.BL
{
    [ServiceContract]
    public interface IBankReconciliation
    {
        [OperationContract]
        FocusData[] GetFocusData(BRSGet objBRSGet);

        [OperationContract]
        string PostBRS(BankReconciliationDtls objBankReconciliationDtls, int iCompanyID);

        [OperationContract]
        BankReconciliationDtls GetBankReconciliation(BRSGet objBRSGet, int iLanguageId);

        [OperationContract]
        string SaveTreeCustomization(SaveGridCustomization objSaveGridCustomization, int iCompanyId);

        [OperationContract]
        GridCustomization[] GetTreeCustomization(int iScreenTypeId, ref string strError, int iCompanyId);

        [OperationContract]
        GridCustomization[] GetAllFields(GetAllBRSFields objGetAllBRSFields, ref string strError, int iCompanyId, int iLanguageId);

        [OperationContract]
        string UpdateChequeNumber(ChequeNumber objCheckNumber, int iCompanyId);

        [OperationContract]
        BRSVoucherType[] GetBRSVouchersType(int iCompanyId);

        /// <summary>
        /// Returns nothing; the balances reach the caller only through the ref objBRSStruct
        /// argument, which the implementation may fill or replace.
        /// </summary>
        [OperationContract]
        void GetCrDrBalance(int iCompanyId, ref BankReconciliationDtls objBRSStruct, int iAccountId, int iStartDate, int iEndDate, ScreenTypeId eScreenTypeId, BRSGet objBRSGet);

        bool CheckBRSUserFieldExistance(int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

    }
}
