namespace DradeVel.DataStructs
{
    /// <summary>
    /// The placement of a mapped GST field (iHBSFM) as the returns queries name it: 3 a body line field, 4 a footer field (016's triggers compare the same numbers).
    /// </summary>
    public enum EventSource
    {
        Header = 3,
        Footer = 4
    }
}
