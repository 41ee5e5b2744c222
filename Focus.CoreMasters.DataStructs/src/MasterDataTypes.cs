namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// A master field's data type (Fields.DataTypeId): a link to another master 12, a yes/no 10,
    /// as the masters' fields store them (FDataType; 12 the master link).
    /// </summary>
    public enum MasterDataTypes
    {
        BOOLEAN = 10,
        MASTER = 12
    }
}
