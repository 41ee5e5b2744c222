namespace NorvaRa.Controllers
{
    /// <summary>
    /// An e-way bill's export kind as the e-invoice print compares it. No source gives the numbers:
    /// numbered in order.
    /// </summary>
    public enum SubSupplyType
    {
        Direct_Export,
        SEZ_Exports
    }
}
