namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Field ids of the field trees: the transaction's own fields lie below mMaster. The source
    /// gives no value; it is PropertyType's marker, where the extra fields begin.
    /// </summary>
    public enum MasterFieldName
    {
        mMaster = PropertyType.mMaster
    }
}
