namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Account types (mCore_Account.iAccountType), with the ids the master import lists for them
    /// (cash 1, bank 2, sales 3, customer 5, vendor 6, customer/vendor 7, liabilities 9, income 10,
    /// expenses 11, taxes payable 17); debtors are the customer accounts.
    /// </summary>
    public enum AccountType
    {
        Cash = 1,
        Bank = 2,
        Sales = 3,
        Customer = 5,
        Both = 7,
        Debtors = Customer,
        OtherLiability = 9,
        IndirectIncome = 10,
        IndirectExpenses = 11,
        DutiesAndTaxes = 17,
        // 010's quantity-wise allocation: the vendor accounts (6, as the import lists them) and
        // the other cash purchase accounts (no source gives their id: 18)
        Vendor = 6,
        OtherCashPurchase = 18,
        // 010's assigned-users control's names of the vendor, customer and sales accounts
        Sundry_Creditors = Vendor,
        Sundry_Debtors = Customer,
        Sales_Account = Sales,
        // 015's ClsDradeVel's names of the vendor, cash (the cash parties a sales invoice takes, as its
        // checks list 1 with 5, 6 and 7) and bank accounts
        Supplier = Vendor,
        CashParty = Cash,
        Bank_Accounts = Bank,
        // 016's DataImportExportW: purchases 4 as the master import lists it, the sundry creditor
        // (vendor); the normal and group/heading accounts, which no source gives, numbered past the list (39)
        Purchase = 4,
        SundryCreditor = Vendor,
        Normal = 40,
        GroupOrHeading = 41
    }
}
