namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The bit of a voucher field's id (VWVoucherFields.iFieldId) that marks the header's narration an LC
    /// release fills (the value rows' bit of ERP_LC_FieldsType_Value).
    /// </summary>
    public enum ERP_LC_VoucherFields_Value
    {
        NarrationVal = ERP_LC_FieldsType_Value.NarrationVal
    }
}
