namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher-type masks and classes as 008's PDC conversion ANDs them with a voucher type (ints):
    /// the class is the type's high byte (0xFF00, as VTTYPE.DOC). The unofficial payment and receipt
    /// classes have no source giving a code: free classes past VTTYPE's.
    /// </summary>
    public static class VocherClasses
    {
        public const int SubClass = 0xFF00;
        public const int UnOfficialPayment = 0x4F00;
        public const int UnOfficialReceipt = 0x5000;
    }
}
