namespace FControls
{
    /// <summary>
    /// The unit a ruler or page setup measures in: screen pixels, print points, inches (Unit) or centimetres.
    /// </summary>
    public enum Unit
    {
        PIXEL,
        PRINT_FORMAT,
        Unit,
        Cm
    }
}
