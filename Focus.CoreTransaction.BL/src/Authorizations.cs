namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The authorization type a budget save goes through: adding or editing; numbered in order, no
    /// source gives the numbers.
    /// </summary>
    public enum Authorizations
    {
        Add,
        Edit
    }
}
