namespace DradeVel.DataStructs
{
    /// <summary>
    /// A return of the portal's view-and-track-returns answer (ViewandTrackReturns): its kind
    /// (rtntype, GSTR1 or GSTR3B) and period (ret_prd, "MMYYYY").
    /// </summary>
    public class EFiledlist
    {
        public string rtntype { get; set; }
        public string ret_prd { get; set; }
    }
}
