namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// How a rule's condition joins the one before it (iConjunction); numbered in order, no source
    /// gives the numbers.
    /// </summary>
    public enum ConjunctionType
    {
        And,
        Or
    }
}
