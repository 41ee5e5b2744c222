namespace NorvaRa.Controllers
{
    /// <summary>
    /// The GST sections of the accounting set-up (an IdNameTag's Tag). No source gives the numbers:
    /// numbered in order.
    /// </summary>
    public enum Sections
    {
        SALES,
        PURCHASE,
        PAYMENT
    }
}
