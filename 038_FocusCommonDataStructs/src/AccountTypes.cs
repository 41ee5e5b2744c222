namespace Focus.Common.DataStructs
{
    public enum AccountTypes
    {
        /// <summary>Customer accounts (mCore_Account.iAccountType 5, the customer filter).</summary>
        Debtors = 5,
        /// <summary>Vendor accounts (iAccountType 6, the vendor filter).</summary>
        Creditors = 6,
        None = 0,
        CashOrBank = 1,
        Sales = 2,
        Purchase = 3,
        SundryDebtors = Debtors,
        SundryCreditors = Creditors
    }
}
