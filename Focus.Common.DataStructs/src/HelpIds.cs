namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The master types a field or grid column looks its values up in.
    /// </summary>
    public enum HelpIds
    {
        Product = (int)MasterType.Product,
        InvUnit = (int)MasterType.Unit
    }
}
