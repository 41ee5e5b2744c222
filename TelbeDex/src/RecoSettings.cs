namespace TelbeDex
{
    /// <summary>
    /// The member of RecoSettings (031) that the web reconciliation settings post with the
    /// tolerances: the return they are for (GSTR2A, GSTR2B), the form type
    /// BLReconciliationSettings.SaveReconciliationSettings keeps them under.
    /// </summary>
    public partial class RecoSettings
    {
        public string Name { get; set; }
    }
}
