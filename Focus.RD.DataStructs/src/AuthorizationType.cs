namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The kind of authorization a definition is (mCore_Authorization_{year}.iAuthorizationType): the
    /// budgets' is 4, as 008's Budget reads its definitions (iDocumentId 0 and 1).
    /// </summary>
    public enum AuthorizationType
    {
        Budgeting = 4
    }
}
