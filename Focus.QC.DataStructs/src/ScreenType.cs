namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The test definition's extra-field screen id (<see cref="QCScreenId"/>), as the test
    /// definition load reads it.
    /// </summary>
    public enum ScreenType
    {
        TestDefination = QCScreenId.TestDefinition
    }
}
