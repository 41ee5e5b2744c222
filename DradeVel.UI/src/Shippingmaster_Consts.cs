namespace DradeVel.UI
{
    /// <summary>
    /// The GST preferences' iShippingDetails when the delivery address comes from a separate master (1, 081's DeliveryAddressLinkedOptions).
    /// </summary>
    public enum Shippingmaster_Consts
    {
        Yes = 1
    }
}
