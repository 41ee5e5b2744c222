namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A voucher field's data type as 008's PDC conversion sets one it creates (the exchange
    /// differences): the decimal kind, as DataTypes gives it.
    /// </summary>
    public enum DataTypeId
    {
        Float = DataTypes.Float
    }
}
