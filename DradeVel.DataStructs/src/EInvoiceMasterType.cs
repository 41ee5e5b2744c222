namespace DradeVel.DataStructs
{
    /// <summary>
    /// The address sections of the e-invoice mapping (iBDSIPRE, see EINVOICEMAPPING) that 016's
    /// e-way bill check reads: the buyer's billing details 1 (bill-to and buyer are the one section),
    /// the place of dispatch (the seller's dispatch-from address) 2, shipping (ship-to) 3.
    /// </summary>
    public enum EInvoiceMasterType
    {
        BillTo = 1,
        Buyer = 1,
        Seller = 2,
        ShipTo = 3
    }
}
