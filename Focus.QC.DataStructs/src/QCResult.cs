namespace Focus.QC.DataStructs
{
    /// <summary>
    /// A requisition's final result (iFinalResult): OK is 1 (0 is Hold), as the requisition load
    /// shows them.
    /// </summary>
    public enum QCResult
    {
        OK = 1
    }
}
