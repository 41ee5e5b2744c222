namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// One supplier's row of the GSTR-2B supplier-wise summary of B2B invoices (and their amendments). The screen only joins
    /// these rows (no member is read), so it holds none.
    /// </summary>
    public class CpsummB2b
    {
    }
}
