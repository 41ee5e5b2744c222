namespace NorvaRa.Controllers
{
    /// <summary>
    /// The answers of the accounting set-up's steps. No source gives the numbers: numbered in order.
    /// </summary>
    public enum DLResult
    {
        Success,
        Created
    }
}
