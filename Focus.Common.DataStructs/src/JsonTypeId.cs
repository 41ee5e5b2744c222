namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The count the JSON generation tracking records (its iNoofInvoices) where 032's
    /// GSTController.GSTR1OfflineExport gives none: 0 (no source holds the type).
    /// </summary>
    public enum JsonTypeId
    {
        None = 0
    }
}
