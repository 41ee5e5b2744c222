namespace NorvaRa.Controllers
{
    /// <summary>
    /// The type of taxpayer as the place-of-supply check reads it (the account's and the company's).
    /// No source gives the numbers: numbered in order.
    /// </summary>
    public enum GSTTaxPayerType
    {
        UNB,
        CCD,
        OIE
    }
}
