namespace DradeVel.UI
{
    /// <summary>
    /// The bit of a voucher field's id that marks a header extra field (0x04000000, as ClsDradeVel.31 ORs it in by hand).
    /// </summary>
    public enum FieldId
    {
        STRING = 0x04000000
    }
}
