namespace DradeVel.DataStructs
{
    /// <summary>
    /// The e-invoice mapping's sections (iBDSIPRE of cGST_EInvoiceSections): buyer (billing) 1,
    /// place of dispatch 2, shipping 3, export (shipping bill and port code) 7, e-way bill
    /// details 8, as the e-way bill screens list them ("1,2,3,8,7"; 3 ship-to, 2 dispatch).
    /// </summary>
    public enum EINVOICEMAPPING
    {
        EInvBuyerDetails = 1,
        EInvPlaceofDispatch = 2,
        EInvBuyerPlaceofDispatchandShippingDetails = 3,
        EInvShippingBillPortofCode = 7,
        EInvEWayBillDetails = 8
    }
}
