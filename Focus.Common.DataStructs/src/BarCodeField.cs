namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The fields a barcode template is made of (iValue of tCore_BarCodeBody and
    /// tCore_BarCodePackData; the id of a decoded barcode part). Some fields are read under two
    /// names; those are one value.
    /// </summary>
    public enum BarCodeField : byte
    {
        ProductName,
        ProductCode,
        ProductId,
        Barcode1,
        Barcode2,
        Barcode3,
        Batch,
        Gross,
        Quantity,
        Rate,
        Unit,
        RMANos,
        /// <summary>
        /// Fillers: a space, '/', '-' and '_'.
        /// </summary>
        Space,
        Divider1,
        Divider2,
        Divider3,
        ExpireDate,
        ManufactorDate,
        Serial,
        SerialFrom,
        SerialTo,
        Price,
        Currency,
        AlternateQuantity,
        Attribute1,
        /// <summary>
        /// A product found by its first barcode.
        /// </summary>
        Barcode1Id,
        BarCode1 = Barcode1,
        BarCode2 = Barcode2,
        BarCode3 = Barcode3,
        BatchNo = Batch,
        Batches = Batch,
        Rates = Rate,
        Units = Unit,
        RMA = RMANos,
        Spaces = Space,
        Slash = Divider1,
        Minus = Divider2,
        Underscore = Divider3
    }
}
