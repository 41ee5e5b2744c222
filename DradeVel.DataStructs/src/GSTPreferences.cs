/*
 * Holds a company's GST settings for one year and tag: company identity, registration and state,
 * turnover, taxpayer and shipping options, bank details, reverse-charge and credit-note switches,
 * validation switches, e-way bill and e-invoice credentials, an earlier GSTIN, server-result
 * extras and blocked-GSTIN handling. Several b-prefixed switches are ints, not bools, and several
 * dates come as a number with a string twin that nothing here keeps in step.
 */
namespace DradeVel.DataStructs
{
    public class GSTPreferences
    {
        // Focus server fields
        public string sOperation { get; set; }
        public int iCDId { get; set; }
        public int iCompanyId { get; set; }
        public string sCompanyCode { get; set; }
        public string sCompanyName { get; set; }
        public string sLegalName { get; set; }
        public string sAccountingYear { get; set; }
        public int iYearId { get; set; }
        public int iTag { get; set; }
        public string sTag { get; set; }

        // GST Portal Fields
        public string sGSTIN { get; set; }
        /// <summary>
        /// The registration date is a long beside its string form sGSTRegistrationDate, while
        /// sAccountingYear above is text only.
        /// </summary>
        public long iGSTRegistrationDate { get; set; }
        public string sGSTRegistrationDate { get; set; }
        public string sTIN { get; set; }
        public int iStateName { get; set; }
        public string sStateName { get; set; }
        public string sStateCode { get; set; }
        /// <summary>
        /// Turnover figures are decimal, exact in base ten, unlike fPerofTax in ITConCapitalGoods,
        /// which is a double.
        /// </summary>
        public decimal fGrossturnover { get; set; }
        public decimal fAggregateTurnOverLFY { get; set; }
        public decimal fAggregateTurnOverAprJun { get; set; }
        public string sCompanyPAN { get; set; }
        public int iTypeofTaxPayer { get; set; }
        public int iShippingDetails { get; set; }
        public int iShipAddIsASeperateMaster { get; set; }
        public string sShipAddIsASeperateMaster { get; set; }
        public bool bTypeofSignature { get; set; }
        public string sPAN { get; set; }
        /// <summary>
        /// Held as a long, whose range reaches about 9.2 quintillion, where an int stops at
        /// 2,147,483,647.
        /// </summary>
        public long iAadharNo { get; set; }
        public int iProductVersion { get; set; }
        public bool bITConCapitalGoods { get; set; }
        public bool bTaxratesPopup { get; set; }
        public bool bEcom_etin { get; set; }
        public int iEComOperatorAsASeparateMaster { get; set; }
        public int bB2CData { get; set; }//0:BILL OF SUPPLY,1:NORMAL TAX INVOICE
        public string sEtinAsExtraField { get; set; }
        public string sNameoftheBank { get; set; }
        public string sBranch { get; set; }
        public string sAccountNo { get; set; }
        /// <summary>
        /// Created and modified dates are ints here, where PayloadAPIDetails holds its timestamps
        /// as longs.
        /// </summary>
        public int iCreatedDate { get; set; }
        public int iModifiedDate { get; set; }
        public string sPatchVersion { get; set; }
        public string sAutoupdateTime { get; set; }
        public bool bAutoupdatetime { get; set; }

        /// <summary>
        /// These four switches and iCNDNdelink are ints like bB2CData; the dates iRCMMonthlyAppDate
        /// and iCNDNdelinkdate are ints with string twins.
        /// </summary>
        public int bRCMCalculate { get; set; }
        public int bSelfInvoicePosted { get; set; }
        public int bRCMMonthlycalculate { get; set; }
        public int bMonthlySelfInvoicesPosted { get; set; }
        public int iRCMMonthlyAppDate { get; set; }
        public string sRCMMonthlyAppDate { get; set; }
        public int iCNDNdelink { get; set; }
        public int iCNDNdelinkdate { get; set; }
        public string sCNDNdelinkAppdate { get; set; }
        // For DradeVel.APIHandler
        public string sPIN { get; set; }
        public bool bReportUOM { get; set; }
        public bool bInvNoValidate { get; set; }
        public bool bValidations { get; set; }
        public bool bGSTINValidate { get; set; }
        public bool bShipMasterValidateGSTIN { get; set; }
        public bool bISD { get; set; }
        public string sISDNo { get; set; }
        public bool beInvHSNWise { get; set; }

        // e Way Values from e Invoice or e Tax
        public bool bEWBValuesFromEINV { get; set; }
        /// <summary>
        /// Credentials are plain strings; this pair is for e-way bill, and seInvoiceusername and
        /// seInvoicePassword below are for e-invoice.
        /// </summary>
        public string sEWBUserName { get; set; }
        public string sEWBPassword { get; set; }

        // e-Invoice Values from e-way bill
        public string seInvoiceusername { get; set; }
        public string seInvoicePassword { get; set; }

        /// <summary>
        /// Same three facts as OLDGSTINDetails, but the state is an int id here while
        /// OLDGSTINDetails holds oldstatename as a string.
        /// </summary>
        public string sOLDGSTIN { get; set; }
        public int iOLDStateName { get; set; }
        public string sOLDStateCode { get; set; }

        public int iEmailJSON { get; set; }

        #region ServerResult
        //These are for Server Result purpose only
        //3.1.39 New Entries:
        public bool bQRCodeforB2C { get; set; }

        //3.1.40 new Entries
        public string sBranchIFSC { get; set; }
        public string sUPIID { get; set; }
        public bool bItemtypeHSNcode { get; set; }
        public bool bSubLedger { get; set; }
        public bool bReportTransCurrency { get; set; }
        public bool bEnableSectionNineFive { get; set; }
        /// <summary>
        /// Count of records, kept with the server-result fields in this region.
        /// </summary>
        public int iRecordCount { get; set; }

        #endregion


        //GST-1
        public bool bEnableBlockedGSTIN { get; set; }
        /// <summary>
        /// Sits beside bEnableBlockedGSTIN: a month count and an action id, both plain ints with no
        /// range set in the class.
        /// </summary>
        public int iNotFilingMonths { get; set; }
        public int iBlockedGSTINAction { get; set; }
        public int iTheme { get; set; }
    }
}
