namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The product master's default base unit field id, 300033 as BLPreferences' product import sets it.
    /// </summary>
    public enum ProductFieldsEnum
    {
        iDefaultBaseUnit = 300033
    }
}
