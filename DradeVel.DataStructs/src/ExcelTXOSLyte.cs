namespace DradeVel.DataStructs
{
    /// <summary>
    /// TXOS row of the GSTR-4 report, in the short layout. Its members come with the callers that read them.
    /// </summary>
    public class ExcelTXOSLyte
    {
    }
}
