namespace Focus.QC.BL
{
    /// <summary>
    /// The alert screens (module 25) of a requisition's next test, by that test's type: a total
    /// check (6) or a random sample check (4), the screens the requisition raises them under.
    /// </summary>
    public enum AlertTypes
    {
        RandomsampleCheck = Focus.QC.DataStructs.QCScreen.SampleCheck,
        TotalSampleCheck = Focus.QC.DataStructs.QCScreen.TotalCheck
    }
}
