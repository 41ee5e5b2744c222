namespace DradeVel.DataStructs
{
    /// <summary>
    /// Tag columns of tCore_Data_Tags (iTag{n}): the customer/vendor sub-ledger account is tag 50, as the other GST queries join it.
    /// </summary>
    public enum GLTags
    {
        CustomerVendor = 50
    }
}
