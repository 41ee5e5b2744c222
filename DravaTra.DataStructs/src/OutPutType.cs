namespace DravaTra.DataStructs
{
    /// <summary>
    /// How a process output's cost share is given (iInputType): as a cost or as a percentage; not
    /// in the source: numbered in order.
    /// </summary>
    public enum OutPutType
    {
        Cost,
        Percentage
    }
}
