namespace Focus.Common.DataStructs
{
    public enum VTTYPE
    {
        SALES_ORDER = 0x0D00,
        SALES_QUOTATION = 0x0700,
        DELIVERY_NOTE = 0x1D00,
        SALES = 0x1800,
        PURCHASE = 0x0900,
        RECEIPT_NOTE = 0x1900,
        MATERIAL_RECEIPT = 0x2000,
        PURCHASE_ORDER = 0x0300,
        PURCHASE_RETURN = 0x0500,
        SALES_RETURN = 0x0600,
        RECEIPT = 0x1200,
        PAYMENT = 0x1300,
        JOURNAL = 0x1000,
        STOCK_TRANSFER = 0x1F00,
        ALL = 0xFFFF,
        DOC = 0xFF00,
        BANK_RECONCILE = 0x3000,
        RECONCILE = 0x3100,
        RECONCILE_GROUP = 0x3200,
        LOAN_PAYMENT = 0x3300,
        LOAN_RECEIPT = 0x3400,
        OPENING_STOCK = 0x3500,
        MATERIAL_ISSUE = 0x3600,
        PURCHASE_QUOTATION = 0x3700,
        JOB_WORK = 0x3800,
        FUND_TRANSFER = 0x3900,
        OPENING_BALANCE = 0x3A00,
        CONTRA = 0x3B00,
        PRODUCTION = 0x3C00,
        STOCK_ADJUSTMENT = 0x3D00
    }
}
