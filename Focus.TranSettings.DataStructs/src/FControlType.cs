namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A voucher field's display control (iDisplayControlId), as the GST field creation numbers it
    /// where it writes the numbers (013's BLPreferences.VoucherFieldsCreation): 0 none (a plain box), 2 a combo (with the
    /// "0,No,1,Yes" lists), 4 the grid of a master link (with iDataTypeId 12).
    /// </summary>
    public enum FControlType
    {
        None = 0,
        Combo = 2,
        Grid = 4
    }
}
