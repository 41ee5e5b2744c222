namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The enquiry features whose authorization flows the authorization handles apart (their
    /// own tables): sales, purchase order, APS/DPO and sub-contract PO enquiries. Numbered on
    /// after AuthorizationTypes' stored numbers; no source gives them.
    /// </summary>
    public enum CoreFeatureSelection
    {
        SalesEnquiry = 30,
        POEnquiry,
        APSDPOEnquiry,
        SubContractPOEnquiry
    }
}
