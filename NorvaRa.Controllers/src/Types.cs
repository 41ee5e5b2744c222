namespace NorvaRa.Controllers
{
    /// <summary>
    /// The kinds of GSTIN the e-way bill by IRN checks. No source gives the numbers: numbered in order.
    /// </summary>
    public enum Types
    {
        DestinationGstin
    }
}
