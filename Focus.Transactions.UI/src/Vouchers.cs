namespace Focus.Transactions.UI
{
    /// <summary>
    /// Vouchers: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public static class Vouchers
    {
        public const int All = 1;
        public const int Delivery = 2;
        public const int MaterialAllocation = 3;
        public const int OrderProcessing = 4;
        public const int PostingNote = 5;
        public const int Purchase = 6;
        public const int SalesReturn = 7;
        public enum eBtnEvent
        {
            eAuthorize = 1,
            eReject = 2,
            eStop = 3,
        }
    }
}
