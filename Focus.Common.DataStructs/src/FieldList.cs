namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Field ids of the labels a layout prints (TemplateFields.FieldId): the skid labels' number
    /// field (028's wndSkidDefinition). No source gives the id.
    /// </summary>
    public enum FieldList
    {
        TotalItems = 1
    }
}
