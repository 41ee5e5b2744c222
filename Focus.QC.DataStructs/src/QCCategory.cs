namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The QC documents whose extra fields the MRP QC integration reads, by their extra-field
    /// screen ids (<see cref="QCScreenId"/>): a sample test 12, a total test 13, a modified result 15.
    /// </summary>
    public enum QCCategory
    {
        Test = QCScreenId.Sample,
        TotalTest = QCScreenId.TotalTest,
        ModifyTestResult = QCScreenId.ModifyResults
    }
}
