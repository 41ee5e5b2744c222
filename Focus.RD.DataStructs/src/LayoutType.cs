namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Which combo list the report service serves (RDMethods.ServedComboDataArray). No source
    /// gives stored numbers: numbered in order.
    /// </summary>
    public enum LayoutType
    {
        StartOfWeek
    }
}
