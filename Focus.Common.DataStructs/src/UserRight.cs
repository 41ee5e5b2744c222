namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A user's right over a document; 008's allocation lines name the right to assign. No source
    /// gives the number.
    /// </summary>
    public enum UserRight
    {
        Assign
    }
}
