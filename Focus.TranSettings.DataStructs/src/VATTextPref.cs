namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The VAT category's text preferences 028's VAT return screen reads: from VATReturnText on,
    /// the user's sales and purchase field names in turn. No source gives the id: numbered in
    /// order.
    /// </summary>
    public enum VATTextPref
    {
        VATReturnText
    }
}
