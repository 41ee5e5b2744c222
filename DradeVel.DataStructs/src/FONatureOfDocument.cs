namespace DradeVel.DataStructs
{
    /// <summary>
    /// A GST section's nature of document (iNatureOfDocument of cGST_Sections_), as 016's section
    /// export and 013's BLPreferences.MappingSaveAndNatureOfDocument name them: 1 outward supply (invoices), 2 none, 3 delivery notes.
    /// </summary>
    public enum FONatureOfDocument
    {
        Invoice = 1,
        DeliveryChallan = 3
    }
}
