namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The alert screens (module 25) of a requisition's tests, as the requisition raises them for
    /// each test: a machine (hardware) test is a total check (screen 6), a software one a sample
    /// check (screen 4).
    /// </summary>
    public enum QCScreenType
    {
        Software = QCScreen.SampleCheck,
        Hardware = QCScreen.TotalCheck
    }
}
