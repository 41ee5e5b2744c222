namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The GSTR-4 output's statistics that GSTR4OfflineW.JsonExcelRowUpdates's UpdateIndirectGross is handed with
    /// its output row; it reads none of its members, so it holds none.
    /// </summary>
    public class GSTR4OutputStats
    {
    }
}
