namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The company (or multi-entity tag master) registered with the access point for the
    /// customer (CDID): names, GSTIN and PAN, the returns/e-way bill/e-invoice users, contact and
    /// address, the product sending it, dates as the program packs them (Date.DateToInt).
    /// </summary>
    public class TaxPayer_Company_Details
    {
        public long iFocus_CDID { get; set; }
        public string sCompanyName { get; set; }
        public string sCompanyCode { get; set; }
        public string sGSTINNo { get; set; }
        public string sPANNo { get; set; }
        public string sGSTUserName { get; set; }
        public string sEWBUserName { get; set; }
        public string sEWBPassword { get; set; }
        public string seInvoiceusername { get; set; }
        public string seInvoicePassword { get; set; }
        public string sContactpersonName { get; set; }
        public string sMobile { get; set; }
        public string sPhoneNo { get; set; }
        public string sAddress1 { get; set; }
        public string sAddress2 { get; set; }
        public string sCity { get; set; }
        public string sState { get; set; }
        public string sZipcode { get; set; }
        public string sEmail { get; set; }
        public string sProductType { get; set; }
        public bool bMultientity { get; set; }
        public bool bOnlineAPIaccess { get; set; }
        public int iGSPId { get; set; }
        public int iRegistrationDate { get; set; }
        public int iCreatedDate { get; set; }
        public int iModifiedDate { get; set; }
    }
}
