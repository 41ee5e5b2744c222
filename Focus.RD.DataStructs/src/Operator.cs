namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The comparison of a report filter's condition or a search, numbered as the filter grid
    /// numbers its operators (2 to 5 compare numbers only); None: no comparison chosen.
    /// </summary>
    public enum Operator
    {
        None = -1,
        Equal = 0,
        NotEqual = 1,
        NotEqualTo = NotEqual,
        LessThan = 2,
        GreaterThan = 3,
        LessThanOrEqual = 4,
        GreaterThanOrEqual = 5,
        IsBlank = 6,
        IsNotBlank = 7,
        BeginWith = 8,
        DoesNotBeginWith = 9,
        Contains = 10
    }
}
