namespace DradeVel.DataStructs
{
    /// <summary>
    /// The GST preferences' delivery-address setting (iShippingDetails): the address comes from the
    /// party's ledger or its separate ship-address master (1), or the user gives it on the voucher (2).
    /// </summary>
    public enum DeliveryAddressLinkedOptions
    {
        LinkedToLedger = 1,
        AllowUserToSpecifyDeliveryAddress = 2
    }
}
