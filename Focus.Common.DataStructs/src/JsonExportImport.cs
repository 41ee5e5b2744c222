namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Whether the offline export wrote a file (the JSON generation tracking's iOffline): 0 none, 1
    /// exported, as 032's GSTController.GSTR1BooksData passes 0 and 1 where .GSTR1OfflineExport passes these (no source holds them).
    /// </summary>
    public enum JsonExportImport
    {
        None = 0,
        Export = 1
    }
}
