namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The table an option-list field comes from (OptionFlds.TableType): the index of the table in
    /// the field list, the main table first (the BOM header, then its extra header).
    /// </summary>
    public enum FieldTableTypes : byte
    {
        BomHeader,
        BomExtraHeader
    }
}
