namespace Focus.QC.DataStructs
{
    /// <summary>
    /// Module and screen of a total check's (machine) test alerts, as the total check's delete
    /// removes them: module 25, screen <see cref="QCScreen.TotalCheck"/> (6), the screen the
    /// requisition raises a total test's alert under.
    /// </summary>
    public enum AlertType
    {
        QCTotalChkHardware = AlertModule.Quality,
        QCTotalChkHardwareUser = QCScreen.TotalCheck
    }
}
