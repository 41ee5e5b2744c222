namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Screen ids the security log records (SecurityDetails.ScreenId) for 008's voucher allocation
    /// screens (sales order, sales invoice, delivery note, production order, purchase order, IA,
    /// BOM, store, new product development); no source gives the numbers: numbered on past the
    /// warehouse allocation screens' ids (6, 17–23, 29) its allocation grid logs.
    /// </summary>
    public enum FormCollection
    {
        frmVoucherAllocation = 30,
        frmVoucherAllocationSI,
        frmVoucherAllocationDeliveryNote,
        frmVoucherAllocationProdOrder,
        frmVoucherAllocationPO,
        frmVoucherAllocationIA,
        frmVoucherAllocationBomOT,
        frmVoucherAllocationStore,
        frmNewProductDevelopment
    }
}
