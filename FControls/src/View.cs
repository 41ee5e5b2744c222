namespace FControls
{
    /// <summary>
    /// The orientation of a printed page.
    /// </summary>
    public enum View
    {
        Portrait,
        Landscape
    }
}
