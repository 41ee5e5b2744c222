using System;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The core-transaction codes of 010's bank reconciliation screens, handed to 008's
    /// BankReconciliation for the session's company.
    /// </summary>
    public partial class MasterServices
    {
        /// <summary>
        /// The error comes back as the Message, Status true when there is none. Other codes
        /// answer null.
        /// </summary>
        private static Param ServeBankReconciliation(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            BankReconciliation objBRS = new BankReconciliation();
            string strErrorMsg = string.Empty;
            object objResult = null;
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                // wndBankReconciliation's pending-bills and raise-payment menus: the receipt and
                // payment voucher types
                case CoreTransactionsMethods.GetBRSVoucherTypes:
                    try
                    {
                        objResult = objBRS.GetBRSVouchersType(objSession.CompanyId);
                    }
                    catch (Exception ex)
                    {
                        strErrorMsg = ex.Message;
                    }
                    break;

                // wndBRSImport: a statement line's cheque number onto its voucher line (ChequeNumber)
                case CoreTransactionsMethods.ChequeNumberUpdate:
                    strErrorMsg = objBRS.UpdateChequeNumber((ChequeNumber)arrParams[1], objSession.CompanyId);
                    break;

                // the statement of an account (BRSGet: wndBRS's and wndBankReconciliation's
                // GetBRS, wndCustReconciliation's BRSGet, wndBRSImport's GetBRSDetails, with the
                // language): the balances and a page of its lines; an error as ErrorMessege
                case CoreTransactionsMethods.GetBRS:
                case CoreTransactionsMethods.BRSGet:
                case CoreTransactionsMethods.GetBRSDetails:
                    BRSGet objBRSGet = (BRSGet)arrParams[1];
                    objBRSGet.CompanyId = objSession.CompanyId;
                    objResult = objBRS.GetBankReconciliation(objBRSGet, Convert.ToInt32(arrParams[2]));
                    break;

                // wndBankReconciliation's toggles and batch save (SaveBRS) send each row's status
                // (1 cleared, 0 pending); wndBRS (PostBRS), wndCustReconciliation (BRSPost) and the
                // import (PostBRSDetails) send the rows to clear. ReturnData is the error, empty
                // when posted.
                case CoreTransactionsMethods.SaveBRS:
                case CoreTransactionsMethods.PostBRS:
                case CoreTransactionsMethods.BRSPost:
                case CoreTransactionsMethods.PostBRSDetails:
                    BankReconciliationDtls objPost = (BankReconciliationDtls)arrParams[1];
                    if ((CoreTransactionsMethods)arrParams[0] != CoreTransactionsMethods.SaveBRS && objPost.BankReconciliationStruct != null)
                    {
                        foreach (BankReconciliationStruct objRow in objPost.BankReconciliationStruct)
                            objRow.Status = 1;
                    }
                    strErrorMsg = objBRS.PostBRS(objPost, objSession.CompanyId);
                    objResult = strErrorMsg;
                    break;

                // wndBRS: a cleared line's clearance date changed (transaction id, date); true
                // when saved
                case CoreTransactionsMethods.Update_BankReconciliationDueDate:
                    long lTransactionId = Convert.ToInt64(arrParams[1]);
                    strErrorMsg = objBRS.PostBRS(new BankReconciliationDtls
                    {
                        BankReconciliationStruct = new[] { new BankReconciliationStruct { TransactionId = lTransactionId.ToString(), ClearenceDate = Convert.ToInt32(arrParams[2]), Status = 1, YearId = FConvert.GetYearIdFromTransactionId(lTransactionId) } }
                    }, objSession.CompanyId);
                    objResult = string.IsNullOrEmpty(strErrorMsg);
                    break;

                // the reconciliation screens' columns (GetAllBRSFields, the import's
                // GetBRSGridColumns, wndCustReconciliation's BRSGetColumnNames: GetAllBRSFields,
                // language) and their save (SaveCustFields, wndBRS's and the import's
                // SaveGridCustomization: ReturnData the error); other screens' ids (the load
                // summary's, the bank deposit's) answer null as before
                case CoreTransactionsMethods.GetAllBRSFields:
                case CoreTransactionsMethods.GetBRSGridColumns:
                case CoreTransactionsMethods.BRSGetColumnNames:
                    GetAllBRSFields objFields = (GetAllBRSFields)arrParams[1];
                    if (!IsReconciliationScreen(objFields.ScreenTypeId))
                        return null;
                    objResult = objBRS.GetAllFields(objFields, ref strErrorMsg, objSession.CompanyId, Convert.ToInt32(arrParams[2]));
                    break;

                case CoreTransactionsMethods.SaveCustFields:
                case CoreTransactionsMethods.SaveGridCustomization:
                    SaveGridCustomization objSave = arrParams[1] as SaveGridCustomization;
                    if (objSave == null || !IsReconciliationScreen(objSave.ScreenTypeId))
                        return null;
                    strErrorMsg = objBRS.SaveTreeCustomization(objSave, objSession.CompanyId);
                    objResult = strErrorMsg;
                    break;

                // wndBankReconciliation: whether the BRSUser field is made, and making it
                case CoreTransactionsMethods.CheckBRSUser:
                    int iErrorNo = 0;
                    objResult = objBRS.CheckBRSUserFieldExistance(objSession.CompanyId, ref iErrorNo, ref strErrorMsg);
                    break;

                case CoreTransactionsMethods.CreateBRSUser:
                    strErrorMsg = objBRS.CreateBRSUserField(objSession.CompanyId);
                    objResult = strErrorMsg;
                    break;

                // wndBankReconciliation's base company's (or, closed, the next company's)
                // accounting date by its code: 013's look-up of the code's earliest year
                case CoreTransactionsMethods.GetAccDateFromCCode:
                    int iAccountingDate = 0;
                    new DradeVel.BL.BL_General().IsOpenEndedCompany((string)arrParams[1], ref iAccountingDate);
                    objResult = iAccountingDate;
                    break;

                default:
                    return null;
            }
            return Compression.Convert(new Output { ReturnData = objResult, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }

        /// <summary>
        /// The bank, customer/vendor and cheque clearance reconciliations and the statement import.
        /// </summary>
        private static bool IsReconciliationScreen(int iScreenTypeId)
        {
            return iScreenTypeId == (int)ScreenTypeId.BankReconciliation || iScreenTypeId == (int)ScreenTypeId.PDCReconciliation
                || iScreenTypeId == (int)ScreenTypeId.BRS || iScreenTypeId == (int)ScreenTypeId.ChequeClearance;
        }
    }
}
