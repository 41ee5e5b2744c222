/*
 * Declares the contract for converting post-dated cheques into vouchers: reading PDC document
 * names, paging PDC details by date and filter, saving mappings, converting selected cheques,
 * managing grid customization, listing pending receipt amounts and posting cheque discounting.
 * Several methods return results or errors only through ref arguments, so callers must supply
 * variables for them.
 */
using System.Collections.Generic;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common;

namespace Focus.CoreTransaction.BL
{
    public interface IPDCToVoucherConversion
    {
        /// <summary>
        /// Returns void; the document names arrive in the ref arrPDCConversionDet array, which the
        /// implementation may replace.
        /// </summary>
        void GetPDCDocNames(int iCompanyId, int iLanguageId, ref PDCConversionDetails[] arrPDCConversionDet, ref int iErrorNo, ref string strErrorMsg);
      
        /// <summary>
        /// iRecordCount is ref so a count can be returned alongside the page chosen by iPageNo.
        /// </summary>
        PDCDetails[] GetPDCDetails(int iCompanyId, int iAsOnDate, bool bIsPostOnDateChecked, int iPostOnDate, PDCConversionDetails[] arrPDCConversionDet, string strFilterQuery, int iPageNo, ref int iRecordCount, int iTotalRows, ref string strErrorMsg, PDCParameterDetails objPDCParameterDetails);

        void SaveMappingDetails(int iCompanyId, PDCConversionDetails[] arrPDCConversionDet, ref int iErrorNo, ref string strErrorMsg);

        List<PDCDetails> ConvertPDC(int iCompanyId, PDCDetails[] arrSelectedPDCDetails, PDCConversionDetails[] m_arrobjPdcDet, PDCParameterDetails objPDCParams, ref int iErrorNo, ref string strErrorMsg);

        PDCGridCustomization[] GetPDCCustomizeFields(GetGridCustomizationFields objGridCustomizationFields, int iCompanyId, ref string strErrorMsg, int iLanguageId);

        string SavePDCCustomizeFields(SavePDCGridCustomization objSaveGridCustomization, int iCompanyId);

        List<IdNamePair> GetPendingPDCReceiptAmt(int iCompanyId, ref string strErrorMsg);

        bool ChequeDiscountingPosting(int iCompanyId, ChequeDiscountingPostingData objChequeDisc, ref int iErrorNo, ref string strErrorMsg);

        List<int> GetPDCVoucherTypes(int iCompanyId, int iYearId);
    }
}
