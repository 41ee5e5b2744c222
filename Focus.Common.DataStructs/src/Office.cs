namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The spreadsheet program on the machine, as FConvert.GetInstalledOfficeVersion tells it:
    /// Excel 2010 (version 14), Excel 2013 or later (15 on), or none of Microsoft's.
    /// </summary>
    public enum Office
    {
        Office2010,
        Office2013,
        OfficeOpenSource
    }
}
