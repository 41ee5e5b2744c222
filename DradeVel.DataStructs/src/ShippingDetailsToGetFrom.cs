namespace DradeVel.DataStructs
{
    /// <summary>
    /// Where the e-way bill takes the ship-to address from (the GST preferences' iShippingDetails,
    /// as ShippingDetails numbers it): the party's ledger or its separate ship-address master (1),
    /// the voucher header's own shipping fields (2).
    /// </summary>
    public enum ShippingDetailsToGetFrom
    {
        Ledger = 1,
        Header = 2
    }
}
