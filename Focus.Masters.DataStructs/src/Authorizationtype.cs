namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The workflows an authorization flow may also be (018's Authorization writes an audit row
    /// for the customer and vendor ones); numbered on after AuthorizationTypes' stored numbers
    /// (1 to 7), no source gives them.
    /// </summary>
    public enum Authorizationtype : byte
    {
        Customer = 20,
        Vendor = 21
    }
}
