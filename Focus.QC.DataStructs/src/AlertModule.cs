namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The alert module of quality control: 25, as the QC alert queries filter iModuleId.
    /// </summary>
    public enum AlertModule
    {
        Quality = 25
    }
}
