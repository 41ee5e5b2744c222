using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The core-transaction codes (ServiceType.CoreTransaction shares the masters services'
    /// binding) that have their class here, for the session's company.
    /// </summary>
    public partial class MasterServices
    {
        /// <summary>
        /// 010's PDC conversion and cheque discounting, handed to PDCToVoucherConversion. The
        /// parameters follow the code in the order the windows send them (the log id last, not
        /// used here); an error comes back as the Message. Other codes go to the allocations
        /// (MasterServices.Allocations.cs).
        /// </summary>
        private static Param ServeCoreTransactions(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            int iCompanyId = objSession.CompanyId;
            int iErrorNo = 0;
            int iCount = 0;
            string strErrorMsg = string.Empty;
            PDCToVoucherConversion objPDC = new PDCToVoucherConversion();
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                // wndPDCConversion: the PDC documents and the vouchers they convert into
                // (the grid's rows, language); the rows back, read from the company.
                case CoreTransactionsMethods.GetPDCDetails:
                    PDCConversionDetails[] arrDocs = (PDCConversionDetails[])arrParams[1];
                    objPDC.GetPDCDocNames(iCompanyId, Convert.ToInt32(arrParams[2]), ref arrDocs, ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrDocs, Message = strErrorMsg ?? string.Empty, Status = iErrorNo == 0 });

                case CoreTransactionsMethods.SavePDCMappingDetails:
                    objPDC.SaveMappingDetails(iCompanyId, (PDCConversionDetails[])arrParams[1], ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { Message = strErrorMsg ?? string.Empty, Status = iErrorNo == 0 });

                // wndPDCVoucherDetailsGrid: one page of the cheques due (as-on date, post-on
                // date and its check, the documents, filter, page, rows a page, parameters);
                // Status is the number of pages. wndPDCVoucherDetails asks it as GetPDCVoucherDetails.
                case CoreTransactionsMethods.LoadPDCPostFields:
                case CoreTransactionsMethods.GetPDCVoucherDetails:
                    PDCDetails[] arrCheques = objPDC.GetPDCDetails(iCompanyId, Convert.ToInt32(arrParams[1]), Convert.ToBoolean(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        (PDCConversionDetails[])arrParams[4], (string)arrParams[5], Convert.ToInt32(arrParams[6]), ref iCount, Convert.ToInt32(arrParams[7]), ref strErrorMsg,
                        (PDCParameterDetails)arrParams[8]);
                    return Compression.Convert(new Output { ReturnData = arrCheques, Message = strErrorMsg ?? string.Empty, Status = iCount });

                // the chosen cheques converted into vouchers; Status is ConvertPDC's outcome
                // (1 all, 2 some converted, -4 a question for the user, below 0 an error);
                // wndPDCVoucherDetails posts them as SaveImportingPDCVouchers.
                case CoreTransactionsMethods.PostPDCDetails:
                case CoreTransactionsMethods.SaveImportingPDCVouchers:
                    List<PDCDetails> lstConverted = objPDC.ConvertPDC(iCompanyId, (PDCDetails[])arrParams[1], (PDCConversionDetails[])arrParams[2], (PDCParameterDetails)arrParams[3],
                        ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstConverted, Message = strErrorMsg ?? string.Empty, Status = iErrorNo });

                // wndPDCVoucherDetails asks the columns as GetPDCGridCustomizationFields.
                case CoreTransactionsMethods.GetPDCGridCustomization:
                case CoreTransactionsMethods.GetPDCGridCustomizationFields:
                    PDCGridCustomization[] arrFields = objPDC.GetPDCCustomizeFields((GetGridCustomizationFields)arrParams[1], iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[2]));
                    return Compression.Convert(new Output { ReturnData = arrFields, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                // the grid's columns saved; ReturnData is the error, empty when saved.
                case CoreTransactionsMethods.SavePDCGridCustomization:
                    string strResult = objPDC.SavePDCCustomizeFields((SavePDCGridCustomization)arrParams[1], iCompanyId);
                    return Compression.Convert(new Output { ReturnData = strResult, Message = strResult ?? string.Empty, Status = string.IsNullOrEmpty(strResult) });

                // wndPDCVoucherDetails: a row's voucher number in the type it converts into
                // (prefix, voucher type, check flag, the cheque's number), as ConvertPDC gives it.
                case CoreTransactionsMethods.GetActualVTType:
                    string strVoucherNo = objPDC.GetNextVoucherNo(iCompanyId, (string)arrParams[1], ref strErrorMsg, Convert.ToInt32(arrParams[2]), Convert.ToBoolean(arrParams[3]), (string)arrParams[4]);
                    return Compression.Convert(new Output { ReturnData = strVoucherNo, Message = strErrorMsg ?? string.Empty });

                // wndchequediscounting: what each bank's discounted cheques still hold (Tag the
                // amount), one page of the cheques to discount (Status the row count) and the
                // discounting posted (ReturnData true when posted).
                case CoreTransactionsMethods.getAvailableBankDiscountLimits:
                    List<IdNamePair> lstBanks = objPDC.GetPendingPDCReceiptAmt(iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstBanks, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetChequeDiscountingDetails:
                    ChequeDiscountingData[] arrDiscounting = objPDC.GetPDRDiscountDetails((ChequeDiscounting)arrParams[1], iCompanyId, Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[4]),
                        ref iCount, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrDiscounting, Message = strErrorMsg ?? string.Empty, Status = iCount });

                case CoreTransactionsMethods.SaveChequeDiscountingPostings:
                    bool bPosted = objPDC.ChequeDiscountingPosting(iCompanyId, (ChequeDiscountingPostingData)arrParams[1], ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = bPosted && iErrorNo >= 0, Message = strErrorMsg ?? string.Empty, Status = iErrorNo });

                default:
                    return ServeAllocations(arrParams, objSession);
            }
        }
    }
}
