namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The masters the WMS set-up adds fields to: the bins, with the master type id MasterTypes
    /// gives them (12).
    /// </summary>
    public enum DocumentType
    {
        BINS_MASTER_STRUCTURE = 12
    }
}
