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
        Customer = Debtors,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        AccountPayable = 45,
        AccountReceivable = 46,
        Aggregator = 47,
        Bank = 48,
        Cash = 49,
        Credit = 50,
        CreditCard = 51,
        Customers = 52,
        Debtor = 53,
        DutyTaxes = 54,
        EXPENDITURE = 55,
        Employee = 56,
        FixedAssets = 57,
        INCOME = 58,
        LiabilitiesClrg = 59,
        OtherChart = 60,
        OtherInternal = 61,
        PDC = 62,
        Receivables = 63,
        Staff = 64,
        Stock_In_Hand = 65,
        Supplier = 66,
        Suppliers = 67,
        UNREALISEDGAIN = 68,
        UNREALISEDLOSS = 69,
        Vendor = 70,
        // 028's bill adjustment: the receivable and payable accounts (the debtors and creditors),
        // and the kinds a voucher's adjustment is asked for (both, others, with the AR or the AP
        // tag); no source gives these numbers: numbered on
        Receivable = Debtors,
        Payable = Creditors,
        Both = 71,
        Others = 72,
        WithARAP = 73,
        WithAPAR = 74,
    }
}
