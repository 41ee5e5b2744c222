namespace Focus.Transactions.UI
{
    /// <summary>
    /// The voucher field-id bits and the common preference ids 015's ClsDradeVel reads under 028's name: the
    /// header's extra fields (0x04000000, as ClsDradeVel.VoucherValidation ORs it in by hand) and the body's (0x01000000, as
    /// 013's preferences set it); the GST tax calculation method's id: no source gives it, numbered in order.
    /// </summary>
    public static class StaticResources
    {
        public enum DefaultFieldIDs
        {
            IDIsBillFirstAttributes = 0x04000000,
            IDIsBodyAttributes = 0x01000000
        }

        public enum IDCommon
        {
            CalSelection = 0
        }
    }
}
