namespace Focus.Common.DataStructs
{
    public enum Module
    {
        BankFeedImports,
        Voucher,
        Transactions,
        // the invoice designer opened for a transaction's labels (028's wndSkidDefinition)
        Transaction,
        // the credit-management service that raises 011's credit-limit approval alerts
        CreditManagementService,
        // the masters module, under which 028's copy-document screen asks for a voucher list
        Masters,
        // 028's info-panel report asks a voucher type's report under this name: the voucher module
        VoucherType = Voucher,
        // the module 028's voucher print loads a layout under
        Vouchers = Voucher,
        // 028's barcode print: the module its label layouts are kept under, as the product labels
        // (wndproductlabel) keep theirs
        INVOICE = Transactions
    }
}
