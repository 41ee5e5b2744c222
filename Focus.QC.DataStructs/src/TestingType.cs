namespace Focus.QC.DataStructs
{
    /// <summary>
    /// A test definition's bTestType: false (0) a sample check, true (1) a total check, as the
    /// alerts of the next test read it.
    /// </summary>
    public enum TestingType : short
    {
        SampleCheck = 0,
        TotalCheck = 1
    }
}
