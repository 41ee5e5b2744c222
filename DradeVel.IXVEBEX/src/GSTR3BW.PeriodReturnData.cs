/*
 * Fetches the computed GSTR-3B result for one period and always hands back a non-null G3BData.
 * FillGSTR3BData can stop early on the filed-date check. Otherwise it packs its arguments into a
 * GSTInvoiceReturns filter and calls BLReturnsOnline.GetDradeVelR3BData. Both early exits return
 * GetEmptyG3BData, so callers can loop over every list without null checks. Only a successful call
 * writes the return's totals into the class field objSG3b.
 */
using System.Collections.Generic;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The web part's GSTR-3B of a period (032's GSTController.GSTR3BExport/.GSTR3BMonthComparison): the return computed by
    /// BLReturnsOnline.GetDradeVelR3BData, as GSTController.ReturnsGSTR3BData asks it, for the tag, period and
    /// place of supply the caller resolved. With the filed-date option and no filed purchases
    /// in the period the message comes back in sMessage and the tables stay empty.
    /// </summary>
    public partial class GSTR3BW
    {
        public G3BData FillGSTR3BData(int iCompId, string sMultiEntityGroupMasterIds, string sStartEndDate, string sDateMonth, GSTPreferences objPref, int iMultiEntityMasterId, int iPrefPlaceofSupply, string sCustFilterQry, ref string sMessage, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, bool bAPIFlag, bool bFiledDate, string sPrevMonth)
        {
            // The filed-date check runs before any filter is built. A message that is null, empty
            // or only whitespace counts as no message, and the normal path continues.
            if (bFiledDate)
            {
                string sFiledDateMsg = new BLGSTR3B().Get_GSTR3BBasedonFiledDate(iCompId, FConvert.GetYearId(iCompId), sStartEndDate);
                if (!string.IsNullOrWhiteSpace(sFiledDateMsg))
                {
                    // sMessage is written only here. Every other path leaves the caller's value as
                    // it was, so a caller that tests it afterwards needs to reset it before the
                    // call.
                    sMessage = sFiledDateMsg;
                    return GetEmptyG3BData();
                }
            }
            GSTInvoiceReturns Filter = new GSTInvoiceReturns();
            // GSTReturnType and SourceType are fixed at 1 on every call. The following fields copy
            // the caller's arguments unchanged.
            Filter.GSTReturnType = 1;
            Filter.SourceType = 1;
            Filter.bFocusOnlineReport = true;
            Filter.iMultiEntityMasterId = iMultiEntityMasterId;
            Filter.sMultiEntityGroupMasterIds = sMultiEntityGroupMasterIds;
            Filter.sDateMonth = sDateMonth;
            Filter.sStartEndDate = sStartEndDate;
            Filter.iPrefPlaceofSupply = iPrefPlaceofSupply;
            // A new default InvoiceFilter is attached rather than one built from the arguments.
            Filter.Filter = new InvoiceFilter();
            Filter.iEnableCrDrBodyFldsQuery = iEnableCrDrBodyFldsQuery;
            Filter.iAggregateTurnover = iAggregateTurnover;
            Filter.bFiledDateChecked = bFiledDate;
            // sError receives the failure text from this call. It is only looked at when the
            // result is null.
            G3BData objG3B = new BLReturnsOnline().GetDradeVelR3BData(iCompId, objPref, Filter, out sError);
            if (objG3B == null)
            {
                // The caller gets empty tables and an unchanged sMessage here. A failed
                // computation then looks the same as an empty period unless the log is read.
                FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " GSTR3BW  FillGSTR3BData : " + sError);
                return GetEmptyG3BData();
            }
            // objSG3b changes only after a non-null result, so a blocked or failed call leaves the
            // totals stored by an earlier call in place.
            objSG3b = objG3B.GSTR3BTotal;
            return objG3B;
        }

        /// <summary>
        /// Each call builds a new instance whose total object and eleven lists are all new and
        /// empty. Callers can therefore bind or add to it without affecting any other result.
        /// </summary>
        private static G3BData GetEmptyG3BData()
        {
            return new G3BData
            {
                GSTR3BTotal = new TelsaRix.Schema.Models.GSTR3B.GSTR3B_Total(),
                lst3BOutwardSuppliesInwardReverseCharge = new List<TelbeDex.GST3BOutwardSuppliesInwardReverseCharge>(),
                lstEcomSupplies = new List<TelbeDex.GST3BOutwardSuppliesInwardReverseCharge>(),
                lstGST3BEligibleITC = new List<TelbeDex.GST3BEligibleITC>(),
                lst3BGST3BPaymentofTax = new List<TelbeDex.GST3BPaymentofTax>(),
                lstGST3BExemptNilNonGSTInward = new List<DradeVel.DataStructs.GST3BExemptNilNonGSTInward>(),
                lst3BInterURCompositionUINSupplies = new List<DradeVel.DataStructs.GST3BInterURCompositionUINSupplies>(),
                lstGST3BITConInputsData = new List<TelbeDex.GST3BITC>(),
                lstGST3BITConCapitalGoodsData = new List<TelbeDex.GST3BITC>(),
                lstVoucherDetails = new List<DradeVel.DataStructs.GSTR1Report>(),
                lstExcludedErrorVoucherDetails = new List<DradeVel.DataStructs.GSTR1Report>()
            };
        }
    }
}
