namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A three-way value; Minus (-1) marks a field that is not a master look-up.
    /// </summary>
    public enum TriState
    {
        Minus = -1
    }
}
