namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Ids of the document fields of a print template (TransactionPrintCommon): 0-25 the LC
    /// fields, 1-12 the payment term fields (their own list), 28-40 the ageing fields.
    /// </summary>
    public enum INVOICE_FIELD
    {
        VOUCHER_NO = 0,
        DATE = 1,
        LCNUMBER = 2,
        LCDESCRIPTION = 3,
        TRANSACTIONTYPE = 4,
        DATEOFISSUE = 5,
        EXPIRYDATE = 6,
        LCTYPE = 7,
        LCVALUE = 8,
        EXCHANGERATE = 9,
        CREDITLIMITTYPE = 10,
        REVOLVINGTYPE = 11,
        PAYMENTTYPE = 12,
        STATUS = 13,
        TYPE = 14,
        MARGINACCOUNT = 15,
        MARGINAMOUNT = 16,
        RECEIVINGBANK = 17,
        NOOFDAYS = 18,
        RELEASEDDATE = 19,
        BLNO = 20,
        TRACCOUNT = 21,
        ACCEPTANCEACCOUNT = 22,
        TRREFERENCENO = 23,
        TRAMOUNT = 24,
        TRNOOFDAYS = 25,
        PMTTERM_CODE = 1,
        PMTTERM_DESCRIPTION = 2,
        PMTTERM_DISCACCOUNT = 3,
        PMTTERM_DISCACC_CODE = 4,
        PMTTERM_DISCACC_ALIAS = 5,
        PMTTERM_DUEDATE = 6,
        PMTTERM_DISCDATE = 7,
        PMTTERM_DISCPERCENTAGE = 8,
        PMTTERM_DISCDATE1 = 9,
        PMTTERM_DISCPERCENTAGE1 = 10,
        PMTTERM_DISCDATE2 = 11,
        PMTTERM_DISCPERCENTAGE2 = 12,
        AGEING_BALANCE = 28,
        AGEING_MONTH_WISE_SLAB = 29,
        AGEING_SLAB1 = 30,
        AGEING_SLAB2 = 31,
        AGEING_SLAB3 = 32,
        AGEING_SLAB4 = 33,
        AGEING_SLAB5 = 34,
        AGEING_SLAB6 = 35,
        AGEING_SLAB7 = 36,
        AGEING_GRT_THAN_LST_SLAB = 40
    }
}
