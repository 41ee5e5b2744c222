namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The mask of a voucher type's class (its high byte), as 008's PDC document list applies it in SQL.
    /// </summary>
    public enum VoucherValues
    {
        VchTypeMask = 0xFF00
    }
}
