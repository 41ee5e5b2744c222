namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// How a rule condition joins the one before it (cCore_RulesConditionsDetails.iConjunction).
    /// No source gives the number.
    /// </summary>
    public enum ConjunctionType
    {
        And = 0
    }
}
