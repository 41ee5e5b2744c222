namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The alert screen of a quantity breakup: its QC screen, as its authorization alerts are
    /// raised.
    /// </summary>
    public enum record_type
    {
        QCBreakUp = QCScreen.QuantityBreakUp
    }
}
