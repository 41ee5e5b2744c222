using System.Globalization;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The bill adjustment's date text: the short date pattern of the user's culture.
    /// </summary>
    public static class BusinessUtils
    {
        public static string GetShortDateFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }
    }
}
