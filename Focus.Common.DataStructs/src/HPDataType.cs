namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How a hire-purchase deal's installments recur (028's wndHirePurchaseSale): the index of
    /// its CmbDatetype items after "--Select--": every n days, weeks or months, on a day of the
    /// month, on a day of the week, at the end of each month.
    /// </summary>
    public enum HPDataType
    {
        Days = 1,
        Weeks = 2,
        Months = 3,
        Date = 4,
        Day = 5,
        PerMonth = 6
    }
}
