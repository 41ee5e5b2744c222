namespace Focus.Common.DataStructs
{
    /// <summary>
    /// OTHCONSTANTS: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public static class OTHCONSTANTS
    {
        public const int AccountingTransactionCompareValue = 1;
        public const int BillOfMaterial = 2;
        public const int BillOfMaterialCompareValue = 3;
        public const int CashMemo = 4;
        public const int CreditNote = 5;
        public const int DebitNote = 6;
        public const int Delivery = 7;
        public const int Journal = 8;
        public const int MaterialIssue = 9;
        public const int MaterialReceipt = 10;
        public const int PDC = 11;
        public const int Payment = 12;
        public const int Production = 13;
        public const int SalesReturn = 14;
        public const int StockCompareValue = 15;
        public const int StockJournal = 16;
    }
}
