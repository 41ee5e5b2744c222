namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// A master field's control (Fields.DisplayControlId): a check box 1, a master's drop-down 4,
    /// as the masters' link fields set 4 and the voucher fields number the check box.
    /// </summary>
    public enum DisplayControls
    {
        CHECKBOX = 1,
        DROPDOWN = 4
    }
}
