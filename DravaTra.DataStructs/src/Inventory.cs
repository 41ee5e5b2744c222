namespace DravaTra.DataStructs
{
    /// <summary>
    /// Fields of the inventory preference category the MRP module reads. The number is not in the
    /// source; it takes the first field.
    /// </summary>
    public enum Inventory
    {
        QuantityDecimal = 0
    }
}
