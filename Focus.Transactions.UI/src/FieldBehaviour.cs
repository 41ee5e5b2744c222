namespace Focus.Transactions.UI
{
    /// <summary>
    /// FieldBehaviour: the header field behaviours (FieldProperties.FieldBehaviour) the voucher entry
    /// screen compares: a field that takes the value of the previous voucher, or of the previous
    /// voucher's master. No source gives the numbers: numbered on past the text kinds (11-13).
    /// </summary>
    public static class FieldBehaviour
    {
        public const byte AutoPickPreviousValue = 14;
        public const byte AutoPickPreviousMasterValue = 15;
    }
}
