namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Display control of a voucher field or a master's extra field; numbered in order (no source gives the numbers) but NumericUpDown, 7 as the migration writes it.
    /// </summary>
    public enum DisplayControl
    {
        Combo,
        Checkbox,
        TextboxDropdownList,
        DateTimePainter,
        VoucherTypeDropDownList,
        Gradation,
        ComboboxList,
        // The migration sets the numeric control as 7 where it writes the number.
        NumericUpDown = 7
    }
}
