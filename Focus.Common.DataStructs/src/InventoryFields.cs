namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Ids of the inventory fields a scanned barcode resolves to. They travel in one list with
    /// the barcode template's fields (BarCodeField ids), so they take the same ids.
    /// </summary>
    public enum InventoryFields
    {
        ProductId = BarCodeField.ProductId,
        Barcode = BarCodeField.Barcode1
    }
}
