namespace DradeVel.UI
{
    /// <summary>
    /// The statutory returns screen's output, by its position in the output combo (Excel, PDF,
    /// JSON, Show): Show, the fourth, lists the return on the screen.
    /// </summary>
    public enum GSTROutputType
    {
        Show = 3
    }
}
