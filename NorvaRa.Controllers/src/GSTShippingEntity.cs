namespace NorvaRa.Controllers
{
    /// <summary>
    /// Where the GST preferences take the party's state from for the place of supply
    /// (ClsTriggersW.GetShippingDetails). No source gives the numbers: numbered in order.
    /// </summary>
    public enum GSTShippingEntity
    {
        SameAsCustomerVendor,
        SameAsBilling,
        PartyRef
    }
}
