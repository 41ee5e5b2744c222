namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// The bit of a voucher field's id that marks a header extra field (0x04000000, as ClsDradeVel.VoucherValidation ORs it in
    /// by hand), under the name ClsDradeVel.ReturnsValues gives it when it protects the note's invoice fields.
    /// </summary>
    public enum VchFieldType : long
    {
        ProtectedField = 0x04000000
    }
}
