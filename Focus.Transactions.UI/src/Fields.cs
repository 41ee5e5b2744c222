namespace Focus.Transactions.UI
{
    /// <summary>
    /// Fields: the voucher fields a link definition maps (its mappings' ids), as the voucher entry
    /// screen names them; those VTFIELDID numbers (account 3, book 4, currency 10) carry them, the
    /// others are numbered on. In the screen's namespace: Focus.Masters.DataStructs holds a class
    /// Fields the pieces also import.
    /// </summary>
    public enum Fields
    {
        Code = 3,
        Book = 4,
        Currency = 10,
        BookType = 1001,
        LinkId = 1002,
        Local_Exchg_Rate = 1003,
        TransCurrency = 1004,
        TransCurrencyRate = 1005,
    }
}
