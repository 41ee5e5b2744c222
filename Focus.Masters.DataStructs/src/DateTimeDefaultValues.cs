namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The default of a date/time field (data types 3–5), stored as its number in sDefaultValue
    /// and shown by name. Only "none" (0, an empty default) is known; no source gives the others.
    /// </summary>
    public enum DateTimeDefaultValues
    {
        None = 0
    }
}
