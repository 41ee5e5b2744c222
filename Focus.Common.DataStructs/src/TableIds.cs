namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The master tables a user's master rights name (IdNamePair.ID): the product and unit
    /// masters, with the master type ids MasterTypes gives them.
    /// </summary>
    public enum TableIds
    {
        Tbl_MasterProduct = MasterType.Product,
        Tbl_MasterUnit = MasterTypes.Unit
    }
}
