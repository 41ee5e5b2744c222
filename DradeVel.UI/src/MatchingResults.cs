namespace DradeVel.UI
{
    /// <summary>
    /// A row of the new GST returns screen's ANX-2 matching-results grids (fgMR3a3b/fgMR3a3g): two
    /// result names, each with its record count, as the reconcile step fills them.
    /// </summary>
    public class MatchingResults
    {
        public string MatchingResult1 { get; set; }
        public int NumberofRecords1 { get; set; }
        public string MatchingResult2 { get; set; }
        public int NumberofRecords2 { get; set; }
    }
}
