namespace Focus.Common.DataStructs
{
    public enum _RowType
    {
        Default,
        AccountSale,
        Product,
        Main = Default,
        Other,
        // the names 028's stock screens give: an ordinary row, a remarks (text only) row
        Normal = Default,
        Remarks,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        AC = 7,
        Account = 8,
        BillWise = 9,
        Body = Default,
        Data = 11,
        Details = 12,
        FA = 13,
        FlowDown = 14,
        FromPreserved = 15,
        Item = 16,
        New = 17,
        Nominal = 18,
        Post = 19,
        PostingDetails = 20,
        Saleable = 21,
        SalesJournal = 22,
        TermFlying = 23,
        Total = 24,
        TransferToPnL = 25,
        // 008's PDC conversion: an inventory row (a product row)
        InvTransaction = Product,
        // 013's BLPreferences.RCMVoucherDataSave keeps only the ordinary rows of a voucher it reposts
        normalItem = Normal,
        // 028's posting details: a debit/credit posting row; numbered on
        DrCr = 26,
        // 028's voucher print: a heading row (its net still prints); numbered on
        Header = 27,
        // 028's barcode print: an item row
        ITEM = Item,
        // 015's ClsDradeVel: the ordinary row (as Default), the account ledger row (as Account), the
        // posting row (as Post); the row it counts in advance payments (PC) numbered on
        General = Default,
        AccLedger = Account,
        PostRow = Post,
        PC = 28
    }
}
