/*
 * Holds one GST preferences record as a single flat object: company and registration identity,
 * turnover figures, dates and a long run of switches. Nothing in it computes or validates; callers
 * fill and read every property. The switches are split between bool and int, and four names that
 * start with b (bRCMCalculate, bSelfInvoicePosted, bRCMMonthlycalculate,
 * bMonthlySelfInvoicesPosted) are int, so they can hold values beyond 0 and 1. Dates are held as
 * long or int values rather than DateTime.
 */
namespace TelbeDex
{
    public class GSTPreferences
    {
        public string sOperation { get; set; }
        public int iCDId { get; set; }
        public int iCompanyId { get; set; }
        public string sCompanyCode { get; set; }
        public string sCompanyName { get; set; }
        public string sLegalName { get; set; }
        public string sAccountingYear { get; set; }
        public int iYearId { get; set; }
        public int iTag { get; set; }
        public int iTagvalue { get; set; }
        public string sGSTIN { get; set; }
        public string sTIN { get; set; }
        /// <summary>
        /// Despite the name this is an int, whereas sStateCode is a string; the two are stored
        /// independently and can disagree.
        /// </summary>
        public int iStateName { get; set; }
        public string sStateCode { get; set; }
        /// <summary>
        /// Decimal turnovers start at 0, so an unset value cannot be told apart from a real zero.
        /// </summary>
        public decimal fAggregateTurnOverLFY { get; set; }
        public decimal fAggregateTurnOverAprJun { get; set; }
        /// <summary>
        /// This date is a long, while iCreatedDate and iModifiedDate below are int, so the two
        /// kinds cannot be assigned to each other without a range check.
        /// </summary>
        public long iGSTRegistrationDate { get; set; }
        public string sCompDtlsPAN { get; set; }
        public int iTypeofTaxpayers { get; set; }
        public int iShippingDetails { get; set; }
        public int iShipAddIsASeperateMaster { get; set; }
        public bool bShipMasterValidateGSTIN { get; set; }
        public bool bTypeofSignature { get; set; }
        public string sPAN { get; set; }
        /// <summary>
        /// Stored as a long, so a leading zero in the number is not kept.
        /// </summary>
        public long iAadharNo { get; set; }
        public int iProductVersion { get; set; }
        public bool bITConCapitalGoods { get; set; }
        public bool bEcom_etin { get; set; }
        public int iEComOperatorAsASeparateMaster { get; set; }
        public string sEtinAsExtraField { get; set; }
        public bool bEnableSectionNineFive { get; set; }
        public bool bB2CData { get; set; }
        public string sNameoftheBank { get; set; }
        public string sBranch { get; set; }
        public string sAccountNo { get; set; }
        public bool bTaxRatesPopup { get; set; }
        public string sAutoupdateTime { get; set; }
        public int bRCMCalculate { get; set; }
        public int bSelfInvoicePosted { get; set; }
        public int bRCMMonthlycalculate { get; set; }
        public int bMonthlySelfInvoicesPosted { get; set; }
        public long iRCMMonthlyAppDate { get; set; }
        public string sSelfInvAbbr { get; set; }
        public int iCreatedDate { get; set; }
        public int iModifiedDate { get; set; }
        public string sPatchVersion { get; set; }
        public string sPIN { get; set; }
        public bool bReportUOM { get; set; }
        public bool bInvNoValidate { get; set; }
        public bool bValidations { get; set; }
        public bool bISD { get; set; }
        public string sISDNo { get; set; }
        public bool bGSTINValidate { get; set; }
        /// <summary>
        /// OLDGSTINDetails keeps the same three items as strings, while here the state name is an
        /// int, so it must be converted when moving between the two types.
        /// </summary>
        public string sOLDGSTIN { get; set; }
        public int iOLDStateName { get; set; }
        public string sOLDStateCode { get; set; }
        public int iEmailJSON { get; set; }
        public string sCustomeremail { get; set; }
        public string sShippingemail { get; set; }
        public long iCNDNdelinkdate { get; set; }
        public bool beInvHSNWise { get; set; }
        public bool bEWBValuesFromEINV { get; set; }
        public bool bQRCodeforB2C { get; set; }
        public string sBranchIFSC { get; set; }
        public string sUPIID { get; set; }
        public bool bItemtypeHSNcode { get; set; }

        public GSTPreferences()
        { }

    }
}
