namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Data type of a field in the field trees (TranMasterInfo.DataType, TranMasterData.TypeId);
    /// a Master field links to another master type. No source gives the stored number: numbered
    /// from 1.
    /// </summary>
    public enum PropertyDataType
    {
        Master = 1
    }
}
