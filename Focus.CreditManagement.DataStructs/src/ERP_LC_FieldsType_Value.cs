namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Bits of a voucher field's id (VWVoucherFields.iFieldId) that mark the narration fields an LC release's
    /// rows fill: of an account row or of a value row. No source gives the bits: taken as flags.
    /// </summary>
    public enum ERP_LC_FieldsType_Value
    {
        NarrationAC = 0x1,
        NarrationVal = 0x2
    }
}
