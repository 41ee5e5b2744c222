namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Whether the offline export wrote a file (the JSON generation tracking's iOffline): 0 none, 1
    /// exported, as 032's GSTController.17 passes 0 and 1 where .47 passes these (no source holds them).
    /// </summary>
    public enum JsonExportImport
    {
        None = 0,
        Export = 1
    }
}
