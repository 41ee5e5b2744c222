using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Stands in for another program's office data store that GSTR4OfflineW.JsonExcelRowUpdates's GenerateExcelCDNR
    /// caches a note's row in when it has no GSTIN cache: the rows are kept in memory under their
    /// return and section ("GSTR4|CDNR"); nothing in this program reads them back.
    /// </summary>
    public static class DataAccessOffice
    {
        static readonly Dictionary<string, List<string[]>> dicCache = new Dictionary<string, List<string[]>>();

        public static void CacheGSTDetail(InitializeExcel init)
        {
            lock (dicCache)
            {
                string sKey = init.returnType + "|" + init.section;
                if (!dicCache.TryGetValue(sKey, out List<string[]> lst)) dicCache[sKey] = lst = new List<string[]>();
                lst.Add(init.sValues);
            }
        }
    }
}
