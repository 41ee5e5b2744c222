namespace NorvaRa.Controllers
{
    /// <summary>
    /// An account's kind as the GSTIN state load reads it (iAccounttype). No source gives the numbers:
    /// numbered in order.
    /// </summary>
    public enum ENTITY_CATEGORY
    {
        CUSTOMER,
        VENDOR,
        SGSTIN
    }
}
