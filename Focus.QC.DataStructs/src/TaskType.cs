namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The alert module a quantity breakup's alerts are raised under: quality control (25).
    /// </summary>
    public enum TaskType
    {
        QualityQuantityBreakup = AlertModule.Quality
    }
}
