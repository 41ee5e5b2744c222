namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The header flags of the GSTR-4 output's columns that GSTR4OfflineW.JsonExcelRowUpdates's UpdateIndirectGross
    /// tells apart (the keys of OutputRecord.DataTable). No source gives their text: each is its
    /// own name, so they differ from one another and from the literal "TotalCredit"/"TotalDebit".
    /// </summary>
    public static class ToFromConstants
    {
        public const string ROUNDOFF = nameof(ROUNDOFF);
        public const string B2BEXPORT_INVOICETAXABLEVALUE = nameof(B2BEXPORT_INVOICETAXABLEVALUE);
        public const string GSTINWISE_B2BTAXABLEVALUE = nameof(GSTINWISE_B2BTAXABLEVALUE);
        public const string B2CL_TOTALINVOICEVALUE = nameof(B2CL_TOTALINVOICEVALUE);
        public const string EXEMPTINVOICES_EXEMPTEDVALUE = nameof(EXEMPTINVOICES_EXEMPTEDVALUE);
        public const string NIL_RATEDSUPPLIES = nameof(NIL_RATEDSUPPLIES);
    }
}
