namespace DravaTra.DataStructs
{
    /// <summary>
    /// Kind of a process output (iOutputId): the main product or a by-product; not in the source:
    /// numbered in order.
    /// </summary>
    public enum ProcessOutput
    {
        MainProduct,
        BYProduct
    }
}
