namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A sheet row GSTR4OfflineW.JsonExcelRowUpdates's GenerateExcelCDNR hands DataAccessOffice.CacheGSTDetail when
    /// it has no GSTIN cache: the row's values, its return and section. The constructor's flags are
    /// kept as they are given; nothing reads them.
    /// </summary>
    public class InitializeExcel
    {
        public bool[] Flags;
        public bool Flag1, Flag2, Flag3;
        public string[] sValues;
        public string returnType;
        public string section;

        public InitializeExcel(bool[] flags, bool flag1, bool flag2, bool flag3)
        {
            Flags = flags;
            Flag1 = flag1;
            Flag2 = flag2;
            Flag3 = flag3;
        }
    }
}
