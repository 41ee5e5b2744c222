using Focus.Common.DataStructs;

namespace Focus.Accounts.DataStructs
{
    /// <summary>
    /// The sales and purchase voucher types (3328, 768 as VoucherTypes gives them) whose fields
    /// DataImportExportW's import templates list (the pieces name it AlmenoAccounts.DataStructs).
    /// </summary>
    public static class LedgerConstants
    {
        public enum VoucherTypes
        {
            Sales = Focus.Common.DataStructs.VoucherTypes.TaxableSales,
            Purchase = Focus.Common.DataStructs.VoucherTypes.Purchases
        }
    }
}
