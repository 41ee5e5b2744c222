namespace Focus.RD.DataStructs
{
    /// <summary>
    /// How a report filter's condition joins the ones before it, numbered as the filter grid
    /// numbers its conjunctions (0 WHERE: the first condition, 2 AND).
    /// </summary>
    public enum Conjuction
    {
        None = 0,
        AND = 2
    }
}
