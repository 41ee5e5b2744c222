namespace DradeVel.DataStructs
{
    /// <summary>
    /// Party details read for an e-invoice from the master mapped to it. Its members come with the callers that read them.
    /// </summary>
    public class EInvoiceMasterData
    {
    }
}
