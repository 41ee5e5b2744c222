namespace NorvaRa.Controllers
{
    /// <summary>
    /// An account's type of taxpayer as the e-way bill by IRN reads it. No source gives the numbers:
    /// numbered in order.
    /// </summary>
    public enum TypeOfTaxpayer
    {
        UGovernmentBody,
        OverseasExporters,
        COverseasExporters,
        DEU
    }
}
