using System.Threading.Tasks;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The GSTIN cache GSTR4OfflineW.JsonExcelRowUpdates's GenerateExcelCDNR is handed: for a counterparty's GSTIN,
    /// 0 for an inward note's party and 1 for the others (the two sets it builds).
    /// </summary>
    public interface IGSTGSTINCache
    {
        Task<int> InwardGSTINTypeImport(string sGSTIN);
    }
}
