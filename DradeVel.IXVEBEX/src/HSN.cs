namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An HSN row of the offline sheet as GSTR4OfflineW.JsonExcelRowUpdates writes it: its code.
    /// </summary>
    public class HSN
    {
        public string HSNCode { get; set; }
    }
}
