namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The price book's error numbers (iErrorNo): 0 none, -1 a general error, as SavePriceBook
    /// reports its failures.
    /// </summary>
    public enum PriceBookValidations
    {
        GeneralError = -1
    }
}
