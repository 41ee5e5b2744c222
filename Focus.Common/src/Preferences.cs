namespace Focus.Common
{
    /// <summary>
    /// Preference field ids (cCore_PreferenceVal's iFieldId) by the category they stand in.
    /// </summary>
    public static class Preferences
    {
        /// <summary>
        /// The site settings' tag of a price book line's party: 5 read for buying books, 4 for
        /// selling books, as PriceBook's export reads them (the import names them the other way
        /// round).
        /// </summary>
        public const int DefaultSalesTag = 5;
        public const int DefaultPurchaseTag = 4;

        /// <summary>
        /// The common settings' date formats of the buying and selling price book alerts;
        /// numbered on, no source gives them.
        /// </summary>
        public const int BDateFormat = 6;
        public const int SDateFormat = 7;

        /// <summary>
        /// The inventory category's stock reservation fields (PreferencesCategory.Inventory): the
        /// reservation level (StockReservationType) and, at product level, whether reservations go
        /// by batch, bin and RMA number (008's clsAssignedUsers); numbered on, no source gives them.
        /// </summary>
        public const int StockReservation = 8;
        public const int ReserveByBatch = 9;
        public const int ReserveByBin = 10;
        public const int ReserveByRMA = 11;

        /// <summary>
        /// The Pronghorn settings (category 37): whether the socket is used, and each cache it
        /// holds; numbered from 1, no source gives them.
        /// </summary>
        public enum PronghornSocketFlags
        {
            UseSocket = 1,
            BatchesEnabled,
            TransLinksEnabled,
            MastersEnabled,
            PreferenceEnabled,
            PricebooksEnabled,
            ReservationsEnabled,
            InvBalancesEnabled,
            VoucherWizardEnabled
        }

        /// <summary>
        /// The transaction category's receipt documents and accounts a hire-purchase down payment
        /// is posted through (028's ucHirePurchaseCtrl: each mode is offered only when its
        /// document, and for gifts its account, is set); numbered from 1, no source gives them.
        /// </summary>
        public enum TransactionPreferences
        {
            CashReceiptType = 1,
            ChequeReceiptType,
            CardType,
            GiftCouponReceiptType,
            GiftCouponAccount,
            GitCardType,
            GiftCardAccount
        }

        /// <summary>
        /// The accounting policy category's base currency (the currency the exchange rates are
        /// kept against); numbered from 1, no source gives it.
        /// </summary>
        public enum AccountingPolicyPreferences
        {
            BaseCurrency = 1
        }
    }
}
