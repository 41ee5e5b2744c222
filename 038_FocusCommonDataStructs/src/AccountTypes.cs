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
        SundryCreditors = Creditors,
        // Other spellings of the above; salesmen 7 as reminders read them; the rest are given by
        // no source: numbered on from 20
        Sundry_Debtors = Debtors,
        Sundry_Creditors = Creditors,
        ACCTYPE_RECEIVABLE = Debtors,
        ACCTYPE_PAYABLE = Creditors,
        AccType_Sales = Sales,
        AccType_Purchase = Purchase,
        Sundry_Salesmen = 7,
        Assets = 20,
        Liability,
        Liabilities = Liability,
        Capital,
        AccType_Expense,
        ACCTYPE_FIN,
        All,
        /// <summary>Factor accounts, which the reminder lists take with every account type; numbered on.</summary>
        Factor,
        /// <summary>The customers (011's reminders compare it beside SundryDebtors).</summary>
        Customer = Debtors
    }
}
