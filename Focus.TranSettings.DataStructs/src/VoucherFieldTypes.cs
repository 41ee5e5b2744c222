namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A voucher field's kind as VWVoucherFields.iVoucherFieldType keeps it (a byte), as 008's PDC
    /// list compares it: the basic (system) header fields, VFieldType.System.
    /// </summary>
    public static class VoucherFieldTypes
    {
        public const byte BasicHeader = (byte)VFieldType.System;
    }
}
