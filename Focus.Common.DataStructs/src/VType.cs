namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VType: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum VType
    {
        CreditNote = 1,
        DebitNote = 2,
        Journal = 3,
        ManufactureJournal = 4,
        OpeningStocks = 5,
        QualityNote = 6,
        StockAdjustment = 7,
    }
}
