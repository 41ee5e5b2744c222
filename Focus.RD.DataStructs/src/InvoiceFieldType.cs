namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The group of fields a voucher prints (the group's MasterId in the invoice designer): the
    /// header and body fields, the payment terms, reference, LC, voucher-specific (POS), user and
    /// company fields. No source gives their numbers: numbered from 1; the other spellings the
    /// label screens use are the same groups.
    /// </summary>
    public enum InvoiceFieldType
    {
        HeaderField = 1,
        BodyField,
        PaymentTermFields,
        ReferenceField,
        LCFields,
        VoucherSpecific,
        UserDetails,
        CompanyValue,
        HeaderFields = HeaderField,
        HEADER = HeaderField,
        BodyFields = BodyField,
        BODY = BodyField
    }
}
